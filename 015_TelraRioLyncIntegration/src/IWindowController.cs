namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// Windows controller interface.
    /// </summary>
    public interface IWindowController
    {
        /// <summary>
        /// Show the main window.
        /// </summary>
        void ShowMainWindow();
    }
}
