/*
 * Describes this machine to the page. A GET returns JSON with a processor-derived hardware id, the
 * OS manufacturer, the app type and version, and the OS description. A POST with a body is
 * accepted with an empty 204 and its content is ignored; other requests keep the 404 default.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSHardwareIdentification : PubDistribResourceHandler
    {
        public WSHardwareIdentification()
        {
            this.ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET")
            {
                string manufacturer = "";
                string hardwareID = "";

                // The WMI queries run on a thread-pool task while this handler blocks on Wait, so
                // both values are set before the JSON is built.
                Task task = Task.Run(() =>
                {
                    getManafacturerAndHardwareID(out manufacturer, out hardwareID);
                });

                task.Wait();

                var hardwareVO = new
                {
                    hardware = hardwareID,
                    appType = "win7",
                    appVersion = Application.ProductVersion,
                    manufacturer = manufacturer,
                    os = RuntimeInformation.OSDescription
            };
                this.responseContent = JsonConvert.SerializeObject(hardwareVO);
                this.responseStatusCode = 200;
                this.responseStatusText = "OK";
            }
            else if (e.Request.Method == "POST" && ReadPostData(e.Request) != null)
            {
                this.responseStatusCode = 204;
                this.responseStatusText = "No Content";
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }

        /// <summary>
        /// Both values start as empty strings. If a query returns several rows the last row's value
        /// wins, and if it returns none the value stays empty.
        /// </summary>
        private void getManafacturerAndHardwareID(out string manufacturer, out string hardwareID)
        {
            manufacturer = "";
            hardwareID = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher())
            {
                searcher.Options.ReturnImmediately = true;

                searcher.Query = new ObjectQuery("SELECT Manufacturer FROM Win32_OperatingSystem");
                using (var results = searcher.Get())
                foreach (var entry in results)
                {
                    using (entry)
                    {
                        manufacturer = entry["Manufacturer"].ToString();
                    }
                }

                searcher.Query = new ObjectQuery("Select ProcessorID From Win32_processor");
                using (var results = searcher.Get())
                foreach (var entry in results)
                {
                    using (entry)
                    {
                        // The processor id is not returned as it is but as the UTF-8 bytes of its
                        // text in dash-separated hex: "0F" becomes "30-46".
                        hardwareID = BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(entry["ProcessorID"].ToString()));
                    }
                }
            }
        }
    }
}
