/*
 * Stores one follower or followed account for listing: profile text, counts, a verified flag and a
 * follows-me flag, a reason, plus Gzlx, IsScan and IsShowDead. Every string starts non-null, with
 * "" for text, "n" for Gender and "0" for Verified and FollowMe. The thirteen-argument constructor
 * fills the profile fields but never touches Gzlx, IsScan or IsShowDead. Those keep "" and 0 until
 * their setters run.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2FansAttenBean
    {
        private string id="";
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name="";
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string loc="";
        public string Loc
        {
            get { return loc; }
            set { loc = value; }
        }
        private string des="";
        public string Des
        {
            get { return des; }
            set { des = value; }
        }
        private string imgurl="";
        public string Imgurl
        {
            get { return imgurl; }
            set { imgurl = value; }
        }
        /// <summary>
        /// Defaults to "n", the same as SappUserBean.Gender.
        /// </summary>
        private string gender = "n";
        public string Gender
        {
            get { return gender; }
            set { gender = value; }
        }
        private int follower;
        public int Follower
        {
            get { return follower; }
            set { follower = value; }
        }
        private int friend;
        public int Friend
        {
            get { return friend; }
            set { friend = value; }
        }
        private int status;
        public int Status
        {
            get { return status; }
            set { status = value; }
        }
        /// <summary>
        /// Stored as a string with "0" default, unlike the int Verified in SappUserBean.
        /// </summary>
        private string verified = "0";
        public string Verified
        {
            get { return verified; }
            set { verified = value; }
        }
        private string lang = "";
        public string Lang
        {
            get { return lang; }
            set { lang = value; }
        }
        /// <summary>
        /// FollowMe is a string flag defaulting to "0"; the class itself never derives it from
        /// Follower or Friend.
        /// </summary>
        private string followMe = "0";
        public string FollowMe
        {
            get { return followMe; }
            set { followMe = value; }
        }
        private string reason="";
        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }
        /// <summary>
        /// Gzlx is set only through its setter; the constructor leaves it "".
        /// </summary>
        private string gzlx = "";

        public string Gzlx
        {
            get { return gzlx; }
            set { gzlx = value; }
        }
        /// <summary>
        /// IsScan and IsShowDead are ints defaulting to 0 and are assigned only through their
        /// setters.
        /// </summary>
        private int isScan;

        public int IsScan
        {
            get { return isScan; }
            set { isScan = value; }
        }
        private int isShowDead;

        public int IsShowDead
        {
            get { return isShowDead; }
            set { isShowDead = value; }
        }
        public SappV2FansAttenBean()
        {
        }
        /// <summary>
        /// Sets thirteen fields in declaration order from id to reason. It overwrites the string
        /// defaults, so passing null for gender, verified or followMe leaves null, not "n" or "0".
        /// </summary>
        public SappV2FansAttenBean(string id, string name, string loc,
            string des, string imgurl, string gender, int follower,
            int friend, int status,string verified,string lang,
            string followMe,string reason)
        {
            this.id = id;
            this.name = name;
            this.loc = loc;
            this.des = des;
            this.imgurl = imgurl;
            this.gender = gender;
            this.follower = follower;
            this.friend = friend;
            this.status = status;
            this.verified = verified;
            this.lang = lang;
            this.followMe = followMe;
            this.reason = reason;
            
        }
    }
}
