namespace MiraTec.ResourceHandler.Epub
{
    public class EpubRangeResourceHandler : RangeResourceHandler
    {

        public EpubRangeResourceHandler()
            : base()
        {
            dataRootPath = PathHelper.GetEpubsRootFolder();
            isObfuscated = OPF.Instance.isObfuscated();
        }
    }
}
