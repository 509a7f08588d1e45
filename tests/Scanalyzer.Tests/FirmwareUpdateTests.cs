using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// File ▸ Update Scanner and File ▸ Recover Bootloader Scanner against the scanner stand-in,
    /// whose boot loader keeps what it is programmed with (state key "flash": the program blocks,
    /// trailing 0xFF left out). The stand-in and main-window helpers are SerialLinkTests'.
    /// </summary>
    public class FirmwareUpdateTests : IDisposable
    {
        private const string Updated = "Firmware Update: The scanner's firmware was updated.";
        // 600 bytes: two whole records and a padded one; neither end is 0xFF.
        private readonly byte[] image = Enumerable.Range(0, 600).Select(i => (byte)(i % 251 + 1)).ToArray();
        private readonly string firmware = Path.Combine(Path.GetTempPath(), "firmware" + Guid.NewGuid().ToString("N") + ".bin");

        public FirmwareUpdateTests()
        {
            File.WriteAllBytes(firmware, image);
        }

        public void Dispose()
        {
            File.Delete(firmware);
        }

        /// <summary>
        /// Picks file in the file dialog and presses OK in every other window.
        /// </summary>
        private static string Choosing(Form f, string file)
        {
            if (f is SelectScannerConfig)
            {
                TestSupport.AllControls(f).OfType<ComboBox>().Single(c => c.Name == "Types_Box").SelectedItem = "8300";
                return "OK";
            }
            ComboBox name = TestSupport.AllControls(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            if (name == null)
            {
                return "OK";
            }
            name.Text = file;
            return "Open";
        }

        private void AssertProgrammedAndRestarted(Dictionary<string, string> state)
        {
            Assert.Equal(BitConverter.ToString(image).Replace("-", ""), state["flash"]);
            Assert.Equal("0", state["boot"]);
            Assert.Equal("1", state["resets"]);
        }

        [Fact]
        public void UpdateScannerProgramsTheFileResetsAndReconnects()
        {
            SerialLinkTests.Connected("", (scanner, mdi) =>
            {
                using (DataSaver d = new DataSaver())
                {
                    d.SetBool("FirmwareUpdateWarning", true);
                }
                Assert.Equal(new[] { "Firmware Update Warning: The scanner will be unusable until the update has finished. Do not disconnect it or switch it off meanwhile. Update now?", Updated },
                    SerialLinkTests.Click(mdi, "updateScannerToolStripMenuItem", f => Choosing(f, firmware)));
                AssertProgrammedAndRestarted(scanner.State);
                Assert.True(PortHandler.firmwareUpdateSuccessStatus);
                Assert.Equal(3, PortHandler.getSetAckCount);
                Assert.True(mdi.Scanner.IsConnected);
                Assert.Equal("RS232_STD", mdi.Scanner.GetCurrentInterface().InterfaceName);
            });
        }

        [Fact]
        public void RecoverBootloaderScannerProgramsTheScannerHeldInItsBootLoader()
        {
            using (SerialLinkTests.StandIn scanner = new SerialLinkTests.StandIn("--bootloader"))
            {
                MasterMDI mdi = SerialLinkTests.Start(true);
                try
                {
                    Assert.Equal(new[] { "Power Cycle the Scanner and Press OK.: Please Reset the Scanner and Press OK.", Updated },
                        SerialLinkTests.Click(mdi, "recoverBootloaderScannerToolStripMenuItem", f => Choosing(f, firmware)));
                    AssertProgrammedAndRestarted(scanner.State);
                    Assert.Null(mdi.Scanner);
                    Assert.Empty(SerialLinkTests.Click(mdi, "connectToScannerToolStripMenuItem", f => "OK"));
                    Assert.True(mdi.Scanner.IsConnected);
                }
                finally
                {
                    SerialLinkTests.Close(mdi);
                }
            }
        }

        [Fact]
        public void MissingOrBlankFirmwareFileIsRefusedAndTheScannerLeftAsItWas()
        {
            SerialLinkTests.Connected("", (scanner, mdi) =>
            {
                string before = string.Join("\n", scanner.State);
                int sent = mdi.GetAutoBuffer().GetMessages().Count();
                File.WriteAllBytes(firmware, new byte[] { 0xFF, 0xFF });
                foreach (string file in new[] { firmware + ".missing", firmware })
                {
                    Assert.Equal(new[] { "Invalid Firmware File: The firmware file " + file + " is missing or is not a valid firmware file. The scanner was not changed." },
                        SerialLinkTests.Click(mdi, "updateScannerToolStripMenuItem", f => Choosing(f, file)));
                }
                Assert.Equal(before, string.Join("\n", scanner.State));
                Assert.Equal(sent, mdi.GetAutoBuffer().GetMessages().Count());
                Assert.True(mdi.Scanner.IsConnected);
            });
        }
    }
}
