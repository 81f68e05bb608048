// Stand-in for the host tool's communication wrapper, its link to the relay. The relay is a
// device and is not rebuilt here: this answers from a register file of NAME=VALUE lines.
using System.Collections;
using System.IO;

using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.Communication
{
	/// <summary>
	/// Answers read jobs from a register file. Each read of NAME takes the next value listed for
	/// NAME, the last one staying for later reads; a line holding the bare NAME, or a NAME never
	/// listed, makes the read that reaches it fail. A write job changes no register and is kept
	/// in <c>Writes</c> as NAME=VALUE. Both jobs raise the ready event before they return.
	/// </summary>
	public class PCMCommunicationWrapper
	{
		public PCMParameterJobReadyEvent PCMParameterJobReadyEventHandler = null;
		public PCMParameterJobStatusEvent PCMParameterJobStatusEventHandler = null;

		/// <summary>
		/// NAME=VALUE of every written register, in the order received.
		/// </summary>
		public ArrayList Writes = new ArrayList();

		// Queue of values a register name; null stands for a bare NAME line.
		private Hashtable registers = new Hashtable();

		public PCMCommunicationWrapper(string registerFile)
		{
			foreach (string line in File.ReadAllLines(registerFile))
			{
				if (line.Length == 0)
					continue;
				int pos = line.IndexOf('=');
				string name = pos < 0 ? line : line.Substring(0, pos);
				if (!this.registers.ContainsKey(name))
					this.registers[name] = new Queue();
				((Queue)this.registers[name]).Enqueue(pos < 0 ? null : line.Substring(pos + 1));
			}
		}

		public void StartParameterReadJob(PCMParameterDescription[] descriptions, ParameterJobControl control)
		{
			ParameterJobStatus status = ParameterJobStatus.Succeeded;
			foreach (PCMParameterDescription description in descriptions)
			{
				Queue values = (Queue)this.registers[description.Name];
				object value = null;
				if (values != null)
					value = values.Count > 1 ? values.Dequeue() : values.Peek();
				if (value == null)
					status = ParameterJobStatus.Failed;
				else
					description.Value = value;
			}
			this.raiseReady(status, descriptions);
		}

		public void StartParameterWriteJob(PCMParameterDescription[] descriptions, ParameterJobControl control)
		{
			foreach (PCMParameterDescription description in descriptions)
				this.Writes.Add(description.Name + "=" + description.Value);
			this.raiseReady(ParameterJobStatus.Succeeded, descriptions);
		}

		private void raiseReady(ParameterJobStatus status, PCMParameterDescription[] descriptions)
		{
			if (this.PCMParameterJobReadyEventHandler != null)
				this.PCMParameterJobReadyEventHandler(status, descriptions);
		}
	}
}
