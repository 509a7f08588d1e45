/*
 * Runs firmware updates and boot-loader recovery from the File menu against a StandIn scanner,
 * then checks what the StandIn stored as flash, its boot and reset counts and the messages shown.
 * Each instance writes a 600-byte image to a unique temp file; the S-record file gets its own
 * unique name, and Dispose deletes both. Choosing answers every dialog: it picks type 8300 in the
 * scanner-type form, types the file into any file dialog, and presses OK elsewhere. The tests
 * cover a normal update with reconnect, recovery of a scanner held in its boot loader, S-record
 * sending for a scanner without a boot loader, and refusal of missing or blank files with nothing
 * sent.
 */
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
        /// <summary>
        /// Every successful update is expected to end with this message.
        /// </summary>
        private const string Updated = "Firmware Update: The scanner's firmware was updated.";
        // 600 bytes: two whole records and a padded one; neither end is 0xFF.
        private readonly byte[] image = Enumerable.Range(0, 600).Select(i => (byte)(i % 251 + 1)).ToArray();
        /// <summary>
        /// GUID-based names keep runs from sharing files; File.Delete does not throw when a file
        /// was never written, which matters for s37 in most tests.
        /// </summary>
        private readonly string firmware = Path.Combine(Path.GetTempPath(), "firmware" + Guid.NewGuid().ToString("N") + ".bin");
        private readonly string s37 = Path.Combine(Path.GetTempPath(), "firmware" + Guid.NewGuid().ToString("N") + ".s37");

        public FirmwareUpdateTests()
        {
            File.WriteAllBytes(firmware, image);
        }

        public void Dispose()
        {
            File.Delete(firmware);
            File.Delete(s37);
        }

        /// <summary>
        /// Picks file in the file dialog and presses OK in every other window.
        /// </summary>
        private static string Choosing(Form f, string file)
        {
            // The scanner-type form gets 8300 selected and is confirmed with OK.
            if (f is SelectScannerConfig)
            {
                TestSupport.AllControls(f).OfType<ComboBox>().Single(c => c.Name == "Types_Box").SelectedItem = "8300";
                return "OK";
            }
            // The first editable combo box is taken as the file dialog's file-name field; a form
            // without one is answered with OK.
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
            // The flash state is the image as hex with no dashes; because the image does not end
            // in 0xFF, all 600 bytes are expected.
            Assert.Equal(BitConverter.ToString(image).Replace("-", ""), state["flash"]);
            // The StandIn must report boot as 0 and exactly one reset after programming.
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
                    // With the warning setting on, the warning appears as the first message before
                    // Updated.
                    d.SetBool("FirmwareUpdateWarning", true);
                }
                Assert.Equal(new[] { "Firmware Update Warning: The scanner will be unusable until the update has finished. Do not disconnect it or switch it off meanwhile. Update now?", Updated },
                    SerialLinkTests.Click(mdi, "updateScannerToolStripMenuItem", f => Choosing(f, firmware)));
                AssertProgrammedAndRestarted(scanner.State);
                Assert.True(PortHandler.firmwareUpdateSuccessStatus);
                Assert.Equal(3, PortHandler.getSetAckCount);
                Assert.True(mdi.Scanner.IsConnected);
                // After the update the window reconnects and reports the RS232_STD interface.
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
                    // Recovery first asks for a power cycle and then reports the update.
                    Assert.Equal(new[] { "Power Cycle the Scanner and Press OK.: Please Reset the Scanner and Press OK.", Updated },
                        SerialLinkTests.Click(mdi, "recoverBootloaderScannerToolStripMenuItem", f => Choosing(f, firmware)));
                    AssertProgrammedAndRestarted(scanner.State);
                    // Recovery leaves no scanner attached; a later plain connect, answered with OK
                    // throughout, shows no messages and succeeds.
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

        /// <summary>
        /// A 9800i, which has no boot loader: the S-records go one by one and the stand-in programs
        /// their data. A file of no S-records is refused unsent; a record the scanner NAKs (one for
        /// its boot loader's block) fails the update.
        /// </summary>
        [Fact]
        public void UpdateScannerWithoutBootLoaderSendsTheSRecords()
        {
            // Builds an S3 line: a count of data length + 5 (four address bytes plus checksum),
            // the address high byte first, the data, then the ones' complement of the low byte of
            // the sum; 16 data bytes give a count of 0x15.
            Func<int, byte[], string> record = (address, data) =>
            {
                byte[] bytes = new[] { (byte)(data.Length + 5), (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address }.Concat(data).ToArray();
                return "S3" + BitConverter.ToString(bytes.Concat(new[] { (byte)~bytes.Sum(b => b) }).ToArray()).Replace("-", "");
            };
            // The StandIn is started with a type code and the 9800i database file, and must be
            // identified as a 9800i.
            SerialLinkTests.Connected("--type-code 55 --xml " + Path.Combine(TestSupport.RepoRoot, "src", "Database", "Mgl9800i", "980001.xml"), (scanner, mdi) =>
            {
                Assert.Equal("9800i", ScannerIdentifier.LastScannerInformation.ScannerType);
                // The flash and the number of port messages are saved, so the two refusals can be
                // shown to change neither.
                string flash = scanner.State["flash"];
                int sent = mdi.GetAutoBuffer().GetMessages().Count();
                // An empty file and a file whose only line is not a valid record are both refused
                // before anything is sent.
                foreach (string text in new[] { "", "S3 no record\n" })
                {
                    File.WriteAllText(s37, text);
                    Assert.Equal(new[] { "Invalid Firmware File: The firmware file " + s37 + " is missing or is not a valid firmware file. The scanner was not changed." },
                        SerialLinkTests.Click(mdi, "updateScannerToolStripMenuItem", f => Choosing(f, s37)));
                }
                Assert.Equal(flash, scanner.State["flash"]);
                Assert.Equal(sent, mdi.GetAutoBuffer().GetMessages().Count());

                using (DataSaver d = new DataSaver())
                {
                    // The verbose setting appends the counts of records sent and of each kind of
                    // answer to the final message.
                    d.SetBool("VerboseFirmwareInstall", true);
                }
                // A header, two 16-byte data records at 0x4000 and 0x4010 and a closing record: 4
                // sent, all ACKed, and the flash holds the first 32 image bytes.
                File.WriteAllLines(s37, new[] { "S00600004844521B", record(0x4000, image.Take(16).ToArray()), record(0x4010, image.Skip(16).Take(16).ToArray()), "S70500004000BA" });
                Assert.Equal(new[] { Updated + "\n4 records sent, 4 answered: 4 ACK, 0 BEL, 0 NAK, 0 CAN." },
                    SerialLinkTests.Click(mdi, "updateScannerToolStripMenuItem", f => Choosing(f, s37)));
                Assert.Equal(BitConverter.ToString(image.Take(32).ToArray()).Replace("-", ""), scanner.State["flash"]);

                // A single record at address 0 is NAKed; the failure message replaces Updated, and
                // the scanner stays connected.
                File.WriteAllLines(s37, new[] { record(0, image.Take(16).ToArray()) });
                Assert.Equal(new[] { "Firmware Update: The firmware update failed. See the log for details.\n1 records sent, 1 answered: 0 ACK, 0 BEL, 1 NAK, 0 CAN." },
                    SerialLinkTests.Click(mdi, "updateScannerToolStripMenuItem", f => Choosing(f, s37)));
                Assert.True(mdi.Scanner.IsConnected);
            });
        }

        [Fact]
        public void MissingOrBlankFirmwareFileIsRefusedAndTheScannerLeftAsItWas()
        {
            SerialLinkTests.Connected("", (scanner, mdi) =>
            {
                // Each state entry turns into "[key, value]", so the joined text changes if any
                // key or value changes.
                string before = string.Join("\n", scanner.State);
                int sent = mdi.GetAutoBuffer().GetMessages().Count();
                // A file of only 0xFF bytes is treated like the missing file named first, whose
                // ".missing" path is never created.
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
