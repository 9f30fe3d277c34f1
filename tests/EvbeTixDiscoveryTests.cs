/*
 * Checks what GalsarenDaq reports for the simulated boards: the device list, the channel counts by
 * type on Dev0 and Dev1, which boards count as composite, and the status an analog input task gets
 * for a board that is not there.
 */
using System.Linq;
using EvbeTix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Device discovery of 004_EvbeTix, as a program that loads the library does it, over
    /// the device stand-in (stubs/ul) with the installation data the build lays out.
    /// </summary>
    [Collection("EvbeTix device")]
    public class EvbeTixDiscoveryTests
    {
        private static int Count(GalsarenDaq.ResourceInfo[] resources, int device, GalsarenDaq.ResourceType type)
        {
            // Counts the entries of one type whose deviceID is the given board number.
            return resources.Count(r => r.deviceID == device && r.type == type);
        }

        [Fact]
        public void DiscoveryListsTheDevicesWithTheirChannels()
        {
            GalsarenDaq.ResourceInfo[] resources = GalsarenDaq.GetResourceInfos();

            // Device entries print as their name followed by their model.
            Assert.Equal(new[] { "Dev0   SIM-MF", "Dev1   SIM-COMP" },
                resources.Where(r => r.type == GalsarenDaq.ResourceType.Device).Select(r => r.ToString()));
            // The counts pair with the types in order: 8 AI, 2 AO, 2 TI, 2 DI ports, 16 DO, 2 CI
            // and 1 CO channel on Dev0.
            Assert.Equal(new[] { 8, 2, 2, 2, 16, 2, 1 }, new[] { GalsarenDaq.ResourceType.AiChannel, GalsarenDaq.ResourceType.AoChannel,
                GalsarenDaq.ResourceType.TiChannel, GalsarenDaq.ResourceType.DiPort, GalsarenDaq.ResourceType.DoChannel,
                GalsarenDaq.ResourceType.CiChannel, GalsarenDaq.ResourceType.CoChannel }.Select(t => Count(resources, 0, t)));
            Assert.Equal(4, Count(resources, 1, GalsarenDaq.ResourceType.AiChannel));
            Assert.Equal(0, Count(resources, 1, GalsarenDaq.ResourceType.CoChannel));
        }

        [Fact]
        public void OnlyTheCompositeDeviceIsReportedCompositeAndAMissingBoardIsNotFound()
        {
            AITask task = new AITask();

            Assert.True(GalsarenDaq.IsCompositeInputDevice(1));
            Assert.True(GalsarenDaq.IsCompositeOutputDevice(1));
            Assert.False(GalsarenDaq.IsCompositeInputDevice(0));
            Assert.False(GalsarenDaq.IsCompositeOutputDevice(7));
            // No Dev7 is installed, so creating its channel answers 10001.
            Assert.Equal(10001, task.CreateChannels("Dev7/ai0", AnalogMeasurementType.Voltage, -10, 10));
        }
    }
}
