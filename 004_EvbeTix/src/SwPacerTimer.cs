using System.Threading;
using System.Diagnostics;
using CBL = MccDaq.MccBoard;
using CBLUnofficial = MccDaq.MccBoardUnofficial;

namespace EvbeTix
{
	/// <summary>
	/// Paces work by busy-waiting, then sleeping, so that successive Delay calls start about delay
	/// milliseconds apart.
	/// </summary>
	public class SwPacerTimer
	{
		long m_frequency;
		double m_tickResolution;
		long m_elapsedTicks;
		double m_elapsedTime;
		long m_targetTicks;
		long m_previousTicks;
		int m_sleepTime;
		Stopwatch m_stopWatch = new Stopwatch();

		public SwPacerTimer(int delay, int sleepTime)
		{
			m_frequency = Stopwatch.Frequency;
			m_tickResolution = 1.0/(double)m_frequency;
			m_previousTicks = 0;
			// Spin target excludes the sleep time. Example: delay 10, sleepTime 2, 10 MHz clock
			// gives 80000 ticks to spin.
			m_targetTicks = (long)((delay - sleepTime)/(1000.0 * m_tickResolution));
			m_sleepTime = sleepTime;
		}

		public void Delay()
		{
			m_stopWatch.Start();

			do
			{
			}while(m_stopWatch.ElapsedTicks - m_previousTicks < m_targetTicks);

			if(m_sleepTime > 0)
				Thread.Sleep(m_sleepTime);

			// The stopwatch keeps running, so the next spin counts from the end of this call and
			// the caller's work in between is part of the delay.
			m_previousTicks = m_stopWatch.ElapsedTicks;
		}
	}
}
