// Stand-in for the citizen card middleware's SDK: a reader, holding the card of the given name, or none.
namespace pt.portugal.eid
{
    public class PTEID_ReaderContext
    {
        private readonly string givenName;

        internal PTEID_ReaderContext(string givenName)
        {
            this.givenName = givenName;
        }

        public bool isCardPresent()
        {
            return givenName.Length > 0;
        }

        public PTEID_EIDCard getEIDCard()
        {
            return new PTEID_EIDCard(new PTEID_EId(givenName));
        }
    }
}
