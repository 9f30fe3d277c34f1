/*
 * Kind of quantity an analog channel measures, with Voltage as the zero default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum AnalogMeasurementType
    {
        Voltage = 0,
        Current = 1,
        Temperature = 2,
        Resistance = 3
    }
}
