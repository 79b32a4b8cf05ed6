/*
 * Stores one logged operation: an id, a count, a type label, a timestamp, a record-type label and
 * a points figure. The class only holds values. The full constructor copies its six arguments into
 * the matching fields. The empty constructor leaves the numbers at 0, the strings null and Fdate
 * at DateTime.MinValue, which callers then fill through the setters.
 */
using System;

namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappOperLogBean
    {
         private long fid;
        public long Fid
        {
            get { return fid; }
            set { fid = value; }
        }
        private int fcount;
        public int Fcount
        {
            get { return fcount; }
            set { fcount = value; }
        }
        private string ftype;
        public string Ftype
        {
            get { return ftype; }
            set { ftype = value; }
        }
        private DateTime fdate;
        public DateTime Fdate
        {
            get { return fdate; }
            set { fdate = value; }
        }
        private string frecordtype;
        public string Frecordtype
        {
            get { return frecordtype; }
            set { frecordtype = value; }
        }

        private int fintegral;
        public int Fintegral
        {
            get { return fintegral; }
            set { fintegral = value; }
        }
        
        public SappOperLogBean()
        {
        }
        /// <summary>
        /// Arguments map one-to-one onto the fields of the same name in declaration order; none is
        /// checked, so null strings or negative counts pass through unchanged.
        /// </summary>
        public SappOperLogBean(long fid, int fcount, string ftype, DateTime fdate, string frecordtype,int fintegral)
        {
            this.fid = fid;
            this.fcount = fcount;
            this.ftype = ftype;
            this.fdate = fdate;
            this.frecordtype = frecordtype;
            this.fintegral = fintegral;


        }
    }
}
