/*
 * Stores one favourite post as an id, two text strings and the user id, all strings. The
 * four-argument constructor sets each one in that order; the empty constructor leaves all four
 * null.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2FavoritesBean
    {
        private string id;
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        private string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        /// <summary>
        /// Text2 is a second text field filled independently of Text; nothing here relates the two.
        /// </summary>
        private string text2;
        public string Text2
        {
            get
            {
                return text2;
            }
            set
            {
                text2 = value;
            }
        }
        private string userid;

        public string Userid
        {
            get { return userid; }
            set { userid = value; }
        }
        public SappV2FavoritesBean()
        {
        }
        /// <summary>
        /// Arguments map to id, text, text2 and userid in that order, with no checks.
        /// </summary>
        public SappV2FavoritesBean(string id, string text, string text2,string userid)
        {
            this.id = id;
            this.text = text;
            this.text2 = text2;
            this.userid = userid;
        }
    }
}
