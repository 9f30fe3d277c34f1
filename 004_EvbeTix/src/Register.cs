/*
 * Exposes four ulong values of the task's active channels as properties: MinLimit, MaxLimit,
 * OutputVal0 and OutputVal1. They map to the wrapper names MinLimitReg, MaxLimitReg, OutputVal0Reg
 * and OutputVal1Reg in the ExtendedCiInfo group. Each getter and setter runs the same three-stage
 * gate. The controller's FunctionType must be Ci or Compi, every CiChannel in its ChannelInfoList
 * must measure CountEdges, and only then is GetActiveChannelsProperty or SetActiveChannelsProperty
 * called on the task. Failures are recorded in the task's shared ErrorInfo with a
 * CI.CountEdges.Registers label and a cleared detail line, and getters return 0 in that case.
 */
using System;

namespace EvbeTix {
    //===================================================================================================
    public class Register {
		//===================================================================================================
		//===================================================================================================
		
		private IOTask m_ioTask;
		//===================================================================================================
		//===================================================================================================
		internal Register(IOTask ioTask) {
			// The IOTask is the only state; the controller mode and channel list are read from it
			// on every access.
			m_ioTask = ioTask;
		}
		//===================================================================================================
		//===================================================================================================

		//===================================================================================================
		//===================================================================================================
		[CLSCompliant(false)]
		public ulong MinLimit {
			get {
				// errorCode starts at 0 and each later stage runs only while it is still 0, so a
				// wrong FunctionType skips both the channel scan and the wrapper call. The channel
				// scan does not stop early. A single CiChannel with another measurement type is
				// enough to set 10049, channels of other resource types are ignored, and an empty
				// ChannelInfoList passes.
				int errorCode = 0;
				ulong outputValue = 0;
				// outputData stays null when the wrapper is skipped; that path always ends in the
				// error branch, so the null is never converted.
				object outputData = null;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to get the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.GetActiveChannelsProperty
						("ExtendedCiInfo", "MinLimitReg", out outputData);

				//**  Check for errors and populate outputValue  **
				if ((errorCode == 10049) || (errorCode == 10052)) {
					// 10049 from the gate and 10052 from the wrapper are handled alike; other
					// codes fall through to the conversion.
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.MinLimit";
					// StrErr[1] is cleared so that detail text written by an earlier failure on
					// this task, such as a range message from the pulse properties, is not shown
					// with this label.
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				} else {
					// Convert.ToUInt64 returns 0 for null and throws for negative, out-of-range or
					// non-convertible data. Unlike the tick getters there is no try/catch here, so
					// such an exception reaches the caller.
					outputValue = Convert.ToUInt64(outputData);
				}
				return outputValue;
			}
			set {
				// The setter repeats the getter's gate in the same order, so a write is attempted
				// only on a Ci or Compi controller whose CiChannels all count edges.
				int errorCode = 0;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to set the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.SetActiveChannelsProperty
						("ExtendedCiInfo", "MinLimitReg", value);

				//**  Check for errors  **
				if((errorCode == 10049) || (errorCode == 10050)) {
					// The setter recognizes 10049 and 10050; no range text is built for these
					// values, so StrErr[1] is cleared on each recorded failure.
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.MinLimit";
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				}
			}
		}
		//===================================================================================================
		//===================================================================================================

		//===================================================================================================
		//===================================================================================================
		[CLSCompliant(false)]
		public ulong MaxLimit {
			// MaxLimit repeats MinLimit's logic with the name MaxLimitReg and the label
			// CI.CountEdges.Registers.MaxLimit. The gate is duplicated in all eight accessors, so
			// a change to it must be made in each one.
			get {
				int errorCode = 0;
				ulong outputValue = 0;
				object outputData = null;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to get the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.GetActiveChannelsProperty
						("ExtendedCiInfo", "MaxLimitReg", out outputData);

				//**  Check for errors and populate outputValue  **
				if((errorCode == 10049) || (errorCode == 10052)) {
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.MaxLimit";
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				} else {
					// Same conversion as MinLimit, with no catch around it.
					outputValue = Convert.ToUInt64(outputData);
				}
				return outputValue;
			}
			set {
				int errorCode = 0;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to set the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.SetActiveChannelsProperty
						("ExtendedCiInfo", "MaxLimitReg", value);

				//**  Check for errors  **
				if((errorCode == 10049) || (errorCode == 10050)) {
					// Same error recording as MinLimit's setter, with this property's label.
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.MaxLimit";
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				}
			}
		}
		//===================================================================================================
		//===================================================================================================

		//===================================================================================================
		//===================================================================================================
		[CLSCompliant(false)]
		public ulong OutputVal0 {
			// OutputVal0 follows the same pattern against OutputVal0Reg.
			get {
				int errorCode = 0;
				ulong outputValue = 0;
				object outputData = null;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to get the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.GetActiveChannelsProperty
						("ExtendedCiInfo", "OutputVal0Reg", out outputData);

				//**  Check for errors and populate outputValue  **
				if((errorCode == 10049) || (errorCode == 10052)) {
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.OutputVal0";
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				} else {
					// A boxed value that fits in ulong converts directly: for example, an int 500
					// becomes 500, while a boxed -1 throws OverflowException here.
					outputValue = Convert.ToUInt64(outputData);
				}
				return outputValue;
			}
			set {
				int errorCode = 0;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to set the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.SetActiveChannelsProperty
						("ExtendedCiInfo", "OutputVal0Reg", value);

				//**  Check for errors  **
				if((errorCode == 10049) || (errorCode == 10050)) {
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.OutputVal0";
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				}
			}
		}
		//===================================================================================================
		//===================================================================================================

		//===================================================================================================
		//===================================================================================================
		[CLSCompliant(false)]
		public ulong OutputVal1 {
			// OutputVal1 is the last of the four and is identical apart from OutputVal1Reg and its
			// label.
			get {
				int errorCode = 0;
				ulong outputValue = 0;
				object outputData = null;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to get the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.GetActiveChannelsProperty
						("ExtendedCiInfo", "OutputVal1Reg", out outputData);

				//**  Check for errors and populate outputValue  **
				if((errorCode == 10049) || (errorCode == 10052)) {
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.OutputVal1";
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				} else {
					// As above, null converts to 0, which the caller cannot tell apart from a
					// stored 0.
					outputValue = Convert.ToUInt64(outputData);
				}
				return outputValue;
			}
			set {
				int errorCode = 0;

				//**  ERROR CHECK: To see if proper FunctionType  **
				if((m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ci) && 
					(m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Compi))
					errorCode = 10049;

				//** ERROR CHECK: To see if proper Measurement Type **
				if(errorCode == 0)
					foreach(GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
						if((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
							(channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)) 
							errorCode = 10049;

				//**  Call wrapper function to set the property  **
				if(errorCode == 0)
					errorCode = m_ioTask.SetActiveChannelsProperty
						("ExtendedCiInfo", "OutputVal1Reg", value);

				//**  Check for errors  **
				if((errorCode == 10049) || (errorCode == 10050)) {
					m_ioTask.ErrorInfo.ErrorCode = errorCode;
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Registers.OutputVal1";
					// Clearing StrErr[1] on every recorded failure keeps the detail line
					// consistent with the label in StrErr[0].
					m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
				}
			}
		}
		//===================================================================================================
		//===================================================================================================
	}
    //===================================================================================================
}
