/*
 * Holds a server reply as an integer status, a message and a data string; nothing here checks or
 * converts values, so callers interpret Stat and parse Data themselves.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class RetMsgBean
    {
        private int stat;
        public int Stat
        {
            get
            {
                return stat;
            }
            set
            {
                stat = value;
            }
        }
        /// <summary>
        /// Msg starts as an empty string, so it reads "" rather than null until set; Data has no
        /// such default.
        /// </summary>
        private string msg="";
        public string Msg
        {
            get
            {
                return msg;
            }
            set
            {
                msg = value;
            }
        }
        private string data;
        public string Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }
}
