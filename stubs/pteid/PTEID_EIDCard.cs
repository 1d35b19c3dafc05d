// Stand-in for the citizen card middleware's SDK: a card that signs a PDF by appending a comment
// line with its holder's given name.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace pt.portugal.eid
{
    public class PTEID_EIDCard
    {
        private readonly PTEID_EId id;

        internal PTEID_EIDCard(PTEID_EId id)
        {
            this.id = id;
        }

        public PTEID_EId getID()
        {
            return id;
        }

        public int SignPDF(PTEID_PDFSignature signature, int page, double x, double y, string location, string reason, string outfile)
        {
            byte[] file = File.ReadAllBytes(signature.path);
            if (Encoding.ASCII.GetString(file, 0, Math.Min(5, file.Length)) != "%PDF-")
                throw new InvalidDataException(signature.path + " is not a PDF");
            File.WriteAllBytes(outfile, file.Concat(Encoding.UTF8.GetBytes("%Signed by " + id.getGivenName() + "\n")).ToArray());
            return 0;
        }
    }
}
