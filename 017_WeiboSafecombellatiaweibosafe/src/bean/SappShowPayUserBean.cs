/*
 * Carries one paying user's row for display: identity strings, an avatar address, the amount paid,
 * points, a day count, the payment time and two text flags, Fshow and Fstate. Two constructors
 * fill it. The eight-argument one leaves Fshow and Fstate null, and the ten-argument one also sets
 * them. Nothing is validated or derived; every property is a plain read and write of its field.
 */
using System;

namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappShowPayUserBean
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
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
        /// Held as a double, so amounts are binary floating point and a value such as 0.1 is stored
        /// only approximately.
        /// </summary>
        private double payMoney;
        public double PayMoney
        {
            get { return payMoney; }
            set { payMoney = value; }
        }
        private int fintegral;
        public int Fintegral
        {
            get { return fintegral; }
            set { fintegral = value; }
        }
        private int fdays;
        public int Fdays
        {
            get { return fdays; }
            set { fdays = value; }
        }
        /// <summary>
        /// With the empty constructor this stays at DateTime.MinValue until assigned, so a caller
        /// cannot tell "never set" from a real date except by that value.
        /// </summary>
        private DateTime payDate;
        public DateTime PayDate
        {
            get { return payDate; }
            set { payDate = value; }
        }
        /// <summary>
        /// Fshow and Fstate are only set by the ten-argument constructor or their setters;
        /// otherwise they read null.
        /// </summary>
        private string fshow;
        public string Fshow
        {
            get { return fshow; }
            set { fshow = value; }
        }
        private string fstate;
        public string Fstate
        {
            get { return fstate; }
            set { fstate = value; }
        }
    
        public SappShowPayUserBean()
        {
        }
        /// <summary>
        /// Leaves fshow and fstate null, so code that reads them must handle null when rows come
        /// from this overload.
        /// </summary>
        public SappShowPayUserBean(string id, string screenName, 
            string profileImageUrl, string screenName2, double payMoney,
            int fintegral,int fdays, DateTime payDate)
        {
            this.id = id;
            this.screenName = screenName;
            this.profileImageUrl = profileImageUrl;
            this.screenName2 = screenName2;
            this.payMoney = payMoney;
            this.fintegral = fintegral;
            this.fdays = fdays;
            this.payDate = payDate;

        }
        /// <summary>
        /// Same as the eight-argument overload, plus fshow and fstate as the last two arguments in
        /// that order.
        /// </summary>
        public SappShowPayUserBean(string id, string screenName,
            string profileImageUrl, string screenName2, double payMoney,
            int fintegral, int fdays, DateTime payDate,
            string fshow, string fstate)
        {
            this.id = id;
            this.screenName = screenName;
            this.profileImageUrl = profileImageUrl;
            this.screenName2 = screenName2;
            this.payMoney = payMoney;
            this.fintegral = fintegral;
            this.fdays = fdays;
            this.payDate = payDate;
            this.fshow = fshow;
            this.fstate = fstate;
        }
    }
}
