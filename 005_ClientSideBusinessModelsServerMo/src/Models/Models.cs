namespace ClientSideBusinessModels.PddModels
{
    /// <summary>
    /// A row of PddMalls.
    /// </summary>
    public class PddMall
    {
        public long MallId { get; set; }
        public string MallName { get; set; }
        public string MallPwd { get; set; }
        public string MallAccount { get; set; }
        public string MallCookie { get; set; }
    }
}

namespace ClientSideBusinessModels.BuyerModels
{
    /// <summary>
    /// The site a buyer account belongs to.
    /// </summary>
    public enum BuyerSite
    {
        Pdd = 0,
        Weidian = 1
    }

    /// <summary>
    /// A row of Buyer.
    /// </summary>
    public class Buyer
    {
        public string BuyerId { get; set; }
        public string BuyerName { get; set; }
        public string BuyerInfo { get; set; }
        public string Cookie { get; set; }
        public BuyerSite Site { get; set; }
    }
}

namespace ClientSideBusinessModels.WdMallModel
{
    /// <summary>
    /// A row of WeiDianMall.
    /// </summary>
    public class WdMall
    {
        public string MallId { get; set; }
        public string MallName { get; set; }
        public string MallInfo { get; set; }
        public string Cookie { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
    }
}
