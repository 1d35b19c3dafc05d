// Stand-in for the citizen card middleware's SDK: the PDF file that a card signs.
namespace pt.portugal.eid
{
    public class PTEID_PDFSignature
    {
        internal readonly string path;

        public PTEID_PDFSignature(string path)
        {
            this.path = path;
        }

        // The stand-in signs every level alike.
        public void setSignatureLevel(int level)
        {
        }
    }
}
