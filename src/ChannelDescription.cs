using System.Collections;
using System.Globalization;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// A class representing the common properties of channels.
	/// </summary>
	public class ChannelDescription
	{
		//Members
		protected int channelNumber;
		protected string channelID;
		protected string phaseIdentification;
		protected string circuitComponent;
		protected ArrayList samples;

		public ChannelDescription()
		{
			this.phaseIdentification = null;
			this.circuitComponent = null;
			// Room for 10000 entries is reserved up front so a long recording does not regrow the
			// list while samples are added one at a time.
			this.samples = new ArrayList (10000);
		}

		public int ChannelNumber
		{
			get { return this.channelNumber; }
			set { this.channelNumber = value; }
		}

		public string ChannelID
		{
			get { return this.channelID; }
			set { this.channelID = value; }
		}

		public string PhaseIdentification
		{
			get { return this.phaseIdentification; }
			set { this.phaseIdentification = value; }
		}

		public string CircuitComponent
		{
			get { return this.circuitComponent; }
			set { this.circuitComponent = value; }
		}

		public ArrayList Samples
		{
			get { return samples; }
		}

		/// <summary>
		/// Adds a sample on the current channel
		/// </summary>
		/// <param name="sample">The sample</param>
		public virtual void AddSample (int sample)
		{
			this.samples.Add (sample);
		}

		/// <summary>
		/// Return a string representation of this ChannelDescription
		/// </summary>
		/// <returns>This ChannelDescription as a string</returns>
		public override string ToString() 
		{
			// Null phase or component values come out as empty fields, so the line keeps its four
			// comma-separated positions.
			return this.channelNumber + "," + this.channelID + "," + 
				this.phaseIdentification + "," + 
				this.circuitComponent;
		}

		
	}

	/// <summary>
	/// A class representing an analog channel
	/// </summary>
	public class AnalogChannel : ChannelDescription
	{
		//Members
		/// <summary>
		/// <value>
		///  The string presentation of the channel unit. This is something like Volts, Ampere etc.
		///</value>
		/// </summary>
		protected string unit;
		/// <summary>
		/// <value>
		/// Contains the channel multiplier. Default is '1'.
		///</value>
		/// </summary>
		protected double channelMultiplier;
		/// <summary>
		/// <value>
		/// Contains the channel offset. Default is '0'.
		///</value>
		/// </summary>
		protected double channelOffset;
		/// <summary>
		/// <value>
		/// Contains the time skew as microseconds
		/// </value>
		/// </summary>
		protected double timeSkew;
		/// <summary>
		/// <value>
		/// The lowest sample in the samples list
		/// </value>
		/// </summary>
		protected int minValue;
		/// <summary>
		/// <value>
		/// The largets value in the samples list.
		/// </value>
		/// </summary>
		protected int maxValue;
		/// <summary>
		/// <value>
		/// This value of the primary factor. Default is 1.
		/// </value>
		/// </summary>
		protected double primaryFactor;
		/// <summary>
		/// <value>
		/// This value of the secondary factor. Default is 1.
		/// </value>
		/// </summary>
		protected double secondaryFactor;
		/// <summary>
		/// <value>
		///  Character identifier indicating if primary (P|p) or secondary (S|s)
		/// value at the point of measurement is required for scaling. Defaults
		/// to 'P'
		/// </value>
		/// </summary>
		protected char scalingIdentifier;

		

		/// <summary>
		/// Once MinValue or MaxValue is assigned, AddSample stops widening that bound, so a
		/// caller-given range wins over the observed samples.
		/// </summary>
		protected bool minValueSet;
		protected bool maxValueSet;

		/// <summary>
		/// Empty constructor. Initialises all members to default values.
		/// </summary>
		public AnalogChannel ()
		{
			unit = "";
			channelMultiplier = 1;
			channelOffset = 0;
			timeSkew = 0;
			// Both bounds start at 0, so the tracked range always includes zero. For samples 5, 9
			// and 7 the minimum stays 0 and the maximum becomes 9.
			minValue = 0;
			maxValue = 0;
			primaryFactor = 1;
			secondaryFactor = 1;
			scalingIdentifier = 'P';
			minValueSet = false;
			maxValueSet = false;

		}


		/// <summary>
		/// Gets/sets the unit measured by this channel
		/// </summary>
		public string Unit
		{
			get { return unit; }
			set { unit = value; }
		}
		/// <summary>
		/// Gets/sets the channel multiplier (multiplication factor for this
		/// channel)
		/// </summary>
		public double ChannelMultiplier
		{
			get { return channelMultiplier; }
			set { channelMultiplier = value; }
		}
		/// <summary>
		/// Gets/sets the channel offset in the equation value = skew + (sample * 
		/// sample_multiplier) + channel_offset    
		/// (sample_multiplier contains the results of the multiplication of the
		/// line sample multiplier and the channel multiplier.
		/// </summary>
		public double ChannelOffset
		{
			get { return channelOffset; }
			set { channelOffset = value; }
		}
		/// <summary>
		/// Gets/sets the time skew as microseconds
		/// </summary>
		public double TimeSkew
		{
			get { return timeSkew; }
			set { timeSkew = value; }
		}
		/// <summary>
		/// Gets/sets the minimum allowed integer sample value. Using this will 
		/// set this.minValueSet to true meaning that a call to AddSample will not
		/// alter the min sample value.
		/// </summary>
		public int MinValue
		{
			get { return minValue; }
			set { this.minValue = value; this.minValueSet = true; }
		}
		/// <summary>
		/// Gets/sets the maximum allowed integer sample value. Using this will 
		/// set this.maxValueSet to true meaning that a call to AddSample will not
		/// alter the max sample value.
		/// </summary>
		public int MaxValue
		{
			get { return maxValue; }
			set { this.maxValue = value; this.maxValueSet = true; }
		}
		/// <summary>
		/// Gets/sets the primary factor used by this channel
		/// </summary>
		public double PrimaryFactor
		{
			get { return primaryFactor; }
			set { primaryFactor = value; }
		}
		/// <summary>
		/// Gets/sets the secondary factor used by this channel
		/// </summary>
		public double SecondaryFactor
		{
			get { return secondaryFactor; }
			set { secondaryFactor = value; }
		}
		/// <summary>
		/// Gets/sets the scaling identifier used by this channel
		/// </summary>
		public char ScalingIdentifier
		{
			//Only s|S|p|P is accepted as ScalingIdentifier
			get { return scalingIdentifier; }
			// Any character other than p, P, s or S is ignored without an error, so the previous
			// value ('P' by default) stays in place.
			set { switch (value) {
				case 'p':
				case 'P':				
				case 's':
				case 'S':
					scalingIdentifier = value;
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Adds a sample to channel AND checks/sets min amd max values.
		/// </summary>
		/// <param name="sample">The sample</param>
		public override void AddSample (int sample)
		{
			// The sample is stored before the bounds are checked, so it is kept even when a fixed
			// MinValue or MaxValue excludes it.
			base.AddSample (sample);
			if (!this.minValueSet)
				if (sample < this.minValue)
					this.minValue = sample;
			if (!this.maxValueSet)
				if (sample > this.maxValue)
					this.maxValue = sample;
		}

		/// <summary>
		/// Return a string representation of this ChannelDescription
		/// </summary>
		/// <returns>This ChannelDescription as a string</returns>
		public override string ToString() 
		{
			// The fields are written in the order the configuration file expects for an analog
			// channel line, and the line ends with CRLF because getConfigFile appends it without
			// adding a separator. The numbers take a '.' decimal point whatever the culture.
			return base.ToString() + "," + this.unit + 
				"," + this.channelMultiplier.ToString(CultureInfo.InvariantCulture) +
				"," + this.channelOffset.ToString(CultureInfo.InvariantCulture) + 
				"," + this.timeSkew.ToString(CultureInfo.InvariantCulture) + "," + this.minValue + 
				"," + this.maxValue + "," + this.primaryFactor.ToString(CultureInfo.InvariantCulture) + 
				"," + this.secondaryFactor.ToString(CultureInfo.InvariantCulture) +
				"," + this.scalingIdentifier + 
				"\r\n";
		}
	}
}
