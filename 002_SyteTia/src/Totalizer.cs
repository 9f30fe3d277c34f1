/*
 * Integrates a flow over wall-clock time: each totalize call adds the flow times the elapsed time
 * since the previous call or reset, divided by rate, to a running total.
 */
using System;

namespace SyteTia
{
    public class Totalizer
    {
        private String processID;
        private double rate;
        private float currentValue;
        private DateTime lastTimeStamp;

        public Totalizer(String processID, double rate)
        {
            this.processID = processID;
            this.rate = rate;
            this.lastTimeStamp = new DateTime();
            this.lastTimeStamp = DateTime.Now;
            this.currentValue = 0;
        }

        public void reset()
        {
            this.lastTimeStamp = DateTime.Now;
            this.currentValue = 0;

        }

        public float totalize(float currentFlow)
        {
            // Elapsed milliseconds divided by rate scale the flow; with rate 1000, flow 2 over 500
            // ms adds 1. The first call counts from construction or reset.
            double deltaT = DateTime.Now.Subtract(lastTimeStamp).TotalMilliseconds;
            currentValue += currentFlow * (float)(deltaT / rate);
            lastTimeStamp = DateTime.Now;
            return CurrentValue;
        }

        public String ProcessID
        {
            get { return this.processID; }
        }

        public float CurrentValue
        {
            get { return this.currentValue; }
        }

    }
}
