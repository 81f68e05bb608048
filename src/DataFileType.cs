namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Describes file type of COMTRADE configuration or data file.
	/// </summary>
	public enum DataFileType
	{
		/// <summary>
		/// Binary file.
		/// Description abbreviation is bin.
		/// </summary>
		BinaryFile,

		/// <summary>
		/// ASCII file.
		/// Description abbreviation is ascii.
		/// </summary>
		ASCIIFile,

		/// <summary>
		/// None recognized file type.
		/// Description abbreviation is unknown.
		/// </summary>
		Unknown
	}
}
