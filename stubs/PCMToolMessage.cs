// Stand-in for the host tool's logging (messages go to standard error), its exception and its
// navigator object.
using System;

namespace DRAVEVIO.PCM.Utility.Logging
{
	public enum Category
	{
		Debug
	}

	/// <summary>
	/// Logs its text when it is made.
	/// </summary>
	public class PCMToolMessage
	{
		public PCMToolMessage(string text, Category category)
		{
			Console.Error.WriteLine(category + ": " + text);
		}
	}
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
	public class PCMToolException : Exception
	{
		public PCMToolException(string message)
			: base(message)
		{
		}
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces
{
	/// <summary>
	/// The host's navigator object of the selected relay; nothing is called on it.
	/// </summary>
	public interface IPCMNavigatorStructureObject
	{
	}
}
