/*
 * Counter register selectors, with codes from 900 to 1200 spaced 100 apart.
 */
namespace EvbeTix
{
    public enum CounterRegisterType
    {
        MinLimitReg = 900,
        MaxLimitReg = 1000,
        OutputVal0Reg = 1100,
        OutputVal1Reg = 1200
    }
}
