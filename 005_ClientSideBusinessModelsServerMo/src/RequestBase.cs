/*
 * Declares an empty, non-sealed public class whose only member is a public parameterless
 * constructor.
 */
using Newtonsoft.Json;

namespace ClientSideBusinessModels.ServerModels.BaseHttpModels
{
    public class RequestBase
    {
        public RequestBase()
        {
        }
    }
}
