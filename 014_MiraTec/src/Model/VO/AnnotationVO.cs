/*
 * Annotation records that add a local id, a separate distant id and a deletion flag to the
 * anonymous annotation fields, plus a list wrapper that starts empty.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class AnnotationVO : AnonymousAnnotationVO
    {
        public string id { get; set; }
        public string distantId { get; set;}
        public bool deleted { get; set; }

        public AnnotationVO() {}
    }

    public class AnnotationsVO
    {
        public List<AnnotationVO> annotations { get; set; }

        public AnnotationsVO()
        {
            annotations = new List<AnnotationVO>();
        }
    }
}
