namespace TelraRio.LyncIntegration.Model
{
    /// <summary>
    /// The window classes (MainWindow, WindowController, MainWindowViewModel) import this
    /// namespace; none of its types is used by them yet.
    /// </summary>
    internal static class ModelNamespace
    {
    }
}
