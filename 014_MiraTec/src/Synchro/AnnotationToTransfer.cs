using MiraTec.Model.VO;

namespace MiraTec.Synchro
{
	/// <summary>
	/// Pairs the local and distant copies of one annotation with its state and direction. The
	/// constructor never sets audioFileName.
	/// </summary>
	internal class AnnotationToTransfer
	{
		public AnnotationVO localAnnotation;
		public AnnotationVO distantAnnotation;
		public TransferState annotationState;
		public TransferDirection transferDirection;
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
