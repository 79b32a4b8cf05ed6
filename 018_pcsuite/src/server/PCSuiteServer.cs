/*
 * Hosts the contact and tunnel web service over plain HTTP at a given base address. Start builds
 * and opens a WebServiceHost with raised size limits and a CORS endpoint behavior. Stop closes
 * that host, so Start must run before Stop.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace pcsuite.server
{
    public class PCSuiteServer
    {
        Uri baseAddress;
        WebServiceHost host;


        public PCSuiteServer(Uri baseAddress)
        {
            this.baseAddress = baseAddress;
        }

        public void Start()
        {
            host = new WebServiceHost(typeof(server.PCSuiteService), baseAddress);
            WebHttpBinding binding = new WebHttpBinding();
            // These four limits are raised to 200000000 so that large request bodies, arrays and
            // strings are not rejected by the binding's default quotas.
            binding.MaxReceivedMessageSize = 200000000; // hack to fix content-length
            binding.MaxBufferSize = 200000000; // hack to fix content-length
            binding.ReaderQuotas.MaxArrayLength = 200000000;
            binding.ReaderQuotas.MaxStringContentLength = 200000000;
            // An empty relative address puts the endpoint directly at the base address.
            var endPoint = host.AddServiceEndpoint(typeof(server.IPCSuiteService), binding, "");
            endPoint.Behaviors.Add(new EnableCrossOriginResourceSharingBehavior());

            ServiceDebugBehavior debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            debug.HttpHelpPageEnabled = false;
            // Faults returned to callers include exception details, and the HTTP help page is
            // turned off.
            debug.IncludeExceptionDetailInFaults = true;
            host.Open();
            Console.WriteLine("Service is up and running");
        }

        public void Stop()
        {
            host.Close();
        }
    }
}
