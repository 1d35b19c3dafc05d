/*
 * Implements the HTTP operations: a diagnostic that reports readers and cards, and PDF signing.
 * SignFile writes the upload to a fixed folder, signs that file in place with the first reader
 * holding a card, then reads it back into memory and deletes it. Test and Assinar each pair
 * initSDK with releaseSDK in a finally block.
 */
using pt.portugal.eid;
using System;
using System.IO;
using System.Text;

namespace TasktrayMiddlewareCartaoCidadao
{
    public class AssinadorService : IAssinador
    {
        public string TestAssinador()
        {          
            return Test();
        }

        public Stream SignFile(Stream data, string filename)
        {
            int dotIndex = filename.LastIndexOf(".");
            // Only a last extension of .pdf in any case passes: "a.PDF" is signed, while
            // "a.pdf.txt" or a name with no dot returns null.
            if(dotIndex >= 0 && filename.Substring(dotIndex).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                // GetFileName strips any directory part of the client-supplied name, so the file
                // goes directly into the fixed folder.
                string filepath = Path.Combine("C:\\TesteAssPdf", Path.GetFileName(filename));
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                TempStoreFile(data, filepath);
                // Page 1, position 0,0; this Delete covers the no-card case, where Assinar returns
                // false without removing the file.
                if (Assinar(filepath, 1, 0, 0))
                {
                    return TempPullFile(filepath);
                }
                File.Delete(filepath);
            }

            return null;
        }

        /// <summary>
        /// Empty body; the contract routes OPTIONS requests to any path here.
        /// </summary>
        public void PostOptions()
        {
        }

        /// <summary>
        /// Builds one semicolon-separated status text: initialisation, reader count, then per
        /// reader whether a card is present and its given name; an exception appends a failure note
        /// instead of propagating.
        /// </summary>
        private string Test()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                PTEID_ReaderSet.initSDK();
                PTEID_ReaderSet readerSet = PTEID_ReaderSet.instance();
                sb.Append("Iniciação OK; ");
                sb.Append(readerSet.readerCount());
                sb.Append(" leitor(es) encontrado(s); ");

                for (uint i = 0; i < readerSet.readerCount(); i++)
                {
                    PTEID_ReaderContext leitor = readerSet.getReaderByNum(i);
                    sb.Append(" leitor ");
                    sb.Append(i);
                    sb.Append(" presente; ");
                    if (leitor.isCardPresent())
                    {
                        PTEID_EIDCard card = leitor.getEIDCard();

                        sb.Append(" Cartão encontrado no leitor ");
                        sb.Append(i);
                        sb.Append("; ");

                        PTEID_EId eid = card.getID();

                        sb.Append("Dados encontrado no cartão, Nome: ");
                        sb.Append(eid.getGivenName());
                    }
                    else
                    {
                        sb.Append("Cartão não encontrado no leitor ");
                        sb.Append(i);
                    }
                    sb.Append("; ");
                }
            }
            catch (Exception)
            {
                sb.Append("Falha do SDK");
            }
            finally
            {
                PTEID_ReaderSet.releaseSDK();
            }
            return sb.ToString();

        }

        /// <summary>
        /// Returns false when no reader holds a card or the SDK throws; SignPDF writes its output
        /// back over the input path.
        /// </summary>
        private bool Assinar(string filepath, int pagina, double fraX, double fraY)
        {

            bool assinado = false;
            try
            {
                PTEID_ReaderSet.initSDK();
                PTEID_ReaderSet readerSet = PTEID_ReaderSet.instance();
                PTEID_ReaderContext context;
                for (uint i = 0; i < readerSet.readerCount(); i++)
                {
                    context = readerSet.getReaderByNum(i);
                    if (context.isCardPresent())
                    {
                        PTEID_EIDCard card = context.getEIDCard();

                        PTEID_PDFSignature signature = new PTEID_PDFSignature(filepath);
                        signature.setSignatureLevel(0);
                        
                        card.SignPDF(signature, pagina, fraX, fraY, "", "", filepath);
                        assinado = true;
                        // Stops at the first card found, so the file is signed once.
                        break;
                    }
                }
            }
            catch (Exception)
            {
                assinado = false;
                if(File.Exists(filepath))
                {
                    File.Delete(filepath);
                }

            }
            finally
            {
                PTEID_ReaderSet.releaseSDK();
            }
            return assinado;
        }

        private void TempStoreFile(Stream data, string filepath)
        {
           using (FileStream fs = File.Create(filepath))
            {
                data.CopyTo(fs);
            }
        }

        /// <summary>
        /// The bytes are copied into memory before the file is deleted, so the returned stream
        /// outlives the file and starts at position 0.
        /// </summary>
        private Stream TempPullFile(string filepath)
        {
            var filebytes = File.ReadAllBytes(filepath);
            MemoryStream ms = new MemoryStream(filebytes);
            File.Delete(filepath);
            return ms;
        }
    }
}
