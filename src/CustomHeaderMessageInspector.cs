/*
 * Message inspector that adds a fixed set of header name/value pairs to each HTTP response the
 * dispatcher sends; incoming requests are left unchanged.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace TasktrayMiddlewareCartaoCidadao
{
    public class CustomHeaderMessageInspector : IDispatchMessageInspector
    {
        private Dictionary<string, string> requiredHeaders;
        public CustomHeaderMessageInspector(Dictionary<string, string> headers)
        {
            // A null argument becomes an empty dictionary, so replies then get no extra headers.
            this.requiredHeaders = headers ?? new Dictionary<string, string>();
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // No correlation state is returned, as BeforeSendReply ignores it.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // Apply the required headers on the response
            HttpResponseMessageProperty httpResponseProperty = reply.Properties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
            foreach (var httpHeader in requiredHeaders)
            {
                httpResponseProperty.Headers.Add(httpHeader.Key, httpHeader.Value);
            }
        }
    }
}
