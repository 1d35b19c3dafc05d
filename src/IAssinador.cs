/*
 * Declares the web contract: a JSON GET diagnostic, a POST taking a raw file body plus a filename
 * query parameter and returning the signed bytes, and a catch-all OPTIONS operation.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace TasktrayMiddlewareCartaoCidadao
{
    [ServiceContract]
    public interface IAssinador
    {
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json)]
        string TestAssinador();

        [OperationContract]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "SignFile?filename={filename}")]
        Stream SignFile(Stream data, string filename);

        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "*")]
        void PostOptions();

    }

}
