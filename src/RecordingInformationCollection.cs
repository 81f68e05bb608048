using System;
using System.Data;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// A collection that stores RecordingInformation objects.
	/// </summary>
	public class RecordingInformationCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// DataTable to compile recording information into.
		/// </summary>
		private DataTable dataTable = null;

		/// <summary>
		/// Initializes a new instance of RecordingInformationCollection.
		/// </summary>
		public RecordingInformationCollection()
		{
			this.dataTable = null;
		}

		/// <summary>
		/// Gets or sets the RecordingInformation at the specified index.
		/// </summary>
		public IRecordingInformation this[int index]
		{
			get { return (IRecordingInformation) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a RecordingInformation with the specified value to the RecordingInformationCollection.
		/// </summary>
		/// <param name="value">The RecordingInformation to add.</param>
		/// <returns>The index at which the value has been added.</returns>
		public int Add(IRecordingInformation value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Returns the index in the RecordingInformationCollection of the first occurrence of a RecordingInformation in the collection.
		/// </summary>
		/// <param name="value">The RecordingInformation to locate.</param>
		/// <returns>The zero-based index of the first occurrence of the value parameter in the entire RecordingInformationCollection, if found; otherwise, -1.</returns>
		public int IndexOf(IRecordingInformation value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a RecordingInformation at the specified index position.
		/// </summary>
		/// <param name="value">The RecordingInformation to insert.</param>
		public void Insert(int index, IRecordingInformation value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific RecordingInformation from the RecordingInformationCollection.
		/// </summary>
		/// <param name="value">The RecordingInformation to remove from the RecordingInformationCollection.</param>
		public void Remove(IRecordingInformation value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Returns a value indicating whether the RecordingInformationCollection contains the specified RecordingInformation object.
		/// </summary>
		/// <param name="value">The RecordingInformation object to locate in the RecordingInformationCollection.</param>
		/// <returns>true if the RecordingInformationCollection contains the specified RecordingInformation object; otherwise, false.</returns>
		public bool Contains(IRecordingInformation value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Fills the cached table anew on every call: one row for each item.
		/// </summary>
		public DataTable GetDataTable()
		{
			// Columns are taken from the first element, so every element should produce rows
			// fitting that schema.
			if (dataTable == null)
			{
				dataTable = new DataTable();
				// create column of dataTable
				// Normally you would want to do this when you construct a
				// collection. As of now i'll defer it until the first time the
				// the function is called.
				if (List.Count > 0)
					((IRecordingInformation)List[0]).CreateDataTableColumns(dataTable);
				else
				{
					// The cache is reset so that a later call, after items have been added, can
					// build the table.
					dataTable = null;
					throw new Exception("Datatable unavailable!");
				}
			}
			// for each recordingInfo object create a row
			dataTable.Clear();
			foreach (IRecordingInformation recordingInformation in List)
				recordingInformation.CreateDataTableRows(dataTable);

			return dataTable;
		}

		#region CollectionBase overrides
		/// <summary>
		/// Empty overrides: no type check is made, and through the IList interface objects of any
		/// type can be stored.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
  
		}

		protected override void OnRemove(int index, object value)
		{
  
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
  
		}

		protected override void OnValidate(object value)
		{
		}
		#endregion
	}
}
