/*
 * Stores one restored-follow record as a numeric id, the Fdelsinauid string and a date kept as
 * text rather than DateTime, so no date parsing or validation happens here.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappRecoverAttBean
    {
        private long fid;
        public long Fid
        {
            get { return fid; }
            set { fid = value; }
        }
        private string fdelsinauid;
        public string Fdelsinauid
        {
            get { return fdelsinauid; }
            set { fdelsinauid = value; }
        }
        private string fdate;
        public string Fdate
        {
            get { return fdate; }
            set { fdate = value; }
        }
        public SappRecoverAttBean()
        {
        }
        /// <summary>
        /// Copies the three arguments unchanged; the empty constructor leaves both strings null.
        /// </summary>
        public SappRecoverAttBean(long fid, string fdelsinauid, string fdate)
        {
            this.fid = fid;
            this.fdelsinauid = fdelsinauid;
            this.fdate = fdate;
          

        }
    }
}
