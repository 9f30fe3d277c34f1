/*
 * Gate options for frequency measurement, matching the first two GateFunction members and their
 * numbers.
 */
namespace EvbeTix
{
    public enum FrequencyGateFunction
    {
        Disabled = 0,
        GateCounter = 1
    }
}
