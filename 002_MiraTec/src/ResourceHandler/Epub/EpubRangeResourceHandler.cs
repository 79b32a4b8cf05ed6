/*
 * Sets up a range resource handler over the epubs root folder, taking its flag from the OPF
 * instance.
 */
namespace MiraTec.ResourceHandler.Epub
{
	public class EpubRangeResourceHandler : RangeResourceHandler
	{
		public EpubRangeResourceHandler()
			: base()
        {
			this.dataRootPath = PathHelper.GetEpubsRootFolder();
            this.isObfuscated = OPF.Instance.isObfuscated();
		}
	}
}
