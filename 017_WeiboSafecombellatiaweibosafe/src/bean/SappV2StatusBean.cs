/*
 * Stores one post with its id, creation time as text, two text strings, two integers Rc and Cc,
 * the Surl and Sname strings and the user id. The nine-argument constructor takes created before
 * id, which is not the field order, so positional calls must follow the parameter list and not the
 * declarations.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2StatusBean
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string created;
        public string Created
        {
            get { return created; }
            set { created = value; }
        }
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        /// <summary>
        /// Text2 is filled independently of Text; nothing here derives one from the other.
        /// </summary>
        private string text2;
        public string Text2
        {
            get { return text2; }
            set { text2 = value; }
        }
        private int rc;
        public int Rc
        {
            get { return rc; }
            set { rc = value; }
        }
        private int cc;
        public int Cc
        {
            get { return cc; }
            set { cc = value; }
        }
        private string surl;
        public string Surl
        {
            get { return surl; }
            set { surl = value; }
        }
        private string sname;
        public string Sname
        {
            get { return sname; }
            set { sname = value; }
        }
        private string userid;
        public string Userid
        {
            get { return userid; }
            set { userid = value; }
        }
        public SappV2StatusBean()
        {
        }
        /// <summary>
        /// The parameter order is created, id, text, text2, Rc, Cc, surl, sname, userid. Swapping
        /// the first two strings would compile silently, because both are strings.
        /// </summary>
        public SappV2StatusBean(string created, string id, string text, string text2,
             int rc, int cc, string surl, string sname,string userid)
        {
            this.created = created;
            this.id = id;
            this.text = text;
            this.text2 = text2;
            this.rc = rc;
            this.cc = cc;
            this.surl = surl;
            this.sname = sname;
            this.userid = userid;
        }
    }
}
