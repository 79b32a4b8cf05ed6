using pcsuite.contacts;
using pcsuite.server;
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using OutlookApi = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pcsuite.Tests
{
    // Runs the program's own service host on loopback, with a fake `adb` first on PATH.
    public class PCSuiteTests : IDisposable
    {
        static readonly string adbDir = Path.Combine(Path.GetTempPath(), "pcsuite-fake-adb-" + Guid.NewGuid().ToString("N"));
        static readonly string baseUrl;
        static readonly int localPort = int.Parse(ConfigurationManager.AppSettings["AdbLocalPort"]), remotePort = int.Parse(ConfigurationManager.AppSettings["AdbRemotePort"]);

        static PCSuiteTests()
        {
            Directory.CreateDirectory(adbDir);
            string script = Path.Combine(adbDir, "adb");
            File.WriteAllText(script, "#!/bin/sh\nd=$(dirname \"$0\")\necho \"$@\" >> \"$d/calls\"\n" +
                "if [ \"$1\" = devices ]; then echo 'List of devices attached'; [ -f \"$d/device\" ] && printf 'emulator-5554\\tdevice\\n'; fi\nexit 0\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", adbDir + ":" + Environment.GetEnvironmentVariable("PATH"));

            baseUrl = "http://127.0.0.1:" + FreePort() + "/pcsuite/";
            new PCSuiteServer(new Uri(baseUrl)).Start();
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(adbDir, "device"));
            File.Delete(Path.Combine(adbDir, "calls"));
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string Call(string method, string path, string body, out WebHeaderCollection headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(baseUrl + path);
            request.Method = method;
            if (body != null)
            {
                request.ContentType = "application/json";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (var s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                headers = response.Headers;
                Assert.Equal("*", headers["Access-Control-Allow-Origin"]);
                return reader.ReadToEnd();
            }
        }

        static OutlookApi.ContactItem NewOutlookContact(string name)
        {
            var item = (OutlookApi.ContactItem)new OutlookApi.Application().CreateItem(OutlookApi.OlItemType.olContactItem);
            item.FullName = name;
            return item;
        }

        static OutlookApi.ContactItem Find(string name)
        {
            return new OutlookApi.Application().GetNamespace("MAPI").GetDefaultFolder(OutlookApi.OlDefaultFolders.olFolderContacts)
                .Items.OfType<OutlookApi.ContactItem>().Single(c => c.FullName == name);
        }

        static string Unique(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void ExportContacts_AnswersOutlookContactsAsJson()
        {
            string name = Unique("Ana");
            var item = NewOutlookContact(name);
            item.MobileTelephoneNumber = "600111222";
            item.Save();

            string json = Call("GET", "ExportContacts", null, out _);

            Assert.StartsWith("{", json);
            Assert.Contains("\"OK\":true", json);
            Assert.Contains("\"displayName\":\"" + name + "\"", json);
            Assert.Contains("\"phoneNumbers\":[{\"number\":\"600111222\"}]", json);
        }

        [Fact]
        public void ImportContacts_AddsThemToOutlook()
        {
            string name = Unique("Luis");
            string json = Call("POST", "ImportContacts", "[{\"displayName\":\"" + name + "\",\"emails\":[\"l@x.es\"],\"phoneNumbers\":[{\"number\":\"1\"}]}]", out _);

            Assert.Contains("\"OK\":true", json);
            Assert.Equal("l@x.es", Find(name).Email1Address);
        }

        [Fact]
        public void MergeContacts_UpdatesOutlookContactOfSameName()
        {
            string name = Unique("Eva");
            NewOutlookContact(name).Save();
            string json = Call("POST", "MergeContacts", "[{\"displayName\":\"" + name + "\",\"title\":\"Jefa\"}]", out _);

            Assert.Contains("\"OK\":true", json);
            Assert.Equal("Jefa", Find(name).JobTitle);
        }

        [Theory]
        [InlineData("ImportContacts")]
        [InlineData("MergeContacts")]
        public void PreFlight_AllowsPost(string path)
        {
            WebHeaderCollection headers;
            Call("OPTIONS", path, null, out headers);
            Assert.Equal("POST", headers["Access-Control-Allow-Methods"]);
            Assert.NotNull(headers["Access-Control-Allow-Headers"]);
        }

        [Fact]
        public void StartTunnel_ForwardsPortAndFindsPhoneApp()
        {
            File.WriteAllText(Path.Combine(adbDir, "device"), "");
            var phoneApp = new HttpListener();
            phoneApp.Prefixes.Add("http://localhost:" + localPort + "/");
            phoneApp.Start();
            phoneApp.BeginGetContext(ar => { try { phoneApp.EndGetContext(ar).Response.Close(); } catch (Exception) { } }, null);
            try
            {
                string json = Call("GET", "StartTunnel", null, out _);
                Assert.Equal("{\"StatusCode\":\"0\",\"StatusDescription\":\"OK\"}", json);
                Assert.Contains(string.Format("forward tcp:{0} tcp:{1}", localPort, remotePort), File.ReadAllText(Path.Combine(adbDir, "calls")));
            }
            finally
            {
                phoneApp.Close();
            }
        }

        [Fact]
        public void Tunnel_ErrorPaths()
        {
            var service = new PCSuiteService();
            TunnelResponse noDevice = service.StartTunnel();
            Assert.Equal("1", noDevice.StatusCode);
            Assert.Equal("NoDeviceDetected", noDevice.StatusDescription);
            Assert.DoesNotContain("forward", File.ReadAllText(Path.Combine(adbDir, "calls")));

            File.WriteAllText(Path.Combine(adbDir, "device"), "");
            TunnelResponse noApp = service.StartTunnel();
            Assert.Equal("1", noApp.StatusCode);
            Assert.Equal("PCSuiteNotDetectedException", noApp.StatusDescription);
        }

        [Fact]
        public void FromOutlookContact_MapsFieldsPhonesEmailsAndPhoto()
        {
            var item = NewOutlookContact("Ana Ruiz");
            item.FileAs = "Ruiz, Ana";
            item.JobTitle = "Jefa";
            item.CompanyName = "ACME";
            item.TTYTDDTelephoneNumber = "3";
            item.MobileTelephoneNumber = "2";
            item.HomeTelephoneNumber = "1";
            item.Email3Address = "c@x";
            item.Email2Address = "b@x";
            string jpg = Path.GetTempFileName();
            using (var bmp = new Bitmap(4, 3)) bmp.Save(jpg, ImageFormat.Jpeg);
            item.AddPicture(jpg);

            Contact c = Contact.FromOutlookContact(item);

            Assert.Equal(new[] { "Ruiz, Ana", "Ana Ruiz", "Jefa", "ACME" }, new[] { c.Alias, c.DisplayName, c.Title, c.Company });
            Assert.Equal(new[] { "1", "2", "3" }, c.PhoneNumbers.Select(p => p.Number));
            Assert.Equal(new[] { "b@x", "c@x" }, c.Emails);
            using (var photo = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(c.Photo))))
            {
                Assert.Equal(new Size(4, 3), photo.Size);
                Assert.Equal(ImageFormat.Jpeg, photo.RawFormat);
            }

            Assert.Null(Contact.FromOutlookContact(NewOutlookContact("x")).Photo);
        }

        [Fact]
        public void SetContacts_WritesFieldsInTagOrderAndPhoto()
        {
            string name = Unique("Pia");
            string photo;
            using (var bmp = new Bitmap(5, 2))
            using (var ms = new MemoryStream()) { bmp.Save(ms, ImageFormat.Jpeg); photo = Convert.ToBase64String(ms.ToArray()); }

            new Outlook().SetContacts(new[] { new Contact
            {
                DisplayName = name, Alias = "P", Company = "C", Title = "T", Photo = photo,
                PhoneNumbers = new[] { "1", "2", "3" }.Select(n => new PhoneNumberDto { Number = n }).ToList(),
                Emails = new[] { "a@x", "b@x" }
            } });

            var item = Find(name);
            Assert.Equal(new[] { "P", "C", "T" }, new[] { item.FileAs, item.CompanyName, item.JobTitle });
            Assert.Equal(new[] { "1", "2", "3" }, new[] { item.HomeTelephoneNumber, item.BusinessTelephoneNumber, item.MobileTelephoneNumber });
            Assert.Equal(new[] { "a@x", "b@x", null }, new[] { item.Email1Address, item.Email2Address, item.Email3Address });
            string saved = Path.GetTempFileName();
            item.Attachments["ContactPicture.jpg"].SaveAsFile(saved);
            Assert.Equal(Convert.FromBase64String(photo), File.ReadAllBytes(saved));
        }

        [Fact]
        public void MergeContacts_ByDisplayName_KeepsAndAddsValuesWithoutDuplicates()
        {
            string name = Unique("Sara"), other = Unique("Juan");
            var item = NewOutlookContact(name);
            item.CompanyName = "Vieja";
            item.MobileTelephoneNumber = "600";
            item.Email2Address = "s@x";
            item.Save();

            new Outlook().MergeContacts(new[]
            {
                new Contact { DisplayName = name.ToUpperInvariant(), Title = "Jefa", Emails = new[] { "s@x", "t@x" },
                    PhoneNumbers = new[] { "600", "700" }.Select(n => new PhoneNumberDto { Number = n }).ToList() },
                new Contact { DisplayName = other, Emails = new[] { "j@x" } }
            });

            var found = Find(name);
            Contact merged = Contact.FromOutlookContact(found);
            // the kept values stay in their fields (mobile, second e-mail); the new ones fill the first empty fields
            Assert.Equal(new[] { "700", null, "600" }, new[] { found.HomeTelephoneNumber, found.BusinessTelephoneNumber, found.MobileTelephoneNumber });
            Assert.Equal(new[] { "t@x", "s@x" }, merged.Emails);
            Assert.Equal("Jefa", merged.Title);
            Assert.Equal("Vieja", merged.Company);
            Assert.Equal("j@x", Find(other).Email1Address);
        }
    }
}
