/*
 * Holds a status flag and a numeric code that defaults to 200.
 */
namespace MiraTec.USB
{
	public class CopyCounterResponseData
    {
		public bool status;
        public int code = 200;
    }
}
