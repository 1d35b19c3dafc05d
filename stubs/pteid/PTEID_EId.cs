// Stand-in for the citizen card middleware's SDK: the identity data read from a card.
namespace pt.portugal.eid
{
    public class PTEID_EId
    {
        private readonly string givenName;

        internal PTEID_EId(string givenName)
        {
            this.givenName = givenName;
        }

        public string getGivenName()
        {
            return givenName;
        }
    }
}
