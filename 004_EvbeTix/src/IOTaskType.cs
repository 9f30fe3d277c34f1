/*
 * Task categories: analog, digital, counter and composite come as input and output pairs, inputs
 * on even codes and outputs on odd codes from 0 to 7, with temperature input at 8.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum IOTaskType
    {
        AnalogInput = 0,
        AnalogOutput = 1,
        DigitalInput = 2,
        DigitalOutput = 3,
        CounterInput = 4,
        CounterOutput = 5,
        CompositeInput = 6,
        CompositeOutput = 7,
        TemperatureInput = 8
    }
}
