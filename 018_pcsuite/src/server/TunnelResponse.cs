/*
 * Outcome of StartTunnel: "0" and "OK", or "1" and a TunnelException code.
 */
using System.Runtime.Serialization;

namespace pcsuite.server
{
    [DataContract]
    public class TunnelResponse
    {
        [DataMember]
        public string StatusCode { get; set; }

        [DataMember]
        public string StatusDescription { get; set; }
    }
}
