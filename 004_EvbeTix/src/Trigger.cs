/*
 * Holds the user-facing trigger settings of a data-acquisition controller: basic, gated and
 * composite start/stop triggers. Most settable properties ask the shared MccDaqController to
 * validate the new value. They store it only when it passes; otherwise they keep the old value and
 * usually call RaiseErrorOccuredEvent instead of throwing. Objects are built through internal
 * constructors that take the controller, and the concrete trigger types load their defaults with
 * Reset. Several checks read other fields of the same object (trigger channel, type, lower
 * threshold, window bottom), so those fields must be set first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvbeTix
{
	/// <summary>
	/// Base for the trigger types, carrying the controller used for their validation and error
	/// reporting; the protected parameterless constructor leaves m_daqController null.
	/// </summary>
	public class TriggerBase
	{
		internal MccDaqController m_daqController;

		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected TriggerBase() { }
		internal TriggerBase(MccDaqController daqController)
		{
			m_daqController = daqController;
		}
	}

    /// <summary>
    /// Settings for one basic trigger: type, edge, slope, digital level, analog level, digital
    /// pattern with mask, and analog-slope levels. Reset does not touch the three analog-slope
    /// fields, so at construction they hold their type defaults (the enum's zero value and 0.0).
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BasicTrigger : TriggerBase
	{
		#region Members
		BasicTriggerType m_type;
		TriggerEdge m_edge;
		TriggerSlope m_slope;
		DigitalLevel m_digitalLevel;
		double m_analogLevel;
		int m_pretriggerCount;
		DigitalPatternTriggerSense m_patternTriggerSense;
		ulong m_pattern;
		ulong m_portMask;
		int m_triggerChannel;					// This is port number in case of Trigger Type = BasicTrigger.Digital
		string m_triggerChannelStr;				// This is port in string
		TriggerSlope m_analogSlopeTriggerSlope;
		double m_analogSlopeTriggerLowLevel;
		double m_analogSlopeTriggerHighLevel;
		#endregion
		
		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected BasicTrigger() { }
		internal BasicTrigger(MccDaqController daqController)
			: base(daqController)
		{
			Reset();
		}

		/// <summary>
		/// Writes the defaults straight to the fields, bypassing the validating setters, so
		/// resetting never raises the error event.
		/// </summary>
		public void Reset()
		{
			m_type = BasicTriggerType.None;
			m_edge = TriggerEdge.Rising;
			m_slope = TriggerSlope.Rising;
			m_digitalLevel = DigitalLevel.Low;
			m_analogLevel = 0;
			m_pretriggerCount = 0;
			m_patternTriggerSense = DigitalPatternTriggerSense.EqualPattern;
			m_pattern = 0;
			m_portMask = 0;
			m_triggerChannel = 0;
			m_triggerChannelStr = "";
		}

		#region Public Properties
		public DigitalPatternTriggerSense DigitalPatternTriggerSense
		{
			get { return m_patternTriggerSense; }
			set
			{
				// This validate-then-store shape repeats in the setters below: a rejected value
				// leaves the field unchanged and reports through the controller's error event
				// rather than an exception.
				if (m_daqController.ValidateBasicDigitalPatternTriggerSense(value))
				{
					m_patternTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public ulong Pattern
		{
			get { return m_pattern; }

			set
			{
				bool isAllWell = true;
				// Validation needs the channel-info entry for the current port, so TriggerChannel
				// or TriggerChannelStr must be set before Pattern. If no entry's Channel matches
				// m_triggerChannel, the loop ends with isAllWell still true and the value is
				// stored unchecked.
				for (int index = 0; index < m_daqController.ChannelInfoList.Count; ++index)
				{
					if (m_daqController.ChannelInfoList[index].Channel == m_triggerChannel) // m_triggerChannel = Port number
					{ // Found the port , Hence validate the Pattern
						if (m_daqController.ValidateDigitalPattern(m_daqController.ChannelInfoList[index], value))
						{
							break;
						}
						else
						{
							isAllWell = false;
							m_daqController.RaiseErrorOccuredEvent();
							break;
						}
					}
				}

				if (isAllWell)
				{
					m_pattern = value;
				}
			}
		}

		public ulong PortMask
		{
			get { return m_portMask; }

			set
			{
				bool isAllWell = true;
				// Same port lookup as Pattern, so the port must be chosen first; when no list
				// entry matches, the mask is stored without a check.
				for (int index = 0; index < m_daqController.ChannelInfoList.Count; ++index)
				{
					if (m_daqController.ChannelInfoList[index].Channel == m_triggerChannel) // m_triggerChannel = Port number
					{ // Found the port , Hence validate the Port Mask
						if (m_daqController.ValidateDigitalPatternMask(m_daqController.ChannelInfoList[index], value))
						{
							break;
						}
						else
						{
							isAllWell = false;
							m_daqController.RaiseErrorOccuredEvent();
							break;
						}
					}
				}

				if (isAllWell)
				{
					m_portMask = value;
				}
			}
		}

		/// <summary>
		/// Virtual and unchecked here; TriggerChannelStr validates the name before it writes
		/// through this property.
		/// </summary>
		public virtual int TriggerChannel
		{
			get
			{
				return m_triggerChannel;
			}
			set
			{
				m_triggerChannel = value;
			}
		}

		public string TriggerChannelStr
		{
			get
			{
				return m_triggerChannelStr;
			}
			set
			{
				// The raw string is kept before validation, so after a rejected name the getter
				// returns that string while TriggerChannel keeps its previous port.
				m_triggerChannelStr = value;
				// We have received fully qualified name, we need to extract port name without controller name
				string portName = m_triggerChannelStr;
				// Strips everything up to and including the first slash: "box/port1" gives index
				// 3, Remove(0, 4) leaves "port1". With no slash, IndexOf returns -1, Remove(0, 0)
				// removes nothing and the whole string is validated.
				int indexOfSlash = portName.IndexOf("/");
				portName = portName.Remove(0, indexOfSlash+1); // Remove Controller Name
				int port;
				if (!m_daqController.ValidateBasicTriggerChannel(portName, out port))
				{
					m_daqController.RaiseErrorOccuredEvent();
					return;
				}
				
				// Assigns through the virtual property, so any override's checks also apply to the
				// parsed port.
				TriggerChannel = port;
			}
		}

		public BasicTriggerType Type
		{
			get { return m_type; }
			set
			{
				if (m_daqController.ValidateTriggerType(value))
				{
					m_type = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public TriggerEdge Edge
		{
			get { return m_edge; }
			set
			{
				if (m_daqController.ValidateTriggerEdge(value))
				{
					m_edge = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public TriggerSlope Slope
		{
			get { return m_slope; }
			set
			{
				if (m_daqController.ValidateTriggerSlope(value))
				{
					m_slope = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}
		public DigitalLevel DigitalLevel
		{
			get { return m_digitalLevel; }
			set
			{
				if (m_daqController.ValidateTriggerDigitalLevel(value))
				{
					m_digitalLevel = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double AnalogLevel
		{
			get { return m_analogLevel; }
			set
			{
				if (m_daqController.ValidateAnalogTriggerLevel(value))
				{
					m_analogLevel = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		/// <summary>
		/// Stored as given, with no controller check.
		/// </summary>
		public int PretriggerCount
		{
			get { return m_pretriggerCount; }
			set { m_pretriggerCount = value; }
		}

		public TriggerSlope AnalogSlopeTriggerSlope
		{
			get { return m_analogSlopeTriggerSlope; }
			set
			{
				// Reuses the same slope validator as Slope.
				if (m_daqController.ValidateTriggerSlope(value))
				{
					m_analogSlopeTriggerSlope = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double AnalogSlopeTriggerLowLevel
		{
			get { return m_analogSlopeTriggerLowLevel; }
			set
			{
				// Low and high slope levels are each checked on their own; neither setter compares
				// one with the other.
				if (m_daqController.ValidateAnalogSlopeTriggerLowLevel(value))
				{
					m_analogSlopeTriggerLowLevel = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double AnalogSlopeTriggerHighLevel
		{
			get { return m_analogSlopeTriggerHighLevel; }
			set
			{
				if (m_daqController.ValidateAnalogSlopeTriggerHighLevel(value))
				{
					m_analogSlopeTriggerHighLevel = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}
		
		#endregion
	}

    /// <summary>
    /// Gated trigger settings: thresholds with position and hysteresis, a window, a digital gate
    /// sense and an analog level. Unlike BasicTrigger, the numeric setters skip the error event
    /// when the controller's ErrorCode is 3021 after a failed check.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class GatedTrigger : TriggerBase
	{
		#region Members
		GatedTriggerType m_type;
		Position m_position;
		Hysteresis m_hysteresis;
		TriggerWhen m_when;
		double m_highThreshold;
		double m_lowThreshold;
		GatedDigitalTriggerSense m_gatedDigitalTriggerSense;
		double m_analogLevel;
		double m_windowTop;
		double m_windowBottom;
		#endregion

		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected GatedTrigger() { }
		internal GatedTrigger(MccDaqController daqController)
			: base(daqController)
		{
			Reset();
		}

		public void Reset()
		{
			m_type = GatedTriggerType.None;
			m_position = Position.GateAbove;
			m_hysteresis = Hysteresis.Positive;
			m_when = TriggerWhen.InsideWindow;
			m_highThreshold = 0;
			m_lowThreshold = 0;
			m_gatedDigitalTriggerSense = GatedDigitalTriggerSense.GateHigh;
			m_analogLevel = 0;
			m_windowTop = 0;
			m_windowBottom = 0;
		}

		#region Accessors
		public GatedTriggerType Type
		{
			get { return m_type; }
			set
			{
				if (m_daqController.ValidateTriggerType(value))
				{
					m_type = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public Position Position
		{
			get { return m_position; }
			set
			{
				if (m_daqController.ValidateTriggerPosition(value))
				{
					m_position = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public Hysteresis Hysteresis
		{
			get { return m_hysteresis; }
			set
			{
				if (m_daqController.ValidateTriggerHysteresis(value))
				{
					m_hysteresis = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public TriggerWhen When
		{
			get { return m_when; }
			set
			{
				if (m_daqController.ValidateTriggerWhen(value))
				{
					m_when = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double HighThreshold
		{
			get { return m_highThreshold; }
			set
			{
				// The value is checked alone and then against the stored low threshold, so
				// LowThreshold should be set first; with the default low of 0, a high of 2 is
				// paired with 0. Because && short-circuits, the pair check runs only if the single
				// check passes.
				if (m_daqController.ValidateTriggerUpperThreshold(value) &&
					m_daqController.ValidateTriggerUpperAndLowerThreshold(m_lowThreshold, value))
				{
					m_highThreshold = value;
				}
				else
				{
					// Reads ErrorCode after the failed check; when it equals 3021 the rejected
					// value is dropped with no event.
					if (m_daqController.ErrorCode != 3021)
						m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}
		
		public double LowThreshold
		{
			get { return m_lowThreshold; }
			set
			{
				// Checked only on its own. The pairing with HighThreshold is enforced only when
				// HighThreshold is set.
				if (m_daqController.ValidateTriggerLowerThreshold(value))
				{
					m_lowThreshold = value;
				}
				else
				{
					if (m_daqController.ErrorCode != 3021)
						m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public GatedDigitalTriggerSense DigitalLevel
		{
			get { return m_gatedDigitalTriggerSense; }
			set
			{
				if (m_daqController.ValidateGatedDigitalTriggerSense(value))
				{
					m_gatedDigitalTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double AnalogLevel
		{
			get { return m_analogLevel; }
			set
			{
				if (m_daqController.ValidateAnalogTriggerLevel(value))
				{
					m_analogLevel = value;
				}
				else
				{
					if (m_daqController.ErrorCode != 3021)
						m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double WindowTop
		{
			get { return m_windowTop; }
			set
			{
				// Same ordering rule as the thresholds: the top is validated against the stored
				// bottom, so WindowBottom should be set before WindowTop.
				if (m_daqController.ValidateTriggerTopWindow(value) &&
					m_daqController.ValidateTriggerBottomAndTopWindow(m_windowBottom, value))
				{
					m_windowTop = value;
				}
				else
				{
					if (m_daqController.ErrorCode != 3021)
						m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public double WindowBottom
		{
			get { return m_windowBottom; }
			set
			{
				// Not compared with the current top.
				if (m_daqController.ValidateTriggerBottomWindow(value))
				{
					m_windowBottom = value;
				}
				else
				{
					if (m_daqController.ErrorCode != 3021)
						m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}
		#endregion
	}

    /// <summary>
    /// Pairs a start and a stop condition that share one controller. The constructor builds both
    /// before calling Reset, which only forwards to them.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompositeTrigger : TriggerBase
	{
		#region Members

		private CompositeTriggerStart m_start;
		private CompositeTriggerStop m_stop;

		#endregion

		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected CompositeTrigger() { }
		internal CompositeTrigger(MccDaqController daqController)
			: base(daqController)
		{
			m_start = new CompositeTriggerStart(daqController);
			m_stop = new CompositeTriggerStop(daqController);
			Reset();
		}

		public void Reset()
		{
			m_start.Reset();
			m_stop.Reset();
		}
	
		#region Composite Trigger Accessors
		
		public CompositeTriggerStart Start
		{
			get { return m_start; }
			// Replacing the object means later CompositeTrigger.Reset calls reset the new
			// instance, not the one built in the constructor.
			set { m_start = value; }
		}
		
		public CompositeTriggerStop Stop
		{
			get { return m_stop; }
			set { m_stop = value; }
		}
		
		#endregion

	}

    /// <summary>
    /// Fields and checks shared by the composite start and stop conditions. Its sense setters pass
    /// this along with the value to the controller's validators. Level and TriggerChannel are
    /// virtual here with setters that discard the value; the Start and Stop subclasses override
    /// both with validating versions.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompositeTriggerStartStopBase
	{
		#region Members

		protected AnalogSWTriggerSense m_analogSWTriggerSense;
		protected DigitalPatternTriggerSense m_digitalPatternTriggerSense;
		protected CounterChannelTriggerSense m_counterChannelTriggerSense;
		protected double m_level;
		protected double m_variance;
		protected int m_triggerChannel;
		protected string m_triggerChannelStr;

		/// <summary>
		/// Kept here because this hierarchy does not derive from TriggerBase.
		/// </summary>
		internal MccDaqController m_daqController;

		#endregion

		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected CompositeTriggerStartStopBase() { }
		internal CompositeTriggerStartStopBase(MccDaqController daqController)
		{
			m_daqController = daqController;
		}
		
		#region Composite Trigger Accessors
		
		public AnalogSWTriggerSense AnalogSWTriggerSense
		{
			get { return m_analogSWTriggerSense; }
			set
			{
				if (m_daqController.ValidateAnalogSWTriggerSense(this, value))
				{
					m_analogSWTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public DigitalPatternTriggerSense DigitalPatternTriggerSense
		{
			get { return m_digitalPatternTriggerSense; }
			set
			{
				if (m_daqController.ValidateDigitalPatternTriggerSense(this, value))
				{
					m_digitalPatternTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public CounterChannelTriggerSense CounterChannelTriggerSense
		{
			get { return m_counterChannelTriggerSense; }
			set
			{
				if (m_daqController.ValidateCounterChannelTriggerSense(this, value))
				{
					m_counterChannelTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		/// <summary>
		/// The base setter ignores the value; only the overrides store a level.
		/// </summary>
		public virtual double Level
		{
			set { ;}
			get { return m_level; }
		}
		
		/// <summary>
		/// Stored as given, with no check.
		/// </summary>
		public double Variance
		{
			get { return m_variance; }
			set { m_variance = value; }
		}

		public virtual int TriggerChannel
		{
			get {return m_triggerChannel;}
			set { ;}
		}

		public string TriggerChannelStr
		{
			get { return m_triggerChannelStr;}
			set
			{
				// This is the actual string which was received
				m_triggerChannelStr = value;
				// We have received fully qualified name, we need to extract channel name without controller name
				string channelName = m_triggerChannelStr;
				// Same prefix stripping as BasicTrigger.TriggerChannelStr: text through the first
				// slash is removed, and a name without a slash is left whole.
				int indexOfSlash = channelName.IndexOf("/");
				channelName = channelName.Remove(0, indexOfSlash + 1); // Remove Controller Name
				int channel;
				// Check whether this channel is available in the channelinfo list
				// If not, we simply raise an error. We are not playing with channelnames other than what user received.
				if (!m_daqController.ValidateTriggerChannel(channelName, out channel))
				{
					m_daqController.RaiseErrorOccuredEvent();
					return;
				}
				
				// Since it is a valid name, we should convert this into channel number
				for (int index = 0; index < m_daqController.ChannelInfoList.Count; ++index)
				{
					if (m_daqController.ChannelInfoList[index].Name == channelName)
					{ // We found the match, hence proceed
						TriggerChannel = m_daqController.ChannelInfoList[index].Channel;
						return;
					}
				}
				TriggerChannel = channel;
			}
		}
		
		#endregion

	}
	
    /// <summary>
    /// Composite start condition. On top of the base fields it adds the start type, hardware-analog
    /// and external TTL senses, and a pretrigger count. TriggerChannel and Level are validated
    /// according to m_type, so Type should be set first.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompositeTriggerStart : CompositeTriggerStartStopBase
	{
		#region Members

		private CompositeStartTriggerType m_type;
		private AnalogHWTriggerSense m_analogHWTriggerSense;
		private ExtTTLTriggerSense m_extTTLTriggerSense;
		private int m_pretriggerCount;

		#endregion
		
		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected CompositeTriggerStart() { }
		internal CompositeTriggerStart(MccDaqController daqController)
			: base(daqController)
		{
			Reset();
		}

		/// <summary>
		/// Uses the same base-field defaults as CompositeTriggerStop.Reset, plus start-only
		/// defaults for the hardware-analog sense, TTL sense and pretrigger count.
		/// </summary>
		public void Reset()
		{
			m_type = CompositeStartTriggerType.None;
			m_analogHWTriggerSense = AnalogHWTriggerSense.AboveLevel;
			m_extTTLTriggerSense = ExtTTLTriggerSense.RisingEdge;
			m_analogSWTriggerSense = AnalogSWTriggerSense.AboveLevel;
			m_digitalPatternTriggerSense = DigitalPatternTriggerSense.AbovePattern;
			m_counterChannelTriggerSense = CounterChannelTriggerSense.AboveCount;
			m_level = 0;
			m_variance = 0;
			m_pretriggerCount = 0;
			m_triggerChannel = 0;
		}

		#region Composite Trigger Accessors
		
		public CompositeStartTriggerType Type
		{
			get { return m_type; }
			set
			{
				if (m_daqController.ValidateTriggerType(value))
				{
					m_type = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public override int TriggerChannel
		{
			get { return m_triggerChannel; }
			set
			{
				// The channel is judged against the current type; changing Type afterwards does
				// not recheck the stored channel.
				if (m_daqController.IsStartTriggerChannelInChannelInfoList(m_type, value))
				{
					m_triggerChannel = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public override double Level
		{
			get { return m_level; }
			set
			{
				// Picks the validator by type. Analog hardware and software levels are validated
				// as the full double. For DigitalPattern and Counter the validator gets the value
				// cast to int, truncated toward zero (7.8 becomes 7, -2.5 becomes -2), while
				// m_level stores the original double. Any other type, None included, drops the
				// value without an error event.
				if ((m_type == CompositeStartTriggerType.AnalogHW) ||
					(m_type == CompositeStartTriggerType.AnalogSW))
				{
					if (m_daqController.ValidateCompositeAnalogLevel(this, value))
					{
						m_level = value;
					}
					else
					{
						m_daqController.RaiseErrorOccuredEvent();
					}
				}
				else if (m_type == CompositeStartTriggerType.DigitalPattern)
				{
					if (m_daqController.ValidateDigitalPatternTriggerLevel(this, (int)value))
					{
						m_level = value;
					}
					else
					{
						m_daqController.RaiseErrorOccuredEvent();
					}
				}
				else if (m_type == CompositeStartTriggerType.Counter)
				{
					if (m_daqController.ValidateCounterTriggerLevel(this, (int)value))
					{
						m_level = value;
					}
					else
					{
						m_daqController.RaiseErrorOccuredEvent();
					}
				}
			}
		}

		public AnalogHWTriggerSense AnalogHWTriggerSense
		{
			get { return m_analogHWTriggerSense; }
			set
			{
				if (m_daqController.ValidateAnalogHWTriggerSense(value))
				{
					m_analogHWTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public ExtTTLTriggerSense ExtTTLTriggerSense
		{
			get { return m_extTTLTriggerSense; }
			set
			{
				if (m_daqController.ValidateExtTTLTriggerSense(this, value))
				{
					m_extTTLTriggerSense = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		/// <summary>
		/// Stored as given, with no controller check.
		/// </summary>
		public int PretriggerCount
		{
			get { return m_pretriggerCount; }
			set { m_pretriggerCount = value; }
		}

		#endregion
		
	}

    /// <summary>
    /// Composite stop condition. It has no hardware-analog sense, TTL sense or pretrigger count, so
    /// its Level accepts only the AnalogSW, DigitalPattern and Counter types.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompositeTriggerStop : CompositeTriggerStartStopBase
	{
		#region Members
		private CompositeStopTriggerType m_type;
		#endregion

		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected CompositeTriggerStop() { }
		internal CompositeTriggerStop(MccDaqController daqController)
			: base(daqController)
		{
			Reset();
		}

		public void Reset()
		{
			m_type = CompositeStopTriggerType.None;
			m_analogSWTriggerSense = AnalogSWTriggerSense.AboveLevel;
			m_digitalPatternTriggerSense = DigitalPatternTriggerSense.AbovePattern;
			m_counterChannelTriggerSense = CounterChannelTriggerSense.AboveCount;
			m_level = 0;
			m_variance = 0;
			m_triggerChannel = 0;
		}

		#region Composite Trigger Accessors
		
		public CompositeStopTriggerType Type
		{
			get { return m_type; }
			set
			{
				// Validated through the controller's ValidateTriggerType, called here with the
				// stop type's enum.
				if (m_daqController.ValidateTriggerType(value))
				{
					m_type = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public override int TriggerChannel
		{
			get { return m_triggerChannel; }
			set
			{
				// Checked against the current stop type, so Type should be set before the channel.
				if (m_daqController.IsStopTriggerChannelInChannelInfoList(m_type, value))
				{
					m_triggerChannel = value;
				}
				else
				{
					m_daqController.RaiseErrorOccuredEvent();
				}
			}
		}

		public override double Level
		{
			get { return m_level; }
			set
			{
				// Same per-type dispatch as the start side's Level, without AnalogHW. None or any
				// other type leaves m_level untouched without raising an error.
				if (m_type == CompositeStopTriggerType.AnalogSW) 
				{
					if (m_daqController.ValidateCompositeAnalogLevel(this, value))
					{
						m_level = value;
					}
					else
					{
						m_daqController.RaiseErrorOccuredEvent();
					}
				}
				else if (m_type == CompositeStopTriggerType.DigitalPattern)
				{
					if (m_daqController.ValidateDigitalPatternTriggerLevel(this, (int)value))
					{
						m_level = value;
					}
					else
					{
						m_daqController.RaiseErrorOccuredEvent();
					}
				}
				else if (m_type == CompositeStopTriggerType.Counter)
				{
					if (m_daqController.ValidateCounterTriggerLevel(this, (int)value))
					{
						m_level = value;
					}
					else
					{
						m_daqController.RaiseErrorOccuredEvent();
					}
				}
			}
		}
		
		#endregion
	}

    /// <summary>
    /// The task's trigger node. The trigger settings themselves live on the controller
    /// (BasicTrigger, GatedTrigger, CompositeTrigger) and are set through the task's
    /// SetBasicTrigger..., SetGatedTrigger... and SetCompositeStart/StopTrigger... methods.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Trigger : TriggerBase
	{
		//Hiding the constrictor, so that the user is not able to create instand of thye objects.
		protected Trigger() { }
		/// <summary>
		/// Only stores the controller; this class has no settings or Reset of its own.
		/// </summary>
		internal Trigger(MccDaqController daqController)
			: base(daqController)
		{
		}
	}
}
