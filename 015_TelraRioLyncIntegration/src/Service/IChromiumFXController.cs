namespace TelraRio.LyncIntegration.Service
{
    /// <summary>
    /// Controller of the embedded web browsers.
    /// </summary>
    public interface IChromiumFXController
    {
        /// <summary>
        /// Get the operator of the specified web browser.
        /// </summary>
        /// <param name="name">Name</param>
        /// <returns>Web browser operator</returns>
        IChromiumWebBrowserOperator GetOperator(string name);
    }
}
