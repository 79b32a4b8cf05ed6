namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Each function panel supplies a subclass that builds its view model from the shared service
    /// manager.
    /// </summary>
    public abstract class BaseFunctionViewModelFactory
    {
        public abstract FunctionViewModel CreateFunctionViewModel(ILyncIntegrationServiceManager serviceManager);
    }
}
