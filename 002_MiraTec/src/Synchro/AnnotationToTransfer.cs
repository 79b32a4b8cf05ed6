using MiraTec.Model.VO;

namespace MiraTec.Synchro
{
    // une annotation à transférer à partir de la synchro
    class AnnotationToTransfer
    {
        public AnnotationVO localAnnotation;
        public AnnotationVO distantAnnotation;
        // indique si c'est une annotation à ajouter, supprimer ou mettre à jour
        public TransferState annotationState;
        // le sens du transfert (afin de transferer les fichiers (img & audio) correspondants
        public TransferDirection transferDirection;
        // record unique identifier from distant
        public string audioFileName;

        public AnnotationToTransfer(AnnotationVO local, AnnotationVO distant, TransferState state, TransferDirection direction)
        {
            this.localAnnotation = local;
            this.distantAnnotation = distant;
            this.annotationState = state;
            this.transferDirection = direction;
        }
    }
}
