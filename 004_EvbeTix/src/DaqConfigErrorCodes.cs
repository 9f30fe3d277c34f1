/*
 * Internal configuration error codes starting at 2000; each later member takes one more, so
 * CouldNotAcquireTaskMutex is 2008 and LastDaqConfigErrorCode 2009.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum DaqConfigErrorCodes
    {
        FirstDaqConfigErrorCode = 2000,
        DaqSettingsConfigInvalid,
        DaqSettingsFilterInvalid,
        DaqSettingsInvalid,
        DaqSettingsPrimaryConfigInvalid,
        DaqSettingsAuxConfigInvalid,
        DaqSettingsExtTriggeyConfigInvalid,
        HardwareResourceAlreadyInUse,
        CouldNotAcquireTaskMutex,
        LastDaqConfigErrorCode
    }
}
