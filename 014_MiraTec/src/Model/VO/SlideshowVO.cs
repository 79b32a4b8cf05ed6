/*
 * Slideshow name and modification time without identity, a SlideshowVO that adds a local id, a
 * distant id and a deletion flag, and a list wrapper that starts empty.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class AnonymousSlideshowVO
    {
        public string name { get; set; }
        public long modificationDate { get; set; }

        public AnonymousSlideshowVO() {}

        /// <summary>
        /// Copies name and modificationDate only.
        /// </summary>
        public AnonymousSlideshowVO(AnonymousSlideshowVO slideshow) {
            this.name = slideshow.name;
            this.modificationDate = slideshow.modificationDate;
        }
    }

    public class SlideshowVO : AnonymousSlideshowVO
    {
        public string id { get; set; }
        public string distantId { get; set; }
        public bool deleted { get; set; }

        public SlideshowVO() { }
    }

    public class SlideshowsVO
    {
        public List<SlideshowVO> slideshows { get; set; }

        public SlideshowsVO()
        {
            slideshows = new List<SlideshowVO>();
        }
    }
}
