using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace TasktrayMiddlewareCartaoCidadao
{
    public class CustomHeaderMessageInspector : IDispatchMessageInspector
    {
        private System.Collections.Generic.Dictionary<string, string> requiredHeaders;
        public CustomHeaderMessageInspector(Dictionary<string, string> headers)
        {
            this.requiredHeaders = headers ?? new Dictionary<string, string>();
        }

        public object AfterReceiveRequest(ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel, System.ServiceModel.InstanceContext instanceContext)
        {
            return null;
        }

        public void BeforeSendReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            // Apply the required headers on the response
            HttpResponseMessageProperty httpResponseProperty = reply.Properties["httpResponse"] as HttpResponseMessageProperty;
            foreach (var httpHeader in requiredHeaders)
            {
                httpResponseProperty.Headers.Add(httpHeader.Key, httpHeader.Value);
            }
        }
    }
}
