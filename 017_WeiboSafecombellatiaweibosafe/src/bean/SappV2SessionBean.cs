/*
 * Holds a login session: id, nickname, access token and a shortened nickname Nick2 for display.
 * Nick2 is computed only in the three-argument constructor. Setting Nick afterwards, or using the
 * empty constructor, does not update it.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2SessionBean
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string nick;
        public string Nick
        {
            get { return nick; }
            set { nick = value; }
        }
        private string access_token;
        public string Access_token
        {
            get { return access_token; }
            set { access_token = value; }
        }
        private string nick2;
        public string Nick2
        {
            get { return nick2; }
            set { nick2 = value; }
        }
        public SappV2SessionBean()
        {
        }
        /// <summary>
        /// For a nick longer than 12 characters, nick2 becomes its first 12 characters. Otherwise,
        /// including null, nick2 is nick unchanged.
        /// </summary>
        public SappV2SessionBean(string id, string nick, string access_token)
        {
            this.id = id;
            this.nick = nick;
            this.access_token = access_token;
            if (nick != null && nick.Length > 12)
            {
                int f = 4;
                // Substring(0, f).Length equals f, so f climbs from 5 until it reaches 12. For a
                // 15-character nick the loop ends at f = 12, giving the first 12 characters. The
                // nick.Length > 12 check keeps Substring within range.
                do
                {
                    f++;
                } while (nick.Substring(0, f).Length < 12);
                nick2 = nick.Substring(0, f) ;
            }
            else
            {
                nick2 = nick;   
            }
        }
    }
}
