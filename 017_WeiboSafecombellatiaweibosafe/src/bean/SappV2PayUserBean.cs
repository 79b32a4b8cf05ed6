/*
 * Holds a paying user's account state: identity strings, points, a balance, last login time and
 * address, a sign-in flag, gold, a type code, payment and expiry times, and a set of last-action
 * timestamps for posts, follows, favourites, fans, mentions, comments, sends and restored follows.
 * The seventeen-argument constructor fills the account state but not the identity strings, so Id,
 * ScreenName, ProfileImageUrl and ScreenName2 stay null until their setters run. With the empty
 * constructor every DateTime reads DateTime.MinValue.
 */
using System;

namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2PayUserBean
    {
        /// <summary>
        /// Id and the three name and image strings that follow have no default and are not set by
        /// the long constructor.
        /// </summary>
        private string id;
        public string Id {
            get {
                return id;
            }
            set {
                id = value;
            }
        }
        private string screenName;
        public string ScreenName
        {
            get { return screenName; }
            set { screenName = value; }
        }
        private string profileImageUrl;
        public string ProfileImageUrl
        {
            get { return profileImageUrl; }
            set { profileImageUrl = value; }
        }
        private string screenName2;
        public string ScreenName2
        {
            get { return screenName2; }
            set { screenName2 = value; }
        }
        /// <summary>
        /// Fintegral and Fgold are separate integer tallies; nothing here converts between them or
        /// checks for negatives.
        /// </summary>
        private int fintegral;
        public int Fintegral
        {
            get { return fintegral; }
            set { fintegral = value; }
        }
        /// <summary>
        /// The balance is a double, so values like 0.1 are held only approximately.
        /// </summary>
        private double fbalancermb;
        public double Fbalancermb
        {
            get { return fbalancermb; }
            set { fbalancermb = value; }
        }
        private DateTime flasttime;
        public DateTime Flasttime
        {
            get { return flasttime; }
            set { flasttime = value; }
        }
        /// <summary>
        /// Starts as "" so the last address reads empty rather than null before it is set.
        /// </summary>
        private string flastip="";
        public string Flastip
        {
            get { return flastip; }
            set { flastip = value; }
        }
        /// <summary>
        /// Fsignin and Ftype are string codes defaulting to "0", the same defaults as in
        /// SappV2CanRunBean.
        /// </summary>
        private string fsignin="0";
        public string Fsignin
        {
            get { return fsignin; }
            set { fsignin = value; }
        }
        private int fgold;
        public int Fgold
        {
            get { return fgold; }
            set { fgold = value; }
        }
        private string ftype = "0";
        public string Ftype
        {
            get { return ftype; }
            set { ftype = value; }
        }
        private DateTime fpaytime;
        public DateTime Fpaytime
        {
            get { return fpaytime; }
            set
            {
                fpaytime = value;
            }
        }
        
        /// <summary>
        /// Here the expiry is a DateTime, while SappV2CanRunBean keeps its Fexpiredate as a string;
        /// moving a value between them needs a parse or format.
        /// </summary>
        private DateTime fexpiredate;
        public DateTime Fexpiredate
        {
            get { return fexpiredate; }
            set { fexpiredate = value; }
        }

        /// <summary>
        /// Each last-action DateTime starts at DateTime.MinValue, so a caller comparing against the
        /// current time sees a very old date for an action that was never recorded.
        /// </summary>
        private DateTime flastStatus;
        public DateTime FlastStatus
        {
            get { return flastStatus; }
            set { flastStatus = value; }
        }

        private DateTime flastAttention;
        public DateTime FlastAttention
        {
            get { return flastAttention; }
            set { flastAttention = value; }
        }

        private DateTime flastFavorite;
        public DateTime FlastFavorite
        {
            get { return flastFavorite; }
            set { flastFavorite = value; }
        }

        private DateTime flastFans;
        public DateTime FlastFans
        {
            get { return flastFans; }
            set { flastFans = value; }
        }

        private DateTime flastatstatus;
        public DateTime Flastatstatus
        {
            get { return flastatstatus; }
            set { flastatstatus = value; }
        }

        private DateTime flastcomment;
        public DateTime Flastcomment
        {
            get { return flastcomment; }
            set { flastcomment = value; }
        }

        private DateTime flastsendtime;
        public DateTime Flastsendtime
        {
            get { return flastsendtime; }
            set { flastsendtime = value; }
        }

        /// <summary>
        /// The last restored-follow time is the final constructor argument.
        /// </summary>
        private DateTime flastrecoveratt;

        public DateTime Flastrecoveratt
        {
            get { return flastrecoveratt; }
            set { flastrecoveratt = value; }
        }
        public SappV2PayUserBean()
        {
        }
        /// <summary>
        /// Arguments follow field order from fintegral to flastrecoveratt, skipping the four
        /// identity strings. It overwrites the "" and "0" string defaults, so null arguments leave
        /// null.
        /// </summary>
        public SappV2PayUserBean(int fintegral, double fbalancermb,
             DateTime flasttime, string flastip, string fsignin, int fgold,
            string ftype, DateTime fpaytime, DateTime fexpiredate,
            DateTime flastStatus, DateTime flastAttention, DateTime flastFavorite, DateTime flastFans,
            DateTime flastatstatus, DateTime flastcomment, DateTime flastsendtime,
            DateTime flastrecoveratt)
        {
            this.fintegral = fintegral;
            this.fbalancermb = fbalancermb;
            this.flasttime = flasttime;
            this.flastip = flastip;
            this.fsignin = fsignin;
            this.fgold = fgold;
            this.ftype = ftype;
            this.fpaytime = fpaytime;
            this.fexpiredate = fexpiredate;
            this.flastStatus = flastStatus;
            this.flastAttention = flastAttention;
            this.flastFavorite = flastFavorite;
            this.flastFans = flastFans;
            this.flastatstatus = flastatstatus;
            this.flastcomment = flastcomment;
            this.flastsendtime = flastsendtime;
            this.flastrecoveratt = flastrecoveratt;

        }
    }
}
