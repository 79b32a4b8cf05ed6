using ClientSideBusinessCommon;
using ClientSideBusinessCore.PddBusiness;
using ClientSideBusinessCore.ServerBusiness;
using ClientSideBusinessModels.PddModels;
using System;

// Example: keeps a Pdd shop in the local store, then asks the vendor server given as argument (host:port) for its time.
class Program
{
    static void Main(string[] args)
    {
        PddMallDbHelper.SavePddMall(new PddMall { MallId = 1, MallName = "example shop", MallCookie = "cookie" });
        foreach (var mall in PddMallDbHelper.GetAllMall())
            Console.WriteLine(mall.MallId + " " + mall.MallName + " " + mall.MallCookie);
        if (args.Length > 0)
        {
            AppData.WebSite = args[0];
            Console.WriteLine("server time: " + CloudUtility.GetServiceTime());
        }
    }
}
