/*
 * Lists the two parameter kinds, ContanctId and ActionType.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    public enum ParameterType
    {
        ContanctId,
        ActionType
    }
}
