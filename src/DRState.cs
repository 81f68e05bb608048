using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Carries the communication wrapper and navigator object passed to each dispatcher call. Both
	/// start as null.
	/// </summary>
	public class DRState
	{
		/// <summary>
		/// Gets communication wrapper instance.
		/// </summary>
		/// <remarks>
		/// The communication wrapper instance used for the IED in its current state.
		/// This information is availabe in the navigator selected IED.
		/// </remarks>
		public PCMCommunicationWrapper CommunicationWrapper
		{
			get
			{
				return this.cw;
			}
			set
			{
				this.cw = value;
			}
		}

		private PCMCommunicationWrapper cw = null;

		/// <summary>
		/// Gets navigator structure object.
		/// </summary>
		/// <remarks>
		/// The navigator structure object which is associated with the IED which
		/// is currently subject of this plug-in.
		/// It provides information about configuration of the IED as well as IED state information stored in IED user settings.
		/// </remarks>
		public IPCMNavigatorStructureObject NavigatorStructureObject
		{
			get
			{
				return this.nso;
			}
			set
			{
				this.nso = value;
			}
		}

		private IPCMNavigatorStructureObject nso = null;

		/// <summary>
		/// Nothing is set up here; callers must assign both properties before the state is used.
		/// </summary>
		public DRState()
		{
		}
	}
}
