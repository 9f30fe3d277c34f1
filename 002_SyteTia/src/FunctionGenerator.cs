/*
 * Produces a time-based test signal. setFunction stores the mode, amplitude, offset and period and
 * restarts the clock. Each evaluate call turns the elapsed wall-clock seconds into a phase in 0..1
 * of the period and computes the waveform there. getMin and getMax report the signal's range.
 * generatorSettings is the plain settings holder.
 */
using System;

namespace SyteTia
{
    /// <summary>
    /// The time origin is wall-clock time from DateTime.Now, so values depend on when evaluate is
    /// called, not on how many times it is called.
    /// </summary>
    public class FunctionGenerator
    {
        private DateTime initTime;
        private generatorSettings settings;
        /// <summary>
        /// Result of the last evaluate call. It is reset to 0 by setFunction.
        /// </summary>
        private float lastValue;



        public FunctionGenerator()
        {
            initTime = DateTime.Now;
            settings = new generatorSettings(generatorSettings.GeneratedFunctionMode.NONE, 0, 0, 0);
            lastValue = 0;
        }

        /// <summary>
        /// Restarting initTime makes every new function begin at phase 0.
        /// </summary>
        public void setFunction(generatorSettings.GeneratedFunctionMode gfm, float amplitude, float offset, float period)
        {
            initTime = DateTime.Now;
            settings.Mode = gfm;
            settings.Amplitude = amplitude;
            settings.Offset = offset;
            settings.Period = period;

            lastValue = 0;
        }

        public generatorSettings getSettings()
        {
            return settings;
        }

        /// <summary>
        /// Returns the waveform value at currentTime and also stores it in lastValue.
        /// </summary>
        public float evaluate(DateTime currentTime)
        {
            float intervalMilli = (float)currentTime.Subtract(initTime).TotalMilliseconds; ;
            intervalMilli = intervalMilli / 1000;
            // Phase = (seconds % Period) / Period. For example, 5 s with a 4 s period gives 0.25.
            // A zero Period gives NaN: SINUS and TRIANGULAR then return NaN and SQUARE falls to
            // its low level.
            intervalMilli = (intervalMilli % settings.Period) / settings.Period;

            switch (settings.Mode)
            {
                // At phase 0.25 the sine gives Amplitude + Offset.
                case generatorSettings.GeneratedFunctionMode.SINUS:
                    lastValue = (float)Math.Sin(intervalMilli * 2 * Math.PI) * settings.Amplitude + settings.Offset;
                    break;
                case generatorSettings.GeneratedFunctionMode.SQUARE:
                    // High for the first half of the period and low for the second. Exactly 0.5
                    // returns Offset.
                    if (intervalMilli == 0.5)
                        lastValue = settings.Offset;
                    else
                    {
                        lastValue  =(float)( intervalMilli < 0.5  ? settings.Amplitude + settings.Offset: -settings.Amplitude + settings.Offset);
                    }
                    
                    
                    
                    break;
                case generatorSettings.GeneratedFunctionMode.TRIANGULAR:
                    // At phase 0 the value is Offset, at 0.25 it peaks at Amplitude + Offset, and
                    // at 0.75 it is at its low of -Amplitude + Offset, the same phasing as the
                    // sine.
                    lastValue = (1 - 4 * (float)Math.Abs(Math.Round(intervalMilli - 0.25f) - (intervalMilli - 0.25f))) * settings.Amplitude + settings.Offset;
                    break;
                // STEP ignores both time and Offset.
                case generatorSettings.GeneratedFunctionMode.STEP:
                    lastValue = settings.Amplitude;
                    break;
                case generatorSettings.GeneratedFunctionMode.NONE:
                    lastValue = 0;
                    break;
                default:
                    throw new NotImplementedException("This type of generated function is not implemented");
                
            }

            return lastValue;
        }

        internal float getLastCurrentValue()
        {
            return lastValue;
        }

        /// <summary>
        /// For STEP the range is fixed at 0..100 whatever the amplitude. Otherwise it is Offset ±
        /// Amplitude.
        /// </summary>
        internal float getMax()
        {
            if (settings.Mode.Equals(generatorSettings.GeneratedFunctionMode.STEP))
                return 100f;
            return settings.Offset + settings.Amplitude;
        }

        internal float getMin()
        {
            if (settings.Mode.Equals(generatorSettings.GeneratedFunctionMode.STEP))
                return 0.0f;
             return settings.Offset - settings.Amplitude;
        }
    }

    /// <summary>
    /// Mode, Amplitude, Offset and Period are plain read/write properties. Period is in seconds, as
    /// evaluate uses it.
    /// </summary>
    public class generatorSettings
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to send the settings over the wire.
        /// </summary>
        public generatorSettings() : this(GeneratedFunctionMode.NONE, 0, 0, 0)
        {
        }

        /// <summary>
        /// Values are stored without checks, so a zero or negative Period is accepted.
        /// </summary>
        public generatorSettings(GeneratedFunctionMode mode, float amplitude, float offset, float period)
        {
            this.mode = mode;
            this.amplitude = amplitude;
            this.offset = offset;
            this.period = period;
        }


        public enum GeneratedFunctionMode
        {
            SINUS,
            SQUARE,
            TRIANGULAR,
            STEP,
            NONE
        };

        private GeneratedFunctionMode mode;

        public GeneratedFunctionMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        private float amplitude;

        public float Amplitude
        {
            get { return amplitude; }
            set { amplitude = value; }
        }
        private float offset;

        public float Offset
        {
            get { return offset; }
            set { offset = value; }
        }
        private float period;

        public float Period
        {
            get { return period; }
            set { period = value; }
        }
    }
}
