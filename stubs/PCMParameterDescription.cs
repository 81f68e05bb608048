// Stand-in for the host tool's parameter job types: a register description, the job status and
// control values, and the job events.
namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
	/// <summary>
	/// One register of a parameter job: its name and the value read or to be written.
	/// </summary>
	public class PCMParameterDescription
	{
		public PCMParameterDescription(string name)
		{
			this.Name = name;
		}

		public PCMParameterDescription(string name, object value)
		{
			this.Name = name;
			this.Value = value;
		}

		public string Name { get; set; }

		public object Value { get; set; }
	}

	public enum ParameterJobStatus
	{
		StatusInProcess,
		Succeeded,
		Failed
	}

	public enum ParameterJobControl
	{
		Wait
	}

	public delegate void PCMParameterJobReadyEvent(ParameterJobStatus status, PCMParameterDescription[] descriptions);

	public delegate void PCMParameterJobStatusEvent(ParameterJobStatus status, PCMParameterDescription[] descriptions, int index, int totalCount);
}
