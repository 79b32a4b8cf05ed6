namespace ClientSideBusinessModels.ServerModels.ResponseModels
{
    /// <summary>
    /// The vendor server's reply envelope: code 200 means success.
    /// </summary>
    public class ResponseBase<T>
    {
        public int code { get; set; }
        public string message { get; set; }
        public T data { get; set; }
        public long timestamp { get; set; }
    }
}

namespace ClientSideBusinessModels.ServerModels.Models
{
    /// <summary>
    /// The logged-in vendor account.
    /// </summary>
    public class User
    {
    }
}
