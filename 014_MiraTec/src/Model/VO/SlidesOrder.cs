/*
 * Ordered list of string entries with a modification timestamp; the list starts empty.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class SlidesOrder
    {
        public List<string> order { get; set; }
        public long modificationDate { get; set; }

        public SlidesOrder()
        {
            order = new List<string>();
        }
    }
}
