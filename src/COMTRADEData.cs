using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Text;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Parameters;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
 
namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Represents the data in a COMTRADE file.
	/// </summary>
	public class COMTRADEData
	{
		//Constants
		/// <summary>
		/// Contains the maximum length of the substation name attribute.
		/// </summary>
		public static int STATION_NAME_MAX_LENGTH = 64;
		/// <summary>
		/// Contains the maximum length of the device identification attribute.
		/// </summary>
		public static int DEVICE_ID_MAX_LENGTH = 64;
		/// <summary>
		/// Contains the std revision year
		/// </summary>
		public static string COMTRADE_STD = "1999";
		/// <summary>
		/// Contains the maximum number of analog channels.
		/// </summary>
		public static int MAX_ANALOG_CHANNEL_COUNT = 999999;
		/// <summary>
		/// Contains the maximum number of digital channels.
		/// </summary>
		public static int MAX_DIGITAL_CHANNEL_COUNT = 999999;
		/// <summary>
		/// Contains the maximum total number of channels.
		/// </summary>
		public static int MAX_CHANNEL_COUNT = 999999;
		/// <summary>
		/// Contains the minimum number of analog channels.
		/// </summary>
		public static int MIN_ANALOG_CHANNEL_COUNT = 0;
		/// <summary>
		/// Contains the minimum number of digital channels.
		/// </summary>
		public static int MIN_DIGITAL_CHANNEL_COUNT = 0;
		/// <summary>
		/// Contains the minimum total number of channels.
		/// </summary>
		public static int MIN_CHANNEL_COUNT = 1;
		

		//Members
		/// <summary>
		/// <value>
		/// The name of the COMTRADE file (name, not including extensions) (dat,cfg)	
		/// </value>
		/// </summary>
		protected string fileName;
		/// <summary>
		/// <value>
		/// Holds the directory where the file was found
		/// </value>
		/// </summary>
		protected string directory;
		/// <summary>
		/// <value>
		/// The COMTRADE dat file type. Can be ascii or binary file type.
		/// </value>
		/// </summary>
		protected DataFileType dataFileType;
		/// <summary>
		/// <value>
		/// The substation name. Will not be longer than
		/// COMTRADEData.STATION_NAME_MAX_LENGTH
		/// </value>
		/// </summary>
		protected string stationName;
		/// <summary>
		/// <value>
		/// The device name (LD in this tool). Will not be longer than
		/// COMTRADEData.DEVICE_ID_MAX_LENGTH
		/// </value>
		/// </summary>
		protected string deviceID;
		/// <summary>
		/// <value>
		/// Contains the line frequency. Normally 50 of 60
		/// </value>
		/// </summary>
		protected double lineFrequency;
		/// <summary>
		/// <value>
		/// Contaians the data value timestamp (and date). 
		/// </value>
		/// </summary>
		protected TimeStamp dataValueTimeStamp;
		/// <summary>
		/// <value>
		/// Contains the timestamp (and date) for the point on the time-axis where
		/// 0x0 is located in this file
		///	</value>
		/// </summary>
		protected TimeStamp triggerPointTimeStamp;
		/// <summary>
		/// <value>
		/// The time multiplication factor. Default is 1.
		/// </value>
		/// </summary>
		protected double timeMultiplication;
		/// <summary>
		/// <value>
		/// A list of the analog channels used. This is in binary comtrade files 
		/// an integer value assigned to each sample. This integer could be diffe-
		/// rent in each case because of the settings (primary/secondary) made in
		/// the IED
		/// </value>
		/// </summary>
		protected ArrayList analogChannels;
		/// <summary>
		/// <value>
		/// A list of the digital (binary) channels used. This is in binary comtrade
		/// files only one integer value for each sequence, i.e. one value for each
		/// sequence representing 16 digital channels (state: 0|1).
		/// </value>
		/// </summary>
		protected ArrayList digitalChannels;
		/// <summary>
		/// <value>
		/// Contains a (long) list of sampling rates. This program is able to 
		/// handle more than one sample-rate.
		/// </value>
		/// </summary>
		protected ArrayList sampleRates;
		/// <summary>
		/// <value>
		/// Contains a list of respective end samples points. The first sample
		/// rate's sample-sequence can be found in the interval:
		///	  <c>[1 -> endSamples[0]]</c> etc...
		///	</value>
		/// </summary>
		protected ArrayList endSamples;
		/// <summary>
		/// <value>
		/// The index of the analogchannel (if any) that triggered this recording
		/// </value>
		/// </summary>
		protected int triggeringChannelA;
		/// <summary>
		/// <value>
		/// The index of the digital channel (if any) that triggered this recording
		/// </value>
		/// </summary>
		protected int triggeringChannelD;

		/// <summary>
		/// The name of the system that made the file.
		/// </summary>
		protected string softwareName;

		/// <summary>
		/// The version of the system that made the file.
		/// </summary>
		protected string softwareVersion;
		

		//Constructors

		public COMTRADEData()
		{
			this.fileName = null;

			this.sampleRates = new ArrayList();
			this.endSamples = new ArrayList();
			this.analogChannels = new ArrayList();
			this.digitalChannels = new ArrayList();
			this.timeMultiplication = 1;
			this.triggeringChannelA = -1;
			this.triggeringChannelD = -1;
			this.softwareName = "Unknown";
			this.softwareVersion = "Unknown";
		}

		public COMTRADEData (string name)
		{
			this.fileName = name;

			this.sampleRates = new ArrayList();
			this.endSamples = new ArrayList();
			this.analogChannels = new ArrayList();
			this.digitalChannels = new ArrayList();
			this.timeMultiplication = 1;
			this.triggeringChannelA = -1;
			this.triggeringChannelD = -1;
			this.softwareName = "Unknown";
			this.softwareVersion = "Unknown";
		}

		/// <summary>
		/// Gets/sets the datafile type this COMTRADE file contains. ASCII or binary.
		/// </summary>
		public DataFileType COMTRADEDataFileType
		{
			get { return dataFileType; }
			set {dataFileType = value; }
		}

		/// <summary>
		///Gets/sets the Station Name. This name will not be longer than 
		/// COMTRADEData.STATION_NAME_MAX_LENGTH.
		/// </summary>
		public string StationName
		{
			get { return stationName; }
			// A null value throws here because Length is read before any check. Longer names are
			// cut to the first 64 characters.
			set { if (value.Length <= COMTRADEData.STATION_NAME_MAX_LENGTH)
					this.stationName = value;
				else
					this.stationName = value.Substring(0, COMTRADEData.STATION_NAME_MAX_LENGTH);
			}
		}
		/// <summary>
		/// Gets/sets the Device Name (IED). This name will not be longer than 
		/// COMTRADEData.DEVICE_ID_MAX_LENGTH.
		/// </summary>
		public string DeviceID
		{
			get { return deviceID; }
			// The same truncation as StationName applies, and a null value throws.
			set { if (value.Length <= COMTRADEData.DEVICE_ID_MAX_LENGTH)
					this.deviceID = value;
				else
					this.deviceID = value.Substring(0, COMTRADEData.DEVICE_ID_MAX_LENGTH);
			}
		}
		/// <summary>
		/// Returns the number of samples in the first analog channel.
		/// </summary>
		public int SampleCount
		{
			// This assumes at least one analog channel exists and that every channel has the same
			// number of samples as the first.
			get { return ((AnalogChannel)analogChannels[0]).Samples.Count; }
		}
		/// <summary>
		/// Returns the number of analog channels associated with thisCOMTRADE data object.
		/// </summary>
		public int AnalogChannelCount
		{
			get { return analogChannels.Count; }
		}
		/// <summary>
		/// Returns the number of digital channels associated with thisCOMTRADE data object.
		/// </summary>
		public int DigitalChannelCount
		{
			get { return digitalChannels.Count; }
		}
		/// <summary>
		/// Returns the total number of sampling rates. This should be 1 for best practice....
		/// </summary>
		public int SamplingRates
		{
			get { return sampleRates.Count; }
		}
		/// <summary>
		/// Gets/sets the Data Value Timestamp member field (time of
		/// DATE attribute)
		/// </summary>
		public TimeStamp DataValueTimeStamp
		{
			get { return dataValueTimeStamp; }
			set { dataValueTimeStamp = value; }
		}
		/// <summary>
		/// Gets/sets the Poin on Time Axis Timestamp member field (time of
		/// TIMESTAMP attribute)
		/// </summary>
		public TimeStamp TriggerPointTimeStamp
		{
			get { return triggerPointTimeStamp; }
			set { triggerPointTimeStamp = value; }
		}
		/// <summary>
		/// Gets/sets the time multiplication member field
		/// </summary>
		public double TimeMultiplication
		{
			get { return timeMultiplication; }
			set { timeMultiplication = value; }
		}
		/// <summary>
		/// Gets/sets the Line Frequency member field
		/// </summary>
		public double LineFrequency
		{
			get { return lineFrequency; }
			set { lineFrequency = value; }
		}
		/// <summary>
		/// Gets/sets the index of the triggering analog channel that triggered
		/// this recording
		/// </summary>
		public int TriggeringChannelA
		{
			get { return triggeringChannelA; }
			set { triggeringChannelA = value; }
		}
		/// <summary>
		/// Gets/sets the index of the triggering digital channel that triggered
		/// this recording
		/// </summary>
		public int TriggeringChannelD
		{
			get { return triggeringChannelD; }
			set { triggeringChannelD = value; }
		}
		/// <summary>
		/// Sets the software version attribute of this COMTRADE sequence
		/// </summary>
		public string SoftwareVersion
		{
			set { this.softwareVersion = value; }
		}
		/// <summary>
		/// Sets the software name attribute of this COMTRADE sequence
		/// </summary>
		public string SoftwareName
		{
			set { this.softwareName = value; }
		}

		/// <summary>
		/// Returns the configuration file as a PCMFileDescription object.
		/// </summary>
		/// <returns>The configuration file as PCMFileDescription</returns>
		public PCMFileDescription getConfigFile()
		{
			string line;
			int chCount;
			PCMFileDescription cfgFile= new PCMFileDescription (FileType.TextFile);
			
			//Write stationname and version information (first line)
			line = this.stationName + "," + this.deviceID + "," + 
				COMTRADE_STD + "\r\n"; 
			cfgFile.Append(line);
			
			//Check/limit channel counts
			chCount = analogChannels.Count + digitalChannels.Count;
			// Only the total on the count line is capped. The analog and digital counts that
			// follow are written uncapped.
			if (chCount > MAX_CHANNEL_COUNT)
				chCount = MAX_CHANNEL_COUNT;

			//Write number of channels (2nd line)
			line = chCount + "," + analogChannels.Count + "A," + 
				digitalChannels.Count + "D\r\n";
			cfgFile.Append(line);

			//Write analog channel info (one at a time)
			if (analogChannels.Count > 0)
			{
				// The channel lines appear in the order the channels were added, so the channel
				// numbers should match that order.
				for (chCount = 0; chCount < analogChannels.Count;chCount++)
				{
					line = analogChannels[chCount].ToString() ;
					cfgFile.Append(line);

				}
			}

			//Write digital channel info (one at a time)
			if (digitalChannels.Count > 0)
			{
				for (chCount = 0; chCount < digitalChannels.Count;chCount++)
				{
					line = digitalChannels[chCount].ToString() ;
					cfgFile.Append(line);
				}
			}

			// The numbers take a '.' decimal point whatever the culture.
			line = this.lineFrequency.ToString(CultureInfo.InvariantCulture) + "\r\n";
			cfgFile.Append(line);
			//Number of SampleRates
			line = sampleRates.Count + "\r\n";
			cfgFile.Append(line);
			//For every SamplingRate there must be a nrsamples event entry
			//(see new 1999 comtrade standard)
			if (endSamples.Count > 0)
			{
				// This indexes endSamples by the sampleRates position, so every rate needs an end
				// sample. Mixing the two AddSamplingRate overloads leaves the lists out of step
				// and throws here.
				for (chCount = 0; chCount < sampleRates.Count; chCount++)
				{
					line = Convert.ToString(sampleRates[chCount], CultureInfo.InvariantCulture) + "," + 
						endSamples[chCount].ToString() + "\r\n";
					cfgFile.Append (line);
				}
			}
			else
			{
				//This is a fix for the current implementation with no sample rate changing
				line = Convert.ToString(sampleRates[0], CultureInfo.InvariantCulture) + "," + 
					((AnalogChannel)analogChannels[0]).Samples.Count + "\r\n";
				cfgFile.Append (line);
			}

			//Time signatures
			line = dataValueTimeStamp.ToString();
			cfgFile.Append (line);
			line = triggerPointTimeStamp.ToString();
			cfgFile.Append (line);
			//Insert File Type
			switch (dataFileType)
			{
				case DataFileType.ASCIIFile:
					line = "ASCII\r\n";
					cfgFile.Append(line);
					break;
				case DataFileType.BinaryFile:
					line = "BINARY\r\n";
					cfgFile.Append (line);
					break;
				// Any other file type leaves the format line out entirely.
				default:
					break;
			}
			line = this.timeMultiplication.ToString(CultureInfo.InvariantCulture) + "\r\n";
			cfgFile.Append (line);

			
			return cfgFile;
		}

		/// <summary>
		/// Returns the datafile as a PCMFileDescription. This object handles both ascii and
		/// binary datafiles.
		/// </summary>
		/// <returns>The datafile as PCMFileDescription</returns>
		public PCMFileDescription getDataFile()
		{
			//Filetype dependant
			BinaryWriter bw;	//If type is binary
			StringBuilder sb;	//If type is ascii
			string tempStr;		//For intermediate results when working with StringBuilder
			int i, j, n,		//Counters
				sequenceCount;	//Sample count; equals analogChannels[0].Samples.Count !!!
			double timeInterval = 0;	//Time interval between samples in u-sec
			double timeStamp = 0;		//Running time stamp in u-sec

			PCMFileDescription dataFile = null; 

			//Create memory stream if binary and this binary writer. This writer
			//will write to the client property "bytes" of the PCMFileDescription.
			ushort mask,
				digitalSample;
			int size;
			System.IO.MemoryStream iMemStream = null;
			byte[] bytes = null;

			// The interval in microseconds is computed only when no end samples exist. For 1000 Hz
			// it is 1000000 / 1000 = 1000 µs. With end samples it stays 0 and every timestamp is
			// 0.
			if (this.endSamples.Count == 0)	//If no sample rate changes logged
				timeInterval = 1000000.0 / (double)this.sampleRates[0];
			
			switch (dataFileType)
			{
				case DataFileType.ASCIIFile:
                    sequenceCount = ((AnalogChannel)(analogChannels[0])).Samples.Count;
					//Create PCMFileDescription
					dataFile = new PCMFileDescription (FileType.TextFile, sequenceCount);
					//Print one line at the time...
                                        for (i = 0; i < sequenceCount; i++)
                                        {
                                                sb = new StringBuilder(256);
                                                // In the ASCII form, sample numbers start at 1 and
                                                // the first timestamp is 0 because the time advances
                                                // after it is written. For 1000 µs intervals, rows
                                                // 1, 2, 3 carry times 0, 1000, 2000.
                                                tempStr = String.Format("{0,10:G}", i + 1);
                                                 sb.Append(tempStr);	
                                                sb.Append(',');
                                                tempStr = String.Format("{0,10:G}", (int)(timeStamp + 0.5));
                                                sb.Append(tempStr);
                                                timeStamp += timeInterval;
                    	                        for (j = 0; j < analogChannels.Count; j++)
                                                        {
                                                        sb.Append(',');
                                                        AnalogChannel analogChannel = (AnalogChannel)analogChannels[j];
                                                        // Every channel is read at index i, so a channel
                                                        // shorter than the first analog channel throws here.
                                                        tempStr = string.Format("{0,6:G}", analogChannel.Samples[i]);
                                                        sb.Append(tempStr);
                                                }
                                                for (j = 0; j < digitalChannels.Count; j++)
                                                {
                                                        sb.Append(',');
                                                        DigitalChannel digitalChannel = (DigitalChannel)digitalChannels[j];
                                                        sb.Append(digitalChannel.Samples[i]);
                                                }
                                                sb.Append("\r\n");
                                                tempStr = sb.ToString();
                                                dataFile.Append(tempStr);
                                        }
                                        break;
				case DataFileType.BinaryFile:
					//Create PCMFileDescription
					dataFile = new PCMFileDescription (FileType.BinaryFile);
					// Digital channels are packed 16 to a 16-bit word, so the count is rounded up.
					// For example, 17 channels need 2 words.
					n = digitalChannels.Count / 16;
					if ((digitalChannels.Count % 16) != 0)
						n++;
					
					sequenceCount = ((AnalogChannel)(analogChannels[0])).Samples.Count;

					// Each record is a 4-byte sample number, a 4-byte timestamp, 2 bytes per
					// analog channel and 2 bytes per digital word. For 3 analog channels and 17
					// digital channels that is 8 + 6 + 4 = 18 bytes.
					size = sequenceCount * (analogChannels.Count * 2 + n * 2 + 
						2 * 4);						//size in bytes - every sequence consists of AnalogChannel.Count + 
													//number of BYTES  + etc.
					//Initialize to 0
					bytes = new byte[size];
					//Initialize memory stream where the data will be stored 
					iMemStream = new MemoryStream (bytes, 0, bytes.Length);
					
					//Convert to bytes
					bw = new BinaryWriter (iMemStream);
					
					for (i = 0; i < sequenceCount; i++)
					{
						// As in the ASCII rows, sample numbers start at 1 and the first
						// timestamp is 0 because the time advances after it is written.
						bw.Write (i + 1);
						bw.Write ((int)(timeStamp + 0.5));
						timeStamp += timeInterval;
						
						//First write analog values
						for (j = 0; j < analogChannels.Count; j++)
						{
							AnalogChannel analogChannel = (AnalogChannel)analogChannels[j];
							//Write sample as 2 bytes regarding its sign.
							bw.Write ((short)(int)analogChannel.Samples[i]);
						}
						//Write digital values, ...	first we construct a 16 bit digital sample
						//bits indicate true|false -> 1|0
						int bitCount = 0;
						mask = 0x0001;
						digitalSample = 0;
						for (j = 0; j < digitalChannels.Count; j++)
						{
							// Any nonzero sample counts as a set bit. Channel j maps to bit j mod
							// 16 of word j / 16.
							if ((int)((DigitalChannel)digitalChannels[j]).Samples[i] != 0)
								digitalSample |= mask;
							bitCount++;
							// After 16 bits the word is written and the mask is reset for the next
							// group of channels.
							if (bitCount > 15)
							{
								bw.Write (digitalSample);
								mask = 0x0001;
								digitalSample = 0;
								bitCount = 0;
							}
							else
								mask <<= 1;
						}
						//Write last sample if there was any
						if (bitCount > 0)
							bw.Write (digitalSample);
					}
					dataFile.Bytes = bytes;
					break;
				default:
					break;
			}

			return dataFile;
		}

		public PCMFileDescription GetInfoFile()
		{
			PCMFileDescription infoFile = new PCMFileDescription (FileType.TextFile, 3); 
			infoFile.Append("[Public Record_Information]\r\n");
			infoFile.Append ("Source=" + this.softwareName + "," + this.softwareVersion + "\r\n");

			//Insert triggering information (if any)
			if ((this.triggeringChannelA > -1) || 
				(this.triggeringChannelD > -1))
			{
				string tempStr;
				// The analog trigger takes precedence when both indexes are set. An index outside
				// its list throws.
				if (this.triggeringChannelA > -1)
					tempStr = ((AnalogChannel)this.analogChannels[this.triggeringChannelA]).ChannelID;
				else
					tempStr = ((DigitalChannel)this.digitalChannels[this.triggeringChannelD]).ChannelID;
				// This status line has no trailing CRLF because it is the last line of the info
				// file.
				infoFile.Append("Record_Information=Unknown," + 
					"," + tempStr + ",");	//Statusline	
			}
			else	//no triggering channel either A or D could be found!!
			{
				infoFile.Append("Record_Information=Unknown," + 
					",Manual/External,");	//Statusline
			}
			return infoFile;
		}

		/// <summary>
		/// Add a channel to the COMTRADE file
		/// </summary>
		/// <param name="ch">The channel to AnalogChannel | DigitalChannel</param>
		public void AddChannel(ChannelDescription ch) 
		{			
			// Channels that are neither analog nor digital, and channels beyond the limits, are
			// dropped without any notice.
			if (ch is AnalogChannel) {
				if (this.analogChannels.Count < COMTRADEData.MAX_ANALOG_CHANNEL_COUNT)
					this.analogChannels.Add (ch);
			}
			else if (ch is DigitalChannel) {
					if (this.digitalChannels.Count < COMTRADEData.MAX_DIGITAL_CHANNEL_COUNT)
						this.digitalChannels.Add (ch);
				}
		}
		/// <summary>
		/// Add a sampling Rate and the end sample number for that rate (for convenience)
		/// </summary>
		/// <param name="sampleRate">The sample rate</param>
		/// <param name="endSample">The end-sample number for the sample rate</param>
		public void AddSamplingRate(double sampleRate, int endSample) 
		{
			this.sampleRates.Add(sampleRate);
			this.endSamples.Add (endSample);
		}
		/// <summary>
		/// Add a sample rate
		/// </summary>
		/// <param name="sampleRate">The sample rate</param>
		public void AddSamplingRate(double sampleRate) 
		{
			this.sampleRates.Add (sampleRate);
		}

		/// <summary>
		/// Add an analog sample to raw COMTRADE file
		/// </summary>
		/// <param name="channel">Which PMA channel</param>
		/// <param name="sample">The sample</param>
		public void AddAnalogSample (int channel, int sample) 
		{
			// Out-of-range channel indexes are ignored silently. A negative index is not caught
			// here and throws.
			if (channel < this.analogChannels.Count)
				((AnalogChannel)this.analogChannels[channel]).AddSample(sample);
		}
		/// <summary>
		/// Add a digital sample to raw COMTRADE file
		/// </summary>
		/// <param name="channel">Which PMD channel</param>
		/// <param name="sample">The sample</param>
		public void AddDigitalSample (int channel, int sample) 
		{
			if (channel < this.digitalChannels.Count)
				((DigitalChannel)this.digitalChannels[channel]).AddSample(sample);
		}

	}
}
