/*
 * Runs DRDispatcherSPCDxD5x against a PCMCommunicationWrapper fed from a temporary register file,
 * as the host joins them. The dispatcher helper wires the wrapper, state and dispatcher together
 * and records every dispatcher event as text in events. Each test then checks three things: the
 * files saved in dir, the order of events, and the register writes the wrapper kept.
 */
using System;
using System.Collections;
using System.IO;

using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.DRCON;
using Xunit;

namespace DRAVEVIO.PCM.DRCON.Tests
{
	/// <summary>
	/// Jobs 1 to 5: the relay upload and delete, joined as the host joins them.
	/// </summary>
	public class DispatcherTests
	{
		// Trigger 15/3/2024 10:20:30.500 with flag word 0x0012 (highest bit 4: BS5), rate
		// 40 x 50.5 = 2020, pre-trigger 101 x 40 / 2020 = 2 s, then two data lines.
		private const string Recording = "V248=24-03-15 10.20.30.500;0012\nV180=50\nV181=500\nV246=1\nV245=101\n"
			+ "V247=C200C600C800B800D40000000081\nV248=C600C200B800C8000000D4000010\nV247=\n";

		private ArrayList events = new ArrayList();
		/// <summary>
		/// The directory gets a random name and is not created here, so tests can tell whether an
		/// upload created it.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private PCMCommunicationWrapper wrapper;

		private DRDispatcherSPCDxD5x dispatcher(string registers)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, registers);
			DRState state = new DRState();
			// The wrapper is kept so that tests can read its Writes, and each call to dispatcher
			// replaces it.
			state.CommunicationWrapper = this.wrapper = new PCMCommunicationWrapper(file);
			DRDispatcherSPCDxD5x d = new DRDispatcherSPCDxD5x();
			d.PCMDRJobReadyEventHandler = status => this.events.Add("ready " + status);
			d.PCMDRJobStatusEventHandler = status => this.events.Add("status " + status);
			d.PCMDRRecordingSavedEventHandler = status => this.events.Add("saved " + status);
			d.State = state;
			return d;
		}

		private string read(string name)
		{
			return File.ReadAllText(Path.Combine(this.dir, name));
		}

		private string today(int count)
		{
			// Saved names are today's yyMMdd followed by a two-digit counter, for example 01 for
			// the first recording.
			return DateTime.Now.ToString("yyMMdd") + count.ToString("00");
		}

		[Fact]
		public void UploadSavesDecodedRecordingAndDeletesIt()
		{
			DRDispatcherSPCDxD5x d = this.dispatcher(Recording);
			d.SoftwareName = "Host";
			d.SoftwareVersion = "2.1";
			d.UploadIEDRecordings(d.State, this.dir);

			string name = this.today(1);
			// One upload saves three files: .cfg, .dat and .inf.
			Assert.Equal(3, Directory.GetFiles(this.dir).Length);
			string cfg = this.read(name + ".cfg");
			Assert.Contains("14,6A,8D\r\n1,IL1,,,A,", cfg);
			Assert.Contains("6,IL3',,,A,", cfg);
			Assert.Contains("8,BS INT3,,,0\r\n", cfg);
			// The first time is 2 s of pre-trigger before the trigger at 10:20:30.500, giving
			// 10:20:28.500.
			Assert.Contains("2020,2\r\n15/3/2024,10:20:28.500000\r\n15/3/2024,10:20:30.500000\r\nASCII\r\n", cfg);
			Assert.Equal(
				"         1,         0,  1500, -1500,  2000,   500, -8000,     0,1,0,0,0,0,0,0,1\r\n"
				+ "         2,       495, -1500,  1500,   500,  2000,     0, -8000,0,0,0,0,1,0,0,0\r\n",
				this.read(name + ".dat"));
			Assert.Equal("[Public Record_Information]\r\nSource=Host,2.1\r\nRecord_Information=Unknown,,BS5,",
				this.read(name + ".inf"));
			// A full upload raises no status events, only ready and then saved.
			Assert.Equal(new object[] { "ready Completed", "saved Completed" }, this.events.ToArray());
			// After saving, the dispatcher writes V246=0, the same write that DeleteRecordings
			// makes for recording 1.
			Assert.Equal(new object[] { "V246=0" }, this.wrapper.Writes.ToArray());
		}

		[Fact]
		public void UploadWithoutRecordingReportsNotTriggered()
		{
			// When V246 reads 0, the upload reports RecorderNotTriggered, creates no directory and
			// writes no register.
			DRDispatcherSPCDxD5x d = this.dispatcher(Recording.Replace("V246=1", "V246=0"));
			d.UploadIEDRecordings(d.State, this.dir);

			Assert.Equal(new object[] { "status RecorderNotTriggered" }, this.events.ToArray());
			Assert.False(Directory.Exists(this.dir));
			Assert.Empty(this.wrapper.Writes);
		}

		[Fact]
		public void FailedMetadataReadRestartsAndUploads()
		{
			// The bare V248 line fails the first metadata read.
			DRDispatcherSPCDxD5x d = this.dispatcher("V248\n" + Recording);
			d.UploadIEDRecordings(d.State, this.dir);

			// The failed read brings a V246=2 write before the retry, and the normal V246=0
			// follows after the save.
			Assert.Equal(new object[] { "V246=2", "V246=0" }, this.wrapper.Writes.ToArray());
			Assert.Equal(new object[] { "ready Completed", "saved Completed" }, this.events.ToArray());
			Assert.Equal(2, File.ReadAllLines(Path.Combine(this.dir, this.today(1) + ".dat")).Length);
		}

		[Fact]
		public void CancelledUploadSavesNothing()
		{
			DRDispatcherSPCDxD5x d = this.dispatcher(Recording);
			// A cancel made before the upload starts still stops it, so no directory is created.
			d.CancelUploadOfRecordings();
			d.UploadIEDRecordings(d.State, this.dir);

			Assert.Equal(new object[] { "status AbortedbyUser" }, this.events.ToArray());
			Assert.False(Directory.Exists(this.dir));
		}

		[Fact]
		public void DeleteWritesOnlyForRecordingOne()
		{
			// Only id 1 leads to a write; id 2 and an empty list write nothing.
			this.dispatcher(Recording).DeleteRecordings(new ArrayList { 1 });
			Assert.Equal(new object[] { "V246=0" }, this.wrapper.Writes.ToArray());

			this.dispatcher(Recording).DeleteRecordings(new ArrayList { 2 });
			Assert.Empty(this.wrapper.Writes);
			this.dispatcher(Recording).DeleteRecordings(new ArrayList());
			Assert.Empty(this.wrapper.Writes);
		}

		[Fact]
		public void SecondUploadTakesNextFreeNameAndUnknownSource()
		{
			DRDispatcherSPCDxD5x d = this.dispatcher(Recording);
			d.UploadIEDRecordings(d.State, this.dir);
			// This second dispatcher has no SoftwareName or SoftwareVersion set, so its info file
			// names an unknown source. Because counter 01 is already taken, it saves under counter
			// 02.
			d = this.dispatcher(Recording);
			d.UploadIEDRecordings(d.State, this.dir);

			Assert.True(File.Exists(Path.Combine(this.dir, this.today(1) + ".dat")));
			Assert.StartsWith("[Public Record_Information]\r\nSource=Unknown,Unknown\r\n", this.read(this.today(2) + ".inf"));
		}
	}
}
