using MiraTec.Model.VO;
 
namespace MiraTec.Download
{
	/// <summary>
	/// Data holder with an id, an update stamp and an epub value; no behaviour.
	/// </summary>
	public class JDPPackage
	{
		
		public string id;
		public string updated_at;
		public string epub;

		public JDPPackage()
		{
		}
	}
}
