using pcsuite.contacts;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace pcsuite.server
{
    [ServiceContract]
    public interface IPCSuiteService
    {
        [OperationContract]
        [WebGet(UriTemplate = "ExportContacts", ResponseFormat = WebMessageFormat.Json)]
        OutlookResponse ExportContacts();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ImportContacts", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        OutlookResponse ImportContacts(Contact[] contacts);

        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "ImportContacts", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        OutlookResponse ImportContactsOp(Contact[] contacts);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "MergeContacts", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        OutlookResponse MergeContacts(Contact[] contacts);

        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "MergeContacts", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        OutlookResponse MergeContactsOp(Contact[] contacts);

        [OperationContract]
        [WebGet(UriTemplate = "StartTunnel", ResponseFormat = WebMessageFormat.Json)]
        TunnelResponse StartTunnel();
    }
}
