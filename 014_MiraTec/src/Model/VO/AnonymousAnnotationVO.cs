/*
 * Annotation fields without any identity, shared by AnnotationVO, with a copy constructor that
 * duplicates them.
 */
namespace MiraTec.Model.VO
{
    public class AnonymousAnnotationVO {
        public string slideId { get; set;}
        public string origin { get; set; }

        /// <summary>
        /// spineItemIndex, positionX and positionY are nullable and stay null when absent, whereas
        /// modificationDate defaults to 0.
        /// </summary>
        public long? spineItemIndex { get; set; }
        public string idref { get; set; }
        public string cfi { get; set; }
        public string content { get; set; }
        public string annotatedText { get; set; }
        public string type { get; set; }
        public string color { get; set; }
        public long modificationDate { get; set; }
        public long? positionX { get; set; }
        public long? positionY { get; set; }
        public string graphicData { get; set; }
        public string uri { get; set; }
        public string audioUri { get; set; }
        public string widgetId { get; set; }
        public string widgetType { get; set; }
        public string widgetValue { get; set; }

        public AnonymousAnnotationVO() {}

        /// <summary>
        /// Copies all 18 properties one by one; given an AnnotationVO it keeps only these, dropping
        /// id, distantId and deleted. A new property must be added here too or copies lose it.
        /// </summary>
        public AnonymousAnnotationVO (AnonymousAnnotationVO annotation) {
            this.slideId = annotation.slideId;
            this.origin = annotation.origin;
            this.spineItemIndex = annotation.spineItemIndex;
            this.idref = annotation.idref;
            this.cfi = annotation.cfi;
            this.content = annotation.content;
            this.annotatedText = annotation.annotatedText;
            this.type = annotation.type;
            this.color = annotation.color;
            this.modificationDate = annotation.modificationDate;
            this.positionX = annotation.positionX;
            this.positionY = annotation.positionY;
            this.graphicData = annotation.graphicData;
            this.uri = annotation.uri;
            this.audioUri = annotation.audioUri;
            this.widgetId = annotation.widgetId;
            this.widgetType = annotation.widgetType;
            this.widgetValue = annotation.widgetValue;
        }
    }
}
