/*
 * Holds a run-permission reply: a points figure, a sign-in flag, a seconds value, a share count, a
 * type code, an expiry date kept as text and a day count. The flags and codes are strings with "0"
 * defaults, and the expiry date defaults to "", so an empty instance has no null strings. The
 * seven-argument constructor overwrites every field.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2CanRunBean
    {
        private int fintegral;
        public int Fintegral
        {
            get { return fintegral; }
            set { fintegral = value; }
        }
        /// <summary>
        /// Starts as "0" so an instance built with the empty constructor carries that value until
        /// the reply sets it.
        /// </summary>
        private string fsignin="0";
        public string Fsignin
        {
            get { return fsignin; }
            set { fsignin = value; }
        }
        private int fsecond;
        public int Fsecond
        {
            get { return fsecond; }
            set { fsecond = value; }
        }
        private int fshare;
        public int Fshare
        {
            get { return fshare; }
            set { fshare = value; }
        }
        private string ftype="0";
        public string Ftype
        {
            get { return ftype; }
            set { ftype = value; }
        }
        /// <summary>
        /// Kept as text and never parsed here; the default "" means no expiry was supplied.
        /// </summary>
        private string fexpiredate="";
        public string Fexpiredate
        {
            get { return fexpiredate; }
            set { fexpiredate = value; }
        }
        private int days;

        public int Days
        {
            get { return days; }
            set { days = value; }
        }
        public SappV2CanRunBean()
        {
        }
        /// <summary>
        /// Argument order follows the field order; passing null for the string arguments replaces
        /// their "0" or "" defaults with null.
        /// </summary>
        public SappV2CanRunBean(int fintegral,string fsignin,int fsecond,int fshare,
            string ftype,string fexpiredate,int days)
        {
            this.fintegral = fintegral;
            this.fsignin = fsignin;
            this.fsecond = fsecond;
            this.fshare = fshare;
            this.ftype = ftype;
            this.fexpiredate = fexpiredate;
            this.days = days;
        }
    }
}
