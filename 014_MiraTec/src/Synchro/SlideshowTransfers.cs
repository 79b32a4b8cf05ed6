/*
 * Plain data holders for the queues of the slideshow synchronizer. Each one records a pending
 * transfer between the local database and the server, with its state and direction. For new items
 * one side is null: the local side for server-only items and the distant side for local-only ones.
 */
using System;
using MiraTec.Model.VO;

namespace MiraTec.Synchro
{
    class SlideshowToTransfer
    {
        public SlideshowVO localSlideshow;
        public SlideshowVO distantSlideshow;
        /// <summary>
        /// The constructor leaves these null; SlideshowsSynchronizer fills the slide and annotation
        /// lists after it downloads or loads them.
        /// </summary>
        public SlidesVO localSlides;
        public SlidesVO distantSlides;
        public SlidesAnnotationsVO localAnnotations;
        public SlidesAnnotationsVO distantAnnotations;
        public TransferState transferState;
        public TransferDirection transferDirection;

        public SlideshowToTransfer(SlideshowVO local, SlideshowVO distant, TransferState state, TransferDirection direction)
        {
            this.localSlideshow = local;
            this.distantSlideshow = distant;
            this.transferState = state;
            this.transferDirection = direction;
        }
    }

    class SlideToTransfer
    {
        public SlideVO localSlide;
        public SlideVO distantSlide;
        public TransferState transferState;
        public TransferDirection transferDirection;

        public SlideToTransfer(SlideVO local, SlideVO distant, TransferState state, TransferDirection direction)
        {
            this.localSlide = local;
            this.distantSlide = distant;
            this.transferState = state;
            this.transferDirection = direction;
        }
    }

    class SlideAnnotationToSend
    {
        public AnnotationVO annotation;
        /// <summary>
        /// Server id of the slide, used to build the annotation request URL.
        /// </summary>
        public String distantSlideId;
        public TransferState transferState;

        public SlideAnnotationToSend(AnnotationVO annot, String distantId, TransferState state)
        {
            this.annotation = annot;
            this.distantSlideId = distantId;
            this.transferState = state;
        }
    }
}
