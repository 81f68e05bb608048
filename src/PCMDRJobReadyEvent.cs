namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Handles the event when the job is ready.
	/// </summary>
	public delegate void PCMDRJobReadyEvent(DRJobStatus status);
}
