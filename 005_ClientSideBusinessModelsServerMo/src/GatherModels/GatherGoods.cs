namespace ClientSideBusinessModels.GatherModels
{
    /// <summary>
    /// One gathered goods or shop row of the gathering grids (the forms name the type only; no field is read here).
    /// </summary>
    public class GatherGoods
    {
    }

    /// <summary>
    /// The platform a goods link belongs to (its values are not in the repository).
    /// </summary>
    public enum WebPlatformEnum
    {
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
