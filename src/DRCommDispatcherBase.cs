using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Parameters;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.DRCON
{
    /// <summary>
	/// This class gathers all the Disturbance Recorder functionality and packs it in
	/// a convenient API
	/// </summary>
    public abstract class DRCommDispatcherBase
	{

		//Private
		protected const int RETRY_COUNT = 3;
		protected const int TIMEOUT_VALUE = 10000;
		protected COMTRADEData comtrade;
		protected DRState state;
		protected volatile bool stopRequest;
		protected string softwareName;
		protected string softwareVersion;
		protected string recordingName;
		protected string recordingPath;
        protected string activeRecordID;

        protected volatile PCMParameterDescription [] jobDesc;
        protected volatile ParameterJobStatus jobStatus;

        public abstract bool IsNumberOfRecordingsAvailable(DRState state);
		public abstract int GetNumberOfRecordings(DRState state, ref bool boolPossiblyMore);
		public abstract DataTable GetAvailableRecordingsData(
			DRState state);
		public abstract bool IsExecuteManualTrigPossible(DRState state);
		public abstract void ExecuteManualTrig(DRState state);
		public abstract bool IsClearLEDsPossible (DRState state);
		public abstract void ClearLEDs(DRState state);
		public abstract bool IsUploadIEDRecordingSubsetPossible(
			DRState state);
		public abstract void UploadIEDRecordings(
			DRState state, string strSavePath);
		public abstract void UploadIEDRecordings(
			DRState state, ArrayList alRecordingIds, 
			string strSavePath);
		public abstract bool IsDeleteRecordingSubsetPossible(
			DRState state);
		public abstract void DeleteRecordings(DRState state);
		public abstract void DeleteRecordings(DRState state,
			ArrayList alRecordingIds);
		public abstract bool IsMapFileAvailable(DRState state);
		public abstract string GetMapFile(DRState state);
        
		//Private
		protected PCMCommunicationWrapper cw = null;
        public PCMDRJobReadyEvent PCMDRJobReadyEventHandler = null;
		public PCMDRJobStatusEvent PCMDRJobStatusEventHandler = null;
		public PCMDRRecordingSavedEvent PCMDRRecordingSavedEventHandler = null;

		protected ManualResetEvent singleShotEvent = null;
		private bool saveSucceeded = false;

        //Constructor
        public DRCommDispatcherBase()
		{
			comtrade = new COMTRADEData();
			comtrade.COMTRADEDataFileType = DataFileType.ASCIIFile; //Default file type 
			singleShotEvent = new ManualResetEvent(false);
			stopRequest = false;
		}

		public DRState State
		{
			get { return this.state; }
			set { this.state = value; this.cw = value.CommunicationWrapper; }
		}
        
		public string ActiveRecordID
		{
			get { return this.activeRecordID; }
			set{this.activeRecordID = value;}
		}
		public string SoftwareVersion
		{
			set { this.softwareVersion = value; }
		}
		public string SoftwareName
		{
			set { this.softwareName = value; }
		}
		public string RecordingName
		{
			set {
                // Names are cut to 8 characters. Together with the extension this gives 8.3-style
                // file names.
                if (value.Length > 8)
                    this.recordingName = value.Substring(0, 8);
                else
                    this.recordingName = value;
            }
		}
		public string RecordingPath
		{
			set { this.recordingPath = value; }
		}

		public void CancelUploadOfRecordings() 
		{
			this.stopRequest = true;
		}

        public virtual void DeleteRecordings(ArrayList idList)
        {

        }

		/// <summary>
		/// Event helpers.
		/// 
		/// when we get a response from the target or we timeout
		/// we need to notify the caller. Hence the following 
		/// event system.
		/// </summary>
		protected void sendData(DRJobStatus status) {			
			// The recording is saved before the ready event fires. The saved event is raised only
			// for a Completed status after a successful save, and the flag is cleared so a later
			// call cannot reuse the result.
			this.saveData(status);			
			this.sendReadyEvent(status);
			if (this.saveSucceeded && (status == DRJobStatus.Completed) && (this.PCMDRRecordingSavedEventHandler != null)) 
				this.PCMDRRecordingSavedEventHandler(DRJobStatus.Completed);
			this.saveSucceeded = false;
		}
		
		protected void saveData(DRJobStatus status)
		{
			PCMFileDescription datafile, configFile, infoFile;
			string candidateName, datePart;
			string fileName = null;
			DateTime now;
			int count;
			
			//Get the done files
			new PCMToolMessage("Save entered, getting files", Category.Debug);

			// The caller's software name and version go into the info file; where none was set,
			// the recording keeps its own.
			if (this.softwareName != null)
				this.comtrade.SoftwareName = this.softwareName;
			if (this.softwareVersion != null)
				this.comtrade.SoftwareVersion = this.softwareVersion;

			datafile = this.comtrade.getDataFile();
			configFile = this.comtrade.getConfigFile();
			infoFile = this.comtrade.GetInfoFile();
			
			//Tell us if this did not work...
			if ((datafile != null) && (configFile != null) && (infoFile != null))
				new PCMToolMessage("Got all files", Category.Debug);
			else
			{
				// Nothing is saved, and the saved event is not raised.
				new PCMToolMessage("One of the files was null", Category.Debug);
				return;
			}

			//Set the filenames if empty or null
			if ((this.recordingPath == null) || (this.recordingPath == ""))
				this.recordingPath = Directory.GetCurrentDirectory();

			if (((this.recordingName == null) ||
				(this.recordingName == "")) )
			{
				//Get current time and build the file name
				now = DateTime.Now;
				// The generated name is yyMMdd plus a two-digit counter from 01 to 99. For
				// example, the third recording on a given day gets a name like 24031503.
				datePart = (now.Year % 100).ToString("00") +
				now.Month.ToString("00") + now.Day.ToString("00");
				
				//Get the filename
				for (count = 1; count < 100; count++)	//Increment from 1, as default
				{									//file has number 01
					candidateName = datePart + count.ToString("00");
					// Only the .dat file is checked when choosing a name, so an orphaned .cfg or
					// .inf with the same name gets overwritten.
					if (!File.Exists (Path.Combine(this.recordingPath,candidateName +
						".dat")))
					{
						fileName = candidateName;
						break;
					}
				}
				// If all 99 names are taken, the files keep their default names and are saved
				// under those.
				if (fileName != null)
				{
					datafile.Name = fileName + ".dat";
					configFile.Name = fileName + ".cfg";
					infoFile.Name = fileName + ".inf";
				}
			}
			else
			{
				datafile.Name = this.recordingName + ".dat";
				configFile.Name = this.recordingName + ".cfg";
				infoFile.Name = this.recordingName + ".inf";
			}

			//Now save file
			try
			{
				if (!Directory.Exists(this.recordingPath))
					Directory.CreateDirectory(this.recordingPath);
			}
				// use PCMToolException class to publish the exceptions
			catch (Exception e)
			{
				// Only the message is kept when a directory error is rethrown. The original
				// exception type and stack are lost.
				throw new PCMToolException(e.Message);
			}
			try
			{
				new PCMToolMessage("Now calling save for the file: " + Path.Combine(this.recordingPath, datafile.Name), Category.Debug);
				datafile.Save (Path.Combine(this.recordingPath, datafile.Name));
				configFile.Save (Path.Combine(this.recordingPath, configFile.Name));
				infoFile.Save (Path.Combine(this.recordingPath, infoFile.Name));
				this.saveSucceeded = true;
			}
			catch (Exception e)
			{
				// A failed file save is only logged, not rethrown. Files written before the
				// failure remain on disk, and the saved event is not raised.
				new PCMToolMessage("Failed in save!!!" + e.Message, Category.Debug);
				this.saveSucceeded = false;
			}
		}
	

		/// <summary>
		/// Sends the status through the event. Is called from the methods when
		/// they are to return data to the called.
		/// </summary>
		/// <param name="status">The DRJobStatus</param>
		protected void sendReadyEvent(DRJobStatus status) 
		{
			if (this.PCMDRJobReadyEventHandler != null)
				this.PCMDRJobReadyEventHandler(status);	
		}

		/// <summary>
		/// Sends the status through the event.
		/// </summary>
		/// <param name="status">The DRJobStatus</param>
		protected void sendStatus(DRJobStatus status) 
		{
			if (this.PCMDRJobStatusEventHandler != null)
				this.PCMDRJobStatusEventHandler(status);	
		}

        // The ready event handling methods
		protected void readReady(ParameterJobStatus status, PCMParameterDescription[] description)
		{
            // Only the final (not in-process) result is stored, and it releases the thread waiting
            // on singleShotEvent. That event is manual-reset, so the waiter must reset it before
            // the next job.
            if (status != ParameterJobStatus.StatusInProcess)
			{
				jobStatus = status;
				jobDesc = description;
				this.singleShotEvent.Set();
			}
		}

		protected void readStatusReady(ParameterJobStatus status, PCMParameterDescription[] description, int index, int totalCount)
		{
            // This is the mirror of readReady: only in-process progress reports release the
            // waiter.
            if (status == ParameterJobStatus.StatusInProcess)
			{
				jobStatus = status;
				jobDesc = description;
				this.singleShotEvent.Set();
			}
		}

		/// <summary>
		/// When this method gets called a job is to be done expecting a physical write/read
		/// The value decoded from modbus is written to comtrade object as a binary value
		/// Default (base) decode behavior is storing the word in a 16 bit register and
		/// writing it as one sample.
		/// </summary>
		/// <param name="dSample">The whole sample</param>
		protected virtual void decodeDigitalSample (int dSample) 
		{
			//Decode into bits, i.e. one entry for each bit...
			int mask = 0x1;
			for (int i = 0; i < this.comtrade.DigitalChannelCount; i++)
			{
				// Bit i of the word goes to digital channel i, starting at the least significant
				// bit. Only the first 32 channels can be covered by an int mask.
				if ((dSample & mask) != 0)
					this.comtrade.AddDigitalSample (i, 1);
				else
					this.comtrade.AddDigitalSample (i, 0);
				mask <<= 1;
			}
		}
		//non event related methods

		/// <summary>
		/// Gets the protocol.
		/// </summary>
		/// <value>
		///       returns an empty string
		/// </value>
		public string Protocol
		{
			get { return ""; }
		}
		
		/// <summary>
		/// Method used for testing and troubleshooting.
		/// </summary>
		public void Tester()
		{
		}
    }
}
