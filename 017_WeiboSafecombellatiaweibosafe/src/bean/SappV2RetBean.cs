/*
 * Wraps a points-bearing server reply: a status string, points, a willcount, a seconds value, an
 * untyped data payload and a separate data count. Because Data is object, callers must know which
 * type was stored and cast it back. DataCount is never derived from Data, so the two agree only if
 * whoever fills them keeps them in step.
 */
namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    class SappV2RetBean
    {
        /// <summary>
        /// Defaults to "err", so an instance made with the empty constructor reports failure until
        /// a success status is assigned.
        /// </summary>
        private string stat="err";
        public string Stat
        {
            get { return stat; }
            set { stat = value; }
        }
        private int fintegral;
        public int Fintegral
        {
            get { return fintegral; }
            set { fintegral = value; }
        }
        private int willcount;
        public int Willcount
        {
            get { return willcount; }
            set { willcount = value; }
        }
        private int fsecond;
        public int Fsecond
        {
            get { return fsecond; }
            set { fsecond = value; }
        }
        /// <summary>
        /// Any object can be stored here; a wrong cast by the reader fails at run time, not when
        /// compiling.
        /// </summary>
        private object data;
        public object Data
        {
            get { return data; }
            set { data = value; }
        }
        private int dataCount;

        public int DataCount
        {
            get { return dataCount; }
            set { dataCount = value; }
        }
        public SappV2RetBean()
        {
        }
        /// <summary>
        /// Arguments follow field order; passing null for stat replaces the "err" default with
        /// null.
        /// </summary>
        public SappV2RetBean(string stat, int fintegral, int willcount, int fsecond,
            object data,int dataCount)
        {
            this.stat = stat;
            this.fintegral = fintegral;
            this.willcount = willcount;
            this.fsecond = fsecond;
            this.data = data;
            this.dataCount = dataCount;
        }
    }
}
