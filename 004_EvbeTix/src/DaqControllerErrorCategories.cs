/*
 * Broad groups for controller errors: trigger levels, channel ranges, or none.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum DaqControllerErrorCategories
    {
        None = 0,
        TriggerLevels = 1,
        ChannelRanges = 2
    }
}
