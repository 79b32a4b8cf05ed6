namespace TelraRio.LyncIntegration.Core
{
    public class LogFactory
    {

        static object locker = new object();

        private static ILogger _log;

        /// <summary>
        /// Lazily creates one shared Logger. The lock makes concurrent first calls build only one
        /// instance.
        /// </summary>
        public static ILogger GetLogger()
        {
            lock (locker)
            {

                if (_log == null)
                {
                    _log = new Logger();
                }
            }

            return _log;
        }
    }
}
