/*
 * Adds three fixed cross-origin headers to a WCF endpoint. Only the dispatch hook does anything:
 * it builds the header pairs and registers a CustomHeaderMessageInspector with them on the
 * endpoint's dispatch runtime. The other three behavior hooks are empty.
 */
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace TasktrayMiddlewareCartaoCidadao
{
    public class EnableCrossOriginResourceSharingBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // The tests expect each of these values unchanged on an OPTIONS response, so changing
            // one here means changing OptionsAnswersThePreflightWithTheCorsHeaders too.
            var requiredHeaders = new Dictionary<string, string>();
            requiredHeaders.Add("Access-Control-Allow-Origin", "*");
            requiredHeaders.Add("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
            requiredHeaders.Add("Access-Control-Allow-Headers", "Content-Type");
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new CustomHeaderMessageInspector(requiredHeaders));
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
