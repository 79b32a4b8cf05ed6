/*
 * WCF dispatch inspector that adds a fixed set of HTTP headers to every reply the service sends.
 * Request handling is left untouched. A null headers dictionary is replaced by an empty one, so no
 * headers are added in that case.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace pcsuite.server
{
    public class CustomHeaderMessageInspector : IDispatchMessageInspector
    {
        Dictionary<string, string> requiredHeaders;
        public CustomHeaderMessageInspector(Dictionary<string, string> headers)
        {
            requiredHeaders = headers ?? new Dictionary<string, string>();
        }
        /// <summary>
        /// Returns no correlation state. BeforeSendReply does not use its correlationState
        /// argument.
        /// </summary>
        public object AfterReceiveRequest(
                ref System.ServiceModel.Channels.Message request,
                IClientChannel channel,
                InstanceContext instanceContext)
        {
            return null;
        }
        public void BeforeSendReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            // The reply's HTTP response property is fetched by the "httpResponse" key, and every
            // configured header is added to it.
            HttpResponseMessageProperty httpHeader = reply.Properties["httpResponse"] as HttpResponseMessageProperty;
            foreach (var item in requiredHeaders)
            {
                httpHeader.Headers.Add(item.Key, item.Value);
            }
        }
    }
}
