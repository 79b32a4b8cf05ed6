using Chromium;
using Chromium.Event;


namespace MiraTec.ResourceHandler.Usersdata
{
    /**
     * Handler for usersdata:// protocol, returns part of a given file
     */ 
    public class UsersdataRangeResourceHandler : RangeResourceHandler
    {
        public UsersdataRangeResourceHandler()
            : base()
        {
            dataRootPath = PathHelper.GetUsersDataRootFolder();
            isObfuscated = false;            
        }
    }
}
