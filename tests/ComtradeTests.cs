/*
 * Checks COMTRADEData output against exact expected text and bytes. The data helper builds one
 * fixed recording, and text saves a PCMFileDescription to a temporary file and reads it back, so
 * each test compares a whole config, ASCII data, binary data or info file. The last two tests
 * check that TimeStamp subtraction borrows across day, month and year without touching the
 * original, and that RecordingInformationCollection builds a fresh table on each call.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

using DRAVEVIO.PCM.DRCON;
using DRAVEVIO.PCM.PCMInterfaces.Parameters;
using Xunit;

namespace DRAVEVIO.PCM.DRCON.Tests
{
	/// <summary>
	/// Jobs 6 to 8: COMTRADE files from a COMTRADEData filled directly, TimeStamp, and the
	/// recording table.
	/// </summary>
	public class ComtradeTests
	{
		// Two analog channels and seventeen digital ones, three samples at 1000 Hz. Digital channel
		// 1 is set in sample 1, channel 17 in sample 2 and channel 16 in sample 3.
		private static COMTRADEData data(DataFileType type)
		{
			COMTRADEData c = new COMTRADEData();
			c.COMTRADEDataFileType = type;
			c.StationName = "Station";
			c.DeviceID = "Relay";
			c.LineFrequency = 50;
			for (int i = 1; i <= 2; i++)
			{
				AnalogChannel a = new AnalogChannel();
				a.ChannelID = "A" + i;
				a.ChannelNumber = i;
				a.Unit = "V";
				c.AddChannel(a);
			}
			for (int i = 1; i <= 17; i++)
			{
				DigitalChannel d = new DigitalChannel();
				d.ChannelID = "D" + i;
				d.ChannelNumber = i;
				c.AddChannel(d);
			}
			c.AddSamplingRate(1000);
			int[] first = { 100, -200, 300 };
			int[] second = { -1, 2, -3 };
			// These are zero-based digital indexes, so 0, 16 and 15 are channels 1, 17 and 16, and
			// each sample sets exactly one channel.
			int[] setChannel = { 0, 16, 15 };
			for (int s = 0; s < 3; s++)
			{
				c.AddAnalogSample(0, first[s]);
				c.AddAnalogSample(1, second[s]);
				for (int j = 0; j < 17; j++)
					c.AddDigitalSample(j, j == setChannel[s] ? 1 : 0);
			}
			TimeStamp t = new TimeStamp();
			t.Year = 2024;
			t.Month = 3;
			t.Day = 15;
			t.Hour = 10;
			t.Minutes = 20;
			t.Seconds = 30.5m;
			c.DataValueTimeStamp = t;
			c.TriggerPointTimeStamp = t;
			return c;
		}

		private static string text(PCMFileDescription file)
		{
			// GetTempFileName creates an empty file that Save overwrites, so the returned text is
			// only what Save wrote.
			string path = Path.GetTempFileName();
			file.Save(path);
			return File.ReadAllText(path);
		}

		private static string digitalRow(int set)
		{
			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < 17; j++)
				sb.Append(j == set ? ",1" : ",0");
			// Every digital value carries a leading comma because it follows the analog columns,
			// and each row ends with CRLF like the data file.
			return sb.ToString() + "\r\n";
		}

		[Fact]
		public void ConfigAndAsciiDataFiles()
		{
			COMTRADEData c = data(DataFileType.ASCIIFile);

			StringBuilder digitalLines = new StringBuilder();
			for (int i = 1; i <= 17; i++)
				digitalLines.Append(i + ",D" + i + ",,,0\r\n");
			// Analog lines carry each channel's sample minimum and maximum: A1 has samples 100,
			// -200 and 300, giving -200,300, and A2 has -1, 2 and -3, giving -3,2. "1000,3" is the
			// rate with its last sample number, and the final 1 is the time multiplier.
			Assert.Equal("Station,Relay,1999\r\n19,2A,17D\r\n"
				+ "1,A1,,,V,1,0,0,-200,300,1,1,P\r\n2,A2,,,V,1,0,0,-3,2,1,1,P\r\n"
				+ digitalLines + "50\r\n1\r\n1000,3\r\n"
				+ "15/3/2024,10:20:30.500000\r\n15/3/2024,10:20:30.500000\r\nASCII\r\n1\r\n",
				text(c.getConfigFile()));
			// The second column is the time in microseconds, so at 1000 Hz it steps 0, 1000, 2000.
			Assert.Equal("         1,         0,   100,    -1" + digitalRow(0)
				+ "         2,      1000,  -200,     2" + digitalRow(16)
				+ "         3,      2000,   300,    -3" + digitalRow(15),
				text(c.getDataFile()));
		}

		[Fact]
		public void ConfigFileKeepsDecimalPointsUnderCommaCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma, so the expected "0.5", "2.5" and "16.7" show
			// that the config file ignores the current culture. The finally block restores the
			// culture so that later tests run under it.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				COMTRADEData c = data(DataFileType.ASCIIFile);
				AnalogChannel a = new AnalogChannel();
				a.ChannelID = "A3";
				a.ChannelNumber = 3;
				a.ChannelMultiplier = 0.5;
				a.TimeSkew = 2.5;
				c.AddChannel(a);
				c.LineFrequency = 16.7;
				c.TimeMultiplication = 0.5;

				string cfg = text(c.getConfigFile());
				// A3 has no unit and no samples, so its unit field is empty and its minimum and
				// maximum are both 0.
				Assert.Contains("\r\n3,A3,,,,0.5,0,2.5,0,0,1,1,P\r\n", cfg);
				Assert.EndsWith("\r\n16.7\r\n1\r\n1000,3\r\n15/3/2024,10:20:30.500000\r\n"
					+ "15/3/2024,10:20:30.500000\r\nASCII\r\n0.5\r\n", cfg);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void BinaryDataFileNumbersSamplesFromOneAtTimeZero()
		{
			byte[] bytes = data(DataFileType.BinaryFile).getDataFile().Bytes;

			// Sample number, time, two analog values and two digital words: 16 bytes a record.
			Assert.Equal(48, bytes.Length);
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			short[] first = { 100, -200, 300 };
			short[] second = { -1, 2, -3 };
			// Seventeen channels need two 16-bit words: channel 1 is bit 0 of the low word,
			// channel 16 its top bit (0x8000), and channel 17 bit 0 of the high word.
			ushort[] lowWord = { 0x0001, 0, 0x8000 };
			ushort[] highWord = { 0, 0x0001, 0 };
			for (int s = 0; s < 3; s++)
			{
				// Sample numbers start at 1 and times at 0, as in the ASCII file.
				Assert.Equal(s + 1, reader.ReadInt32());
				Assert.Equal(s * 1000, reader.ReadInt32());
				Assert.Equal(first[s], reader.ReadInt16());
				Assert.Equal(second[s], reader.ReadInt16());
				Assert.Equal(lowWord[s], reader.ReadUInt16());
				Assert.Equal(highWord[s], reader.ReadUInt16());
			}
		}

		[Fact]
		public void InfoFileNamesTriggeringChannel()
		{
			COMTRADEData c = data(DataFileType.ASCIIFile);
			// With no triggering channel set, the cause reads Manual/External, and the source is
			// Unknown,Unknown because nothing named it.
			Assert.Equal("[Public Record_Information]\r\nSource=Unknown,Unknown\r\nRecord_Information=Unknown,,Manual/External,",
				text(c.GetInfoFile()));

			// The index is zero-based: 16 names the channel whose ID is D17.
			c.TriggeringChannelD = 16;
			Assert.EndsWith("Record_Information=Unknown,,D17,", text(c.GetInfoFile()));
		}

		[Fact]
		public void TimeStampSubtractAcrossDayKeepsFraction()
		{
			// Only Year and Seconds are set, so t is 1.25 s into the year, and subtracting 2.5 s
			// must borrow across day, month and year, leaving .750000.
			TimeStamp t = new TimeStamp();
			t.Year = 2024;
			t.Seconds = 1.25m;
			TimeStamp copy = t.Clone();
			copy.subtract(2.5m);

			Assert.Equal("31/12/2023,23:59:58.750000\r\n", copy.ToString());
			// t keeps its value, which shows that Clone gives subtract an independent copy.
			Assert.Equal("1/1/2024,00:00:01.250000\r\n", t.ToString());
		}

		private class Info : IRecordingInformation
		{
			private string id;

			public Info(string id)
			{
				this.id = id;
			}

			public void CreateDataTableColumns(DataTable dataTable)
			{
				dataTable.Columns.Add("Id");
			}

			public void CreateDataTableRows(DataTable dataTable)
			{
				dataTable.Rows.Add(this.id);
			}
		}

		[Fact]
		public void DataTableHasOneRowPerItemOnEveryCall()
		{
			RecordingInformationCollection list = new RecordingInformationCollection();
			// An empty collection throws, and Assert.Throws only passes for exactly Exception.
			Assert.Throws<Exception>(() => list.GetDataTable());

			list.Add(new Info("first"));
			list.Add(new Info("second"));
			// The first result is discarded, and the second call must still hold only two rows, so
			// no call adds to a table built earlier.
			list.GetDataTable();
			DataTable table = list.GetDataTable();

			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("first", table.Rows[0]["Id"]);
			Assert.Equal("second", table.Rows[1]["Id"]);
		}
	}
}
