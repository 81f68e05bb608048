// Stand-in for the host tool's file description: a text or binary file built in memory and
// saved to a path.
using System.IO;
using System.Text;

namespace DRAVEVIO.PCM.PCMInterfaces.Parameters
{
	public enum FileType
	{
		TextFile,
		BinaryFile
	}

	/// <summary>
	/// A text file collects the appended text; a binary file holds its Bytes. Save writes either
	/// to the path.
	/// </summary>
	public class PCMFileDescription
	{
		protected FileType fileType;
		protected StringBuilder text = new StringBuilder();

		public PCMFileDescription(FileType fileType)
		{
			this.fileType = fileType;
		}

		/// <summary>
		/// The count is the number of lines expected; the text grows as needed.
		/// </summary>
		public PCMFileDescription(FileType fileType, int lineCount)
			: this(fileType)
		{
		}

		public string Name { get; set; }

		public byte[] Bytes { get; set; }

		public void Append(string line)
		{
			this.text.Append(line);
		}

		public void Save(string path)
		{
			if (this.fileType == FileType.BinaryFile)
				File.WriteAllBytes(path, this.Bytes);
			else
				File.WriteAllText(path, this.text.ToString());
		}
	}
}
