using System;
using System.Collections;
using System.Data;
using System.Threading;

using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.DRCON;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Implements disturbance recorder functionalities for SPCD6D5* devices.
	/// </summary>
	public class DRDispatcherSPCDxD5x : DRCommDispatcherBase
	{
		/// <summary>
		/// Samples are multiplied by this value to avoid loss of precision when
		/// resorting to casting to integer values.
		/// </summary>
		public const int SCALING_FACTOR = 1000;
		/// <summary>
		/// Number of samples per task cycle; the sampling rate and the pre-trigger time are both
		/// scaled by it.
		/// </summary>
		public const int TASK_SAMPLES = 40;

		/// <summary>
		/// Count of analog samples read from each data string: the analog channels that
		/// defineChannels adds.
		/// </summary>
		protected int analogChannelCount = 0;
		protected int cycleCount = 0;			// number of read data cycles

		/// <summary>
		/// Job can consist of at most five PCMParameterDescriptions.
		/// </summary>
		protected PCMParameterDescription[] pdata;

		/// <summary>
		/// PCMParameterDescription for V247, buffered since it is used within
		/// 3 methods.
		/// </summary>
		protected PCMParameterDescription pdV247;

		/// <summary>
		/// PCMParameterDescription for V248, buffered since it is used within
		/// 3 methods.
		/// </summary>
		protected PCMParameterDescription pdV248;

		/// <summary>
		/// Holds the current parameter to read date from.
		/// </summary>
		protected PCMParameterDescription currentParameter;

		/// <summary>
		/// Both register descriptions are built once so that readReady can tell which one is
		/// current by reference comparison.
		/// </summary>
		public DRDispatcherSPCDxD5x()
			: base()
		{
			pdV247 = new PCMParameterDescription("V247");
			pdV248 = new PCMParameterDescription("V248");
		}

		public override bool IsNumberOfRecordingsAvailable(DRState state)
		{
			return false;
		}

		public override int GetNumberOfRecordings(DRState state, ref bool boolPossiblyMore)
		{
			return 0;
		}

		public override DataTable GetAvailableRecordingsData(DRState state)
		{
			return null;
		}

		public override bool IsExecuteManualTrigPossible(DRState state)
		{
			return false;
		}

		public override void ExecuteManualTrig(DRState state)
		{
		}

		public override bool IsClearLEDsPossible(DRState state)
		{
			return false;
		}

		public override void ClearLEDs(DRState state)
		{
		}

		public override bool IsUploadIEDRecordingSubsetPossible(DRState state)
		{
			return false;
		}

		public override void UploadIEDRecordings(DRState state, string strSavePath)
		{
			this.State = state;
			this.RecordingPath = strSavePath;
			this.Upload();
		}

		public override void UploadIEDRecordings(DRState state, ArrayList alRecordingIds, string strSavePath)
		{
		}

		public override bool IsDeleteRecordingSubsetPossible(DRState state)
		{
			return false;
		}

		public override void DeleteRecordings(DRState state)
		{
		}

		public override void DeleteRecordings(DRState state, ArrayList alRecordingIds)
		{
		}

		public override bool IsMapFileAvailable(DRState state)
		{
			return false;
		}

		public override string GetMapFile(DRState state)
		{
			return null;
		}

		/// <summary>
		/// Deletes a recording from the IED.
		/// </summary>
		/// <param name="idList">
		/// Contains as many IDs as recordings should be removed from the IED.
		/// As V246 is a single access register at most one recording can be
		/// removed at a time.
		/// An index of 1 or higher indicates that already removed recordings
		/// will be removed again. Therefore a secure method to get this
		/// information is implicitly required before removing the recording.
		/// </param>
		public override void DeleteRecordings(ArrayList idList)
		{
			// Recording ID one represents the last high load duration
			// recording in SPCD6D5x.
			if (idList.Count != 1 || (int)idList[0] != 1)
				return;

			pdata = new PCMParameterDescription[1];
			pdata[0] = new PCMParameterDescription("V246", "0");

			// Handlers are cleared so that this write completes without starting the upload
			// callbacks.
			cw.PCMParameterJobReadyEventHandler = null;
			cw.PCMParameterJobStatusEventHandler = null;
			cw.StartParameterWriteJob(pdata, ParameterJobControl.Wait);
		}

		protected virtual void defineChannels()
		{
			AnalogChannel a = new AnalogChannel();
			a.ChannelID = "IL1";
			a.ChannelNumber = 1;
			a.Unit = "A";
			a.ChannelMultiplier = 0.0014142; // sqrt(2)/1000
			comtrade.AddChannel(a);
			a = new AnalogChannel();
			a.ChannelID = "IL2";
			a.ChannelNumber = 2;
			a.Unit = "A";
			a.ChannelMultiplier = 0.0014142; // sqrt(2)/1000
			comtrade.AddChannel(a);
			a = new AnalogChannel();
			a.ChannelID = "IL3";
			a.ChannelNumber = 3;
			a.Unit = "A";
			a.ChannelMultiplier = 0.0014142; // sqrt(2)/1000
			comtrade.AddChannel(a);

			a = new AnalogChannel();
			a.ChannelID = "IL1'";
			a.ChannelNumber = 4;
			a.Unit = "A";
			a.ChannelMultiplier = 0.0014142; // sqrt(2)/1000
			comtrade.AddChannel(a);
			a = new AnalogChannel();
			a.ChannelID = "IL2'";
			a.ChannelNumber = 5;
			a.Unit = "A";
			a.ChannelMultiplier = 0.0014142; // sqrt(2)/1000
			comtrade.AddChannel(a);
			a = new AnalogChannel();
			a.ChannelID = "IL3'";
			a.ChannelNumber = 6;
			a.Unit = "A";
			a.ChannelMultiplier = 0.0014142; // sqrt(2)/1000
			comtrade.AddChannel(a);

			DigitalChannel d = new DigitalChannel();
			d.ChannelID = "BS1";
			d.ChannelNumber = 1;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS2";
			d.ChannelNumber = 2;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS3";
			d.ChannelNumber = 3;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS4";
			d.ChannelNumber = 4;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS5";
			d.ChannelNumber = 5;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS INT1";
			d.ChannelNumber = 6;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS INT2";
			d.ChannelNumber = 7;
			comtrade.AddChannel(d);
			d = new DigitalChannel();
			d.ChannelID = "BS INT3";
			d.ChannelNumber = 8;
			comtrade.AddChannel(d);
		}

		/// <summary>
		/// Converts an exponential format sample to a scaled linear sample.
		/// </summary>
		///<param name="sample">
		/// Numeric value represents a 16 bit exponential format sample:
		///  5 bits exponent: bits 11..15
		///  1 bit sign  : bit 10
		/// 10 bits mantis: bits 0..9
		/// </param>
		///<returns>The linear sample multiplied by SCALING_FACTOR.</returns>
		protected int convertSample(short sample)
		{
			// separate sample format
			int exponent = (sample & 0xf800) >> 11;
			// This keeps the raw bit 0x0400 rather than 0 or 1, so only a test against zero is
			// valid.
			int sign     = sample & 0x0400;
			int mantis   = sample & 0x03ff;
			double temp;

			// decode sample
			if (sign == 0)
			{
				// Positive value: 2^(e-24) * (1 + m/1024) * 1000. For example e=24 and m=512 gives
				// 1.5 * 1000 = 1500, and 1500.5 truncates to 1500.
				temp = Math.Pow(2, exponent - 24)
					* (1 + ((double)mantis) / 1024)
					* SCALING_FACTOR;
				// The cast to int truncates toward zero, so adding 0.5 rounds positive values to
				// the nearest integer.
				temp += 0.5; // to round up
			}
			else
			{
				// Negative value: the mantissa is offset by -2, so e=24 and m=512 gives -1.5 *
				// 1000 = -1500.
				temp = Math.Pow(2, exponent - 24)
					* (-2 + ((double)mantis) / 1024)
					* SCALING_FACTOR;
				// Subtracting 0.5 here makes truncation toward zero round negative values to the
				// nearest integer.
				temp -= 0.5; // to round down
			}

			return (int)temp;
		}

		public void Upload()
		{
			// A fresh record is created each time, so the channels and samples of an earlier
			// upload are dropped.
			comtrade = new COMTRADEData();
			comtrade.COMTRADEDataFileType = DataFileType.ASCIIFile;
			defineChannels();
			analogChannelCount = comtrade.AnalogChannelCount;
			// we have to read at least two parameters to retrieve all data:
			// V247 and V248
			currentParameter = pdV247;
			// The data loop starts with V247 and then alternates with V248 (see readReady).
			readInformation();
		}

		/// <summary>
		/// Initiates reading of meta data i.e. trigger point and sample rate.
		/// </summary>
		protected void readInformation()
		{
			// prepare job
			pdata = new PCMParameterDescription[5];
			// The index order here is relied on by readInformationReady: 0=V248, 1=V180, 2=V181,
			// 3=V246, 4=V245.
			pdata[0] = pdV248;	// trigger date
			pdata[1] = new PCMParameterDescription("V180");
			pdata[2] = new PCMParameterDescription("V181");
			pdata[3] = new PCMParameterDescription("V246");
			pdata[4] = new PCMParameterDescription("V245");
			// set handler
			cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(readInformationReady);
			// execute job
			cw.StartParameterReadJob(pdata, ParameterJobControl.Wait);
		}

		/// <summary>
		/// Sets meta data:
		/// 1) extracts and sets parameters for sample rate from V180 and V181
		/// 2) computes trigger point time stamp from V248
		/// 3) extracts first trigger sample from V245
		/// 4) verifies that the recorder was actually triggered by looking at
		///    V246
		/// 
		/// If the recorder was not triggered status DRJobStatus.RecorderNotTriggered
		/// is send and recording is stopped.
		/// </summary>
		protected void readInformationReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			if (status != ParameterJobStatus.Failed)
			{
				// compute sampling rate:
				// Fs = TaskSamples * (V180 + V181/Scaling)
				int V180, V181, V245;
				// Only a V246 value of 1 is taken to mean a stored recording. Any other number
				// reports RecorderNotTriggered, and non-numeric text throws.
				int fLocked = Int32.Parse((string)data[3].Value);
				if (fLocked == 1)
				{
					// This sets TriggerPointTimeStamp, which is cloned a few lines below, so it
					// must run first.
					decodeInformation((string)data[0].Value); // decode V248

					V180 = Int32.Parse((string)data[1].Value);
					V181 = Int32.Parse((string)data[2].Value);
					// With V180=50 and V181=500, fs = 40 * 50.5 = 2020 samples per second.
					double fs = TASK_SAMPLES * (V180 + V181/(double)SCALING_FACTOR);
					comtrade.AddSamplingRate(fs);
				
					// compute start timestamp:
					TimeStamp startTime = comtrade.TriggerPointTimeStamp.Clone();
					V245 = Int32.Parse((string)data[4].Value);
					// V245 * 40 / fs is the pre-trigger duration in seconds. For example V245=101
					// at 2020 Hz gives 2 s. TimeStamp.subtract documents a range of under 60 s.
					startTime.subtract((decimal)(V245 * TASK_SAMPLES/fs));
					comtrade.DataValueTimeStamp = startTime;

					cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(readReady);
					// The single-element array is then reused for each data read and for the final
					// V246 write.
					pdata = new PCMParameterDescription[1];
					readParameter();
				}
				else
					sendStatus(DRJobStatus.RecorderNotTriggered);		
			}
			else
				restartReading();
		}

		/// <summary>
		/// Restarts reading process.
		/// Clears any previous analog samples. All formerly read data will be deleted.
		/// </summary>
		protected void restartReading()
		{
			pdata = new PCMParameterDescription[1];
			// Per the method summary, writing "2" to V246 clears earlier samples and restarts the
			// reading.
			pdata[0] = new PCMParameterDescription("V246", "2");
			cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(restartReadingReady);
			cw.StartParameterWriteJob(pdata, ParameterJobControl.Wait);
		}
		protected void restartReadingReady(ParameterJobStatus status,
			PCMParameterDescription[] data)
		{
			if (status != ParameterJobStatus.Failed)
			{
				// Gives the IED a short pause after the restart before the metadata is read again.
				Thread.Sleep(100);
				readInformation();
			}
			else
				sendStatus(DRJobStatus.Failed);
		}
		

		protected void readParameter()
		{
			// A stop request is checked only between reads, so one read already in progress still
			// completes.
			if (!stopRequest)
			{
				// The array slot is overwritten each time with the register chosen by readReady.
				pdata[0] = currentParameter;
				cw.StartParameterReadJob(pdata, ParameterJobControl.Wait);
			}
			else
				sendStatus(DRJobStatus.AbortedbyUser);
		}
		
		protected void readReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			// A failed read skips the toggle and decoding, so the same register is read again.
			if (status != ParameterJobStatus.Failed)
			{
				// OBSERVATION/WORKAROUND IED condition:
				// even if V247 returns ED == 0 the register was not cleared
				// as its value might suggest.
				// Thus we alternate between V247 and V248.
				if (currentParameter == pdV247)
					currentParameter = pdV248;
				else
					currentParameter = pdV247;

				// A null or empty value ends acquisition. Any other text is decoded as one set of
				// samples.
				if (data[0].Value != null && ((string)data[0].Value).Length > 0)
					decodeData((string)data[0].Value);
				else
				{
					// no further data found, data acquisition completed
					removeRecording();
					return;
				}

			}
			// recurring call
			readParameter();
		}

		protected void removeRecording()
		{
			// Per the DeleteRecordings remark, writing V246=0 removes the single stored recording.
			pdata[0] = new PCMParameterDescription("V246", "0");
			cw.PCMParameterJobReadyEventHandler = new PCMParameterJobReadyEvent(removeRecordingReady);
			cw.StartParameterWriteJob(pdata, ParameterJobControl.Wait);
		}
		
		protected void removeRecordingReady(ParameterJobStatus status, PCMParameterDescription[] data)
		{
			// send status for to be completed job
			sendData(DRJobStatus.Completed);
		}

		/// <summary>
		/// Decodes meta data information presented in IED conform format.
		/// Sets fields <see cref="DRAVEVIO.PCM.DRCON.COMTRADEData.TriggerPointTimeStamp">
		/// TriggerPointTimeStamp</see>
		/// and
		/// <see cref="DRAVEVIO.PCM.DRCON.COMTRADEData.TriggeringChannelD">
		/// TriggeringChannelD</see>
		/// to appropriate values.
		/// </summary>
		/// <param name="str"></param>
		protected void decodeInformation(string str)
		{
			TimeStamp dateTime;
			UInt16 flags;
			int i, startPos;
			string[] values;
			char[] sep = {'-', ' ', '.', ';'};

			// The separators split the text into fields 0..7: year offset, month, day, hour,
			// minute, seconds, milliseconds, and a hexadecimal flag word.
			values = str.Split(sep);
			dateTime = new TimeStamp();
			// Only a two-digit year is sent, so 2000 is added. Out-of-range values are silently
			// ignored by the TimeStamp setters.
			dateTime.Year = 2000 + Int32.Parse(values[0]);
			dateTime.Month = Int32.Parse(values[1]);
			dateTime.Day = Int32.Parse(values[2]);
			dateTime.Hour = Int32.Parse(values[3]);
			dateTime.Minutes = Int32.Parse(values[4]);
			dateTime.Seconds = Int32.Parse(values[5])
				+ Int32.Parse(values[6])/(decimal)SCALING_FACTOR;
			flags = UInt16.Parse(values[7],
				System.Globalization.NumberStyles.HexNumber);
			startPos = -1;
			// Leaves the highest set bit. For example 0x0012 gives startPos 4. A value of 0 leaves
			// TriggeringChannelD unchanged.
			for (i = 0; i < 16 ; i++)
				if (((1 << i) & flags) != 0)
					startPos = i;
			if (startPos != -1)
				// at least one direct trip contact was set between fault
				// detection and change of M01
				comtrade.TriggeringChannelD = startPos;

			comtrade.TriggerPointTimeStamp = dateTime;
		}
		/// <summary>
		/// Decodes data readings and add samples to
		/// <see cref="DRAVEVIO.PCM.DRCON.COMTRADEData.AddAnalogSample(
		/// int sampleNumber, int value)">
		/// DRAVEVIO.PCM.DRCON.COMTRADEData.AddAnalogSample(int, int)</see> and
		/// <c>decodeDigitalSample</c>.
		/// The first <c>analogChannelCount</c> samples in <c>str</c> are
		/// regarded to be analog samples. The last one contains digital
		/// information.
		/// </summary>
		/// <param name="str">Encoded data, each sample has four digits in
		/// hexadecimal format, e.g. 0xABCD</param>
		protected void decodeData(string str)
		{
			int i, pos;
			short sample;

			pos = 0;
			for (i = 0; i < analogChannelCount; i++)
			{
				// Each sample takes four hexadecimal characters. The string must hold at least
				// analogChannelCount+1 of them, or Substring throws.
				sample = Int16.Parse(str.Substring(pos, 4),
					System.Globalization.NumberStyles.HexNumber);
				// AddAnalogSample takes the 0-based index into the channel list.
				comtrade.AddAnalogSample(i, convertSample(sample));
				pos += 4;
			}
			// digital sample
			decodeDigitalSample(Int16.Parse(str.Substring(pos, 4),
				System.Globalization.NumberStyles.HexNumber));
		}
	}
}
