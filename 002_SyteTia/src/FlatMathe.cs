/*
 * Provides discrete-time process blocks that advance one sample per computeOrder call. The step in
 * seconds is dt = interval_time / 1000 * speed_up_fact. A caller writes block_in, calls
 * computeOrder, then reads getOrder. Lag blocks use the implicit form out += dt / (T + dt) *
 * (target - out). The dead-time block delays its input through a ring buffer.
 */
namespace SyteTia
{
    /// <summary>
    /// Shared fields for all blocks. Output state persists between computeOrder calls.
    /// </summary>
    public abstract class OrderBlock
    {
        protected float block_out;
        public float block_in;
        public float interval_time;
        public float speed_up_fact;
        /// <summary>
        /// When reset_eqn is 1, each computeOrder zeroes that block's state before stepping. No
        /// block clears the flag itself.
        /// </summary>
        public int reset_eqn;

        public abstract void computeOrder();

        public OrderBlock()
        {
            
        }

        /// <summary>
        /// Returns the output of the last step, or 0 before any step.
        /// </summary>
        public float getOrder()
        {
            return block_out;
        }

    }

    /// <summary>
    /// One lag of time constant tim_con_1 seconds with gain proc_gain.
    /// </summary>
    public class FirstOrderBlock : OrderBlock
    {
        public float tim_con_1;
        public float proc_gain;

        public FirstOrderBlock()
        {
            tim_con_1 = 10;
            proc_gain = 1;
            interval_time = 500;
            speed_up_fact = 1;
            reset_eqn = 0;
        }

        public override void computeOrder()
        {
            //First Order : output
            if (reset_eqn == 1)
            {
                block_in = 0;
                block_out = 0;
            }

            // With T = 10, dt = 0.5 and K = 1, a step input of 1 from rest gives 0.5 / 10.5 ≈
            // 0.048 after the first call.
            block_out = block_out + ((float)interval_time / 1000.0f * speed_up_fact) / (tim_con_1 + (float)interval_time / 1000.0f * speed_up_fact) * (proc_gain * block_in - block_out);
        }
    }

    /// <summary>
    /// Two first-order lags in series: block_middle follows block_in with tim_con_1, and block_out
    /// follows proc_gain * block_middle with tim_con_2.
    /// </summary>
    public class SecondOrderBlock : OrderBlock
    {
        public float tim_con_1;
        public float tim_con_2;
        public float proc_gain;
        private float block_middle;

        public SecondOrderBlock()
        {
            tim_con_1 = 10;
            tim_con_2 = 10;
            proc_gain = 1;
            interval_time = 500;
            speed_up_fact = 1;
            reset_eqn = 0;
        }

        public override void computeOrder()
        {
            if (reset_eqn == 1)
            {
                block_in = 0;
                block_middle = 0;
                block_out = 0;

            }
            // The gain is applied only in the second stage, so the steady-state output is
            // proc_gain * block_in.
            block_middle = block_middle + ((float)interval_time / 1000.0f * speed_up_fact) / (tim_con_1 + ((float)interval_time / 1000.0f) * speed_up_fact) * (block_in - block_middle);
            block_out = block_out + (interval_time / 1000.0f * speed_up_fact) / (tim_con_2 + (interval_time / 1000.0f) * speed_up_fact) * (proc_gain * block_middle - block_out);

        }
    }


    /// <summary>
    /// Discretised lead-lag with lead tim_con_1, lag tim_con_2 and gain proc_gain.
    /// </summary>
    public class LeadLagBlock : OrderBlock
    {
        private float block_in_old;
        private float block_out_old;

        public float tim_con_1;
        public float tim_con_2;
        public float proc_gain;

        public LeadLagBlock()
        {
            tim_con_1 = 10;
            tim_con_2 = 10;
            proc_gain = 1;
            interval_time = 500;
            speed_up_fact = 1;
            reset_eqn = 0;
        }

        public override void computeOrder()
        {
            if (reset_eqn == 1)
            {
                block_in = 0;
                block_in_old = 0;
                block_out = 0;
                block_out_old = 0;
            }
            // With T1 = T2 and a step to 1 from rest, out = K(T1 + dt) / (T2 + dt) = K at once.
            // The previous input and output are then stored for the next step.
            block_out = (tim_con_2 * block_out_old + proc_gain * ((tim_con_1 + (interval_time / 1000.0f) * speed_up_fact) * block_in - tim_con_1 * block_in_old)) / (tim_con_2 + (interval_time / 1000.0f) * speed_up_fact);
            block_in_old = block_in;
            block_out_old = block_out;
        }
    }



    /// <summary>
    /// Delays block_in by d_time seconds, converted to a whole number of samples and capped at 200.
    /// </summary>
    public class DeadTimeBlock : OrderBlock
    {
        /// <summary>
        /// i is the ring-buffer slot and j counts steps taken since the last reset.
        /// </summary>
        private int i, j;
        public int d_time;
        private int old_d_time;
        public int change_reset;
        public int reset_dead;
        float Delayed_value;

        private float[] Dead = new float[550];

        public DeadTimeBlock()
        {
            int i;

            //Initialize Variables
            for (i = 0; i < 450; i++)
            {
                Dead[i] = 0;
            }
                     
            change_reset = 0;
            reset_dead = 0;
            interval_time = 500;
            speed_up_fact = 1;

        }
        /// <summary>
        /// d_time_calc = d_time / dt truncated, so 5 s at 90 ms gives 55 samples.
        /// </summary>
        public override void computeOrder()
        {
            //The Dead Time is calculated
            int d_time_calc = (int)(d_time / (speed_up_fact * interval_time / 1000f));
            int a;

            if (d_time_calc > 200) { d_time_calc = 200; }

            // When change_reset is 1 and the delay grows, buffer entries are shifted up by the
            // increase and the gap is filled with the last delayed value.
            if (change_reset == 1 && d_time_calc > old_d_time)  // logic conditions maintained entirely
            {
                for (a = i; a <= i + d_time_calc; a++)
                {
                    Dead[a + d_time_calc - old_d_time] = Dead[a];
                }
                for (a = i; a <= i + d_time_calc - old_d_time - 1; a++)
                {
                    Dead[a] = Delayed_value; // A new value added to arry, causing one time error but it is proper
                }
            }

            // reset_dead clears the buffer and both counters before this step's write.
            if (reset_dead == 1)
            {
                j = 0; i = 0;     // Initialising the index of all elements to zero
                for(a=0; a<=450; a++)
                {
                    Dead[a] = 0;
                }         // out of simulation loop to avoid regenerating this array for every loop
            }

            // The slot is read before being overwritten, so its old content becomes the delayed
            // output.
            Delayed_value = Dead[i];

           Dead[i] = block_in;

            // After the first pass, slots cycle 1..d_time_calc. With a delay of 3, the value read
            // was written exactly 3 steps earlier.
            if (i >= d_time_calc) { i = 0; }

              // Until j reaches d_time_calc, and whenever the delay is 0, the input passes
              // straight through.
              if (j < d_time_calc)
            {
                block_out = block_in;
            }
            else if (d_time_calc == 0)
            {
                block_out = block_in;
            }
            else
            {
                block_out = Delayed_value;
            }

            // j is held at 220, above the 200-sample cap, so the pass-through warm-up cannot recur
            // and j stays bounded.
            if (j == 10000)
            {
                j = 220;   // For beyond 200sec block is out after 20 sec
            }

            // Kept so the next step can tell whether the delay has grown.
            old_d_time = d_time_calc;
            i++;
            j++;

        }

    }


}
