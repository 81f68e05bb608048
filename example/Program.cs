using System;
using System.Collections;
using System.IO;
using System.Linq;

using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.DRCON;

namespace DRAVEVIO.PCM.DRCON.Example
{
	/// <summary>
	/// Does the host tool's part: hands a dispatcher the state with the link to the relay (here the
	/// register file stand-in), then uploads the relay's recording or deletes it.
	/// Usage: REGISTERFILE OUTDIR | REGISTERFILE delete ID...
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			PCMCommunicationWrapper wrapper = new PCMCommunicationWrapper(args[0]);
			DRState state = new DRState();
			state.CommunicationWrapper = wrapper;

			DRDispatcherSPCDxD5x dispatcher = new DRDispatcherSPCDxD5x();
			dispatcher.SoftwareName = "Example";
			dispatcher.SoftwareVersion = "1.0";
			dispatcher.PCMDRJobReadyEventHandler = new PCMDRJobReadyEvent(status => Console.WriteLine("ready: " + status));
			dispatcher.PCMDRJobStatusEventHandler = new PCMDRJobStatusEvent(status => Console.WriteLine("status: " + status));
			dispatcher.PCMDRRecordingSavedEventHandler = new PCMDRRecordingSavedEvent(status => Console.WriteLine("saved: " + status));

			if (args[1] == "delete")
			{
				ArrayList ids = new ArrayList();
				for (int i = 2; i < args.Length; i++)
					ids.Add(Int32.Parse(args[i]));
				dispatcher.State = state;
				dispatcher.DeleteRecordings(ids);
			}
			else
			{
				Directory.CreateDirectory(args[1]);
				string[] before = Directory.GetFiles(args[1]);
				dispatcher.UploadIEDRecordings(state, args[1]);
				foreach (string file in Directory.GetFiles(args[1]).Except(before).OrderBy(name => name))
					Console.WriteLine("saved file: " + Path.GetFileName(file));
			}

			foreach (string write in wrapper.Writes)
				Console.WriteLine("written: " + write);
		}
	}
}
