/*
 * Checks USB module detection and the handling of driver errors by building a sysfs-shaped device
 * tree in a temporary folder, named through SYSFS_USB_DEVICES, and by copying a board
 * configuration file into place before every test. xUnit creates a fresh instance for each test,
 * so the constructor resets the configuration and Dispose removes both the file and the device
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SyteTia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// USBIO's detection and driver errors, over the stand-ins of WMI and the board's driver,
    /// with the driver's configuration file laid where the code reads it under Mono.
    /// </summary>
    public class UsbTests : IDisposable
    {
        /// <summary>
        /// On Unix "C:" is not a root, so Path.Combine keeps the working directory in front of this
        /// path.
        /// </summary>
        private readonly string config = Path.Combine(Environment.CurrentDirectory, "C:/ProgramData/Measurement Computing/DAQ/CB.CFG");
        /// <summary>
        /// A new Guid for each test instance keeps successive tests from seeing each other's
        /// devices.
        /// </summary>
        private readonly string devices = Path.Combine(Path.GetTempPath(), "usbdevices" + Guid.NewGuid().ToString("N"));

        public UsbTests()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            // Overwriting restores any lines that an earlier test removed.
            File.Copy(Path.Combine(root, "stubs/MccDaq/CB.CFG"), config, true);
            Environment.SetEnvironmentVariable("SYSFS_USB_DEVICES", devices);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SYSFS_USB_DEVICES", null);
            File.Delete(config);
            // The folder exists only after Device has run at least once.
            if (Directory.Exists(devices)) Directory.Delete(devices, true);
        }

        /// <summary>
        /// Writes one device folder holding idVendor, idProduct and serial files, each ending in a
        /// newline, in the sysfs layout.
        /// </summary>
        private void Device(string name, string vendor, string product, string serial)
        {
            string folder = Path.Combine(devices, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "idVendor"), vendor + "\n");
            File.WriteAllText(Path.Combine(folder, "idProduct"), product + "\n");
            File.WriteAllText(Path.Combine(folder, "serial"), serial + "\n");
        }

        [Fact]
        public void ModuleInTheUsbDeviceListIsOfferedAndConfigured()
        {
            // A device with other IDs leaves only the simulator on offer.
            Device("1-2", "1d6b", "0002", "0000:00:14.0");
            MineNoService service = new MineNoService();
            Assert.Equal(new[] { ModuleType.BASIC_SIMULATOR }, service.getIOAvailable().ToArray());

            Device("1-1", "09db", "00e8", "01A2B3C4");
            Assert.Equal(new[] { ModuleType.BASIC_SIMULATOR, ModuleType.USB_DEVICE }, service.getIOAvailable().ToArray());
            // The serial's halves, read as hexadecimal, go into the board's Misc Option lines.
            string[] lines = File.ReadAllLines(config);
            // For example, 01A2B3C4 splits into B3C4 (46020), which goes to option 0, and 01A2
            // (418), which goes to option 1.
            Assert.Contains("   Misc Option[0]: " + 0xB3C4, lines);
            Assert.Contains("   Misc Option[1]: " + 0x01A2, lines);
        }

        [Fact]
        public void DriverErrorFailsTheStartAndLeavesTheServiceFree()
        {
            // Without its Board 0 line the driver finds no board, so the USB start returns 0, yet
            // a later simulator start still succeeds.
            File.WriteAllLines(config, File.ReadAllLines(config).Where(l => l.Trim() != "Board 0"));
            MineNoService service = new MineNoService();
            service.initialiseService();
            Assert.Equal(0, service.startAcquisition(ModuleType.USB_DEVICE));
            Assert.False(service.isServiceInUse());
            Assert.Equal(100, service.startAcquisition(ModuleType.BASIC_SIMULATOR));
            service.stopAcquisition();
        }

        [Fact]
        public void ARunningBoardStartsAgain()
        {
            USBIO board = new USBIO();
            Assert.True(board.startProcess());
            // A second start on a board that is already running still returns true.
            Assert.True(board.startProcess());
            // Gives the acquisition time to produce inputs before they are read.
            Thread.Sleep(500);
            Assert.NotNull(board.getInputs());
            board.stopProcess();
        }
    }
}
