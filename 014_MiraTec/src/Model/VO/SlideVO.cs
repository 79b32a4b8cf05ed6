/*
 * Slide fields without identity, a SlideVO that adds a local id, a distant id and a deletion flag,
 * and a list wrapper that starts empty.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class AnonymousSlideVO
    {
        public string name { get; set; }
        public string type { get; set; }
        public string sous_type { get; set; }
        public string article_type { get; set; }
        public string idref { get; set; }
        public string url { get; set; }
        public string filepath { get; set; }
        /// <summary>
        /// Non-nullable, so a missing value reads as 0.
        /// </summary>
        public long modificationDate { get; set; }

        public AnonymousSlideVO() {}

        /// <summary>
        /// Copies all eight fields; given a SlideVO it drops id, distantId and deleted.
        /// </summary>
        public AnonymousSlideVO(AnonymousSlideVO slide) {
            this.name = slide.name;
            this.type = slide.type;
            this.sous_type = slide.sous_type;
            this.article_type = slide.article_type;
            this.idref = slide.idref;
            this.url = slide.url;
            this.filepath = slide.filepath;
            this.modificationDate = slide.modificationDate;
        }
    }

    public class SlideVO : AnonymousSlideVO
    {
        public string id { get; set; }
        public string distantId { get; set; }
        public bool deleted { get; set; }
        public SlideVO() { }
    }

    public class SlidesVO
    {
        public List<SlideVO> slides { get; set; }

        public SlidesVO()
        {
            slides = new List<SlideVO>();
        }
    }
}
