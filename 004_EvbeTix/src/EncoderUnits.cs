/*
 * Encoder position units: angular units and ticks at 0 to 2, linear lengths at 3 to 7.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum EncoderUnits
    {
        Degrees = 0,
        Radians = 1,
        Ticks = 2,
        Inches = 3,
        Feet = 4,
        Millimeters = 5,
        Centimeters = 6,
        Meters = 7
    }
}
