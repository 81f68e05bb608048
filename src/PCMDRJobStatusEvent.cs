namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Handles the event when the job status is modified.
	/// </summary>
	public delegate void PCMDRJobStatusEvent(DRJobStatus status);
}
