namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// A class representing a digital (binary) channel
	/// </summary>
	public class DigitalChannel : ChannelDescription
	{
		//Members
		protected int normalState;	//BinaryRepresentation 0|1
		

		//Constuctors
		public DigitalChannel ()
		{
			this.normalState = 0;
		}

		//Properties

		public int NormalState
		{
			get { return normalState; }
			set { normalState = value; }
		}

		public override string ToString() 
		{
			// Each digital line ends with CRLF because getConfigFile appends it as it is.
			return base.ToString() + "," + this.normalState + "\r\n";
		}
	}
}
