namespace TelraRio.LyncIntegration.Core.Service
{
    /// <summary>
    /// Public settable properties and a parameterless constructor, as XmlSerializer needs for the
    /// cache file.
    /// </summary>
    public class AccountInfo
    {
        public string MainCompanyNumber { get; set; }

        public string Extension { get; set; }

        public string Name { get; set; }

        public string AccountId { get; set; }

        public string ExtensionOwnerId { get; set; }

        public string AccountRawData { get; set; }

        public string ExtensionRawData { get; set; }        
    }
}
