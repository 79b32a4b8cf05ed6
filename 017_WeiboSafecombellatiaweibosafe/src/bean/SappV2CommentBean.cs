/*
 * Stores one comment: a numeric comment id, its creation time as text, its text, and the id and
 * text of the post it belongs to, plus a uid string. Only the comment id is numeric; the post id
 * and uid stay strings, so comparing them with long ids needs a conversion.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2CommentBean
    {
        private long id;
        public long Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// The creation time is kept as the raw string, with no date parsing here.
        /// </summary>
        private string createdAt;
        public string CreatedAt
        {
            get { return createdAt; }
            set { createdAt = value; }
        }
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        private string statusid;
        public string Statusid
        {
            get { return statusid; }
            set { statusid = value; }
        }
        private string statustext;
        public string Statustext
        {
            get { return statustext; }
            set { statustext = value; }
        }
        private string uid;

        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }
        public SappV2CommentBean()
        {
        }
        /// <summary>
        /// Arguments follow field order; any may be null, because no argument is checked.
        /// </summary>
        public SappV2CommentBean( long id, string createdAt, string text,
              string statusid, string statustext,string uid)
        {
            this.id = id;
            this.createdAt = createdAt;
            this.text = text;
            this.statusid = statusid;
            this.statustext = statustext;
            this.uid = uid;

        }
    }
}
