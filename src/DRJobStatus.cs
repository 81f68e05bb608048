namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Job status enumeration
	/// </summary>
	public enum DRJobStatus
	{
		/// <summary>
		/// Job is completed.
		/// No error has occurred during processing.
		/// </summary>
		Completed,

		/// <summary>
		/// Job is completed.
		/// Not all parts of the job could be processed successfully.
		/// </summary>
		Failed,

		/// <summary>
		/// IED version is not supported.
		/// </summary>
		FailedUnsupportedVersion,

		/// <summary>
		/// Triggering failed because recording memory is full.
		/// </summary>
		FailedRecordingMemoryFull,

		/// <summary>
		/// IED was not triggered i.e. no recording was stored on the IED.
		/// </summary>
		RecorderNotTriggered,

		/// <summary>
		/// User abort operation.
		/// </summary>
		AbortedbyUser
	}
}
