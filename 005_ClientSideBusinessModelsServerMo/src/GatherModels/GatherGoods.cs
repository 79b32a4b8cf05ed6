namespace ClientSideBusinessModels.GatherModels
{
    /// <summary>
    /// One gathered goods or shop row, with the fields the gathering grids show.
    /// </summary>
    public class GatherGoods
    {
        public string GoodsId { get; set; }
        public string MappingKeyWord { get; set; }
        public string GoodsName { get; set; }
        public string GoodsPrice { get; set; }
        public string GoodsSalesVolume { get; set; }
        public string GoodsMallName { get; set; }
        public string GoodsSource { get; set; }
        public string GoodsUrl { get; set; }
        public string ShopId { get; set; }
        public string ShopName { get; set; }
        public string ShopGoodsCount { get; set; }
        public string ShopType { get; set; }
        public string ShopSalesVolume { get; set; }
        public string GroupTotal { get; set; }
        public string GoodsCommentCount { get; set; }
        public string CommentNiceRatio { get; set; }
        public string ProductScore { get; set; }
        public string LogisticsScore { get; set; }
        public string ShopScore { get; set; }
        public bool IsSpell { get; set; }
    }

    /// <summary>
    /// The platform a goods link belongs to.
    /// </summary>
    public enum WebPlatformEnum
    {
        Pdd,
        Taobao,
        Tmall,
        Tiktok
    }
}

namespace ClientSideBusinessModels.PddModels.PddRankCategory
{
    /// <summary>
    /// A node of the Pdd hot-list category tree.
    /// </summary>
    public class Child
    {
    }
}

namespace ClientSideBusinessModels.RequestModels
{
    /// <summary>
    /// The parameters of one HTTP request.
    /// </summary>
    public class HttpItem
    {
    }
}
