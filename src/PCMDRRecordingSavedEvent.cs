namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Handles the event when recording has been saved.
	/// </summary>
	public delegate void PCMDRRecordingSavedEvent(DRJobStatus status);
}
