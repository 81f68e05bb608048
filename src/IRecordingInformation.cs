using System.Data;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// A recording information serves as storage class for all recording
	/// information available via the PCM600 DR Commander.
	/// It provides a method to allow a JRec List of RecordingInformationObjects
	/// to be compiled into a DataTable.
	/// </summary>
	public interface IRecordingInformation
	{
		/// <summary>
		/// Called once on the first element to define the schema before any rows are added.
		/// </summary>
		void CreateDataTableColumns(DataTable dataTable);

		void CreateDataTableRows(DataTable dataTable);
	}
}
