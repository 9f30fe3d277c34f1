/*
 * Write reports and controls the output side of an MccDaqController: regeneration, write position,
 * free space and the count of generated samples, plus a DOWrite for digital-output queries. Timing
 * wraps an IOTask and gives out DITiming and DOTiming objects that push their WordTransfer setting
 * into that task's controller. Both of these share one controller flag, so whichever was set last
 * is in effect.
 */
using System;
using System.Reflection;
using CBL = MccDaq.MccBoard;
using CBLUnofficial = MccDaq.MccBoardUnofficial;

namespace EvbeTix
{
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class Write
	{
		private MccDaqController m_daqController;
		private DOWrite m_do;

		internal Write(MccDaqController daqController)
		{
			m_daqController = daqController;
			m_do = new DOWrite(daqController);
			// Creating a Write switches regeneration on for the controller, so a caller who wants
			// single-shot output must clear Regenerate afterwards.
			m_daqController.Regenerate = true;
		}

		public bool Regenerate
		{
			get { return m_daqController.Regenerate; }
			set { m_daqController.Regenerate = value;}
		}

		[System.CLSCompliant(false)]
		public uint CurrentWritePosition
		{
			get 
			{ 
				// A negative position is mapped into the unsigned range by adding 2^32, so -1
				// becomes 4294967295.
				if(m_daqController.CurrentWritePosition >=0)
					return (uint)m_daqController.CurrentWritePosition;
				else
					return (uint)(m_daqController.CurrentWritePosition + uint.MaxValue + 1);
			}
		}

		[System.CLSCompliant(false)]
		public uint SpaceAvailable
		{
			get { return (uint)m_daqController.AvailableSpace; }
		}

		[System.CLSCompliant(false)]
		public uint TotalSamplePerChannelGenerated
		{
			get 
			{
				uint totalSamplesGenerated = 0;

				// A negative total adds 2^31, as Read.TotalSamplePerChannelAcquired does for its
				// count.
				if(m_daqController.TotalSamplesPerChannelReceivedByDevice >=0)
					totalSamplesGenerated = (uint)m_daqController.TotalSamplesPerChannelReceivedByDevice;
				else
					totalSamplesGenerated = (uint)(m_daqController.TotalSamplesPerChannelReceivedByDevice + int.MaxValue + 1);

				// For example, a total of -1 gives -1 + 2147483647 + 1 = 2147483647.
				return totalSamplesGenerated;
			}
		}

		public DOWrite DO
		{
			get {return m_do;}
		}
	}

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class DOWrite
	{
		private MccDaqController m_daqController;

		internal DOWrite(MccDaqController daqController)
		{
			m_daqController = daqController;
		}

		[System.CLSCompliant(false)]
		public uint NumberOfBooleansPerChannel
		{
			get
			{
				uint periods = 0;

				// Takes the largest bit count among groups that use OneChannelForAllLines,
				// counting any other group as 1. Groups of 8 such bits plus one per-line group
				// give 8, and an empty list gives 0.
				for(Int32 i=0; i<m_daqController.GroupInfoList.Count; i++)
					periods = (uint)Math.Max((m_daqController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines) ? m_daqController.GroupInfoList[i].groupBitCount : 1, periods);

				return periods;
			}
		}
	}

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class Timing
	{
		IOTask m_ioTask;
		DITiming m_diTiming;
		DOTiming m_doTiming;
		float m_actualRate;

		public Timing(IOTask ioTask)
		{
			m_ioTask=ioTask;
			m_diTiming = new DITiming(this);
			m_doTiming = new DOTiming(this);
		}

		public bool BurstIO
		{
			get { return Task.Controller.BurstIO; }
		}

		public DITiming DI
		{
			get {return m_diTiming;}
			set {m_diTiming = value;}
		}

		public DOTiming DO
		{
			get {return m_doTiming;}
			set {m_doTiming = value;}
		}

		public IOTask Task
		{
			get {return m_ioTask;}
			set {m_ioTask = value;}
		}

		/// <summary>
		/// Starts at 0 and can only be set from inside this assembly.
		/// </summary>
		public float ActualRate
		{
			get { return m_actualRate; }
			internal set { m_actualRate = value; }
		}
	}

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class DITiming
	{
		bool m_wordTransfer;
		Timing m_Timing;

		public DITiming(Timing timing)
		{
			m_Timing = timing;
			m_wordTransfer = false;
		}

		public bool WordTransfer
		{
			get {return m_wordTransfer;}
			// Writes the same controller flag as DOTiming.WordTransfer, so this getter can
			// disagree with the controller after the DO side is set.
			set
			{
				m_wordTransfer = value;
				m_Timing.Task.Controller.WordTransfer = m_wordTransfer;
			}
		}
	}

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class DOTiming
	{
		bool m_wordTransfer;
		Timing m_Timing;

		public DOTiming(Timing timing)
		{
			m_Timing = timing;
			m_wordTransfer = false;
		}

		public bool WordTransfer
		{
			get {return m_wordTransfer;}
			set
			{
				m_wordTransfer = value;
				m_Timing.Task.Controller.WordTransfer = m_wordTransfer;
			}
		}
	}
}
