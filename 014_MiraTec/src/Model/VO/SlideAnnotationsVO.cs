/*
 * Groups annotations under a slide id and collects such groups in a list; both lists start empty,
 * so callers can add without null checks.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class SlideAnnotationsVO
    {
        public string id { get; set; }
        public List<AnnotationVO> annotations { get; set; }

        public SlideAnnotationsVO()
        {
            annotations = new List<AnnotationVO>();
        }
    }

    public class SlidesAnnotationsVO
    {
        public List<SlideAnnotationsVO> slides { get; set; }

        public SlidesAnnotationsVO()
        {
            slides = new List<SlideAnnotationsVO>();
        }
    }
}
