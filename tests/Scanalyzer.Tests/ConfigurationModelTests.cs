/*
 * Exercises the scanner configuration model built from the sample database: which tags and
 * interfaces a product type and its scale option yield, how value rules refuse bad input and log
 * why, and that a .tex file written and read back keeps every interface's values. It also covers
 * how a block overlay groups interfaces and how a raw block read splits into tags. Each test gets
 * its ScannerFiles from Open, which fills a constructor-less SelectScannerConfig by reflection and
 * hands it to CEZFileManager.BuildScannerFiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// The configuration model over the sample database: tag filtering, value rules, the .tex
    /// round trip and the tags of a configuration-block read.
    /// </summary>
    public class ConfigurationModelTests
    {
        /// <summary>
        /// Loads the sample database for a type as the config-only path does
        /// (CEZFileManager.BuildScannerFiles), with the type picked in a SelectScannerConfig.
        /// </summary>
        private static ScannerFiles Open(string type, bool scale)
        {
            // Settings are reset first, so each load starts from the same stored settings whatever
            // an earlier test left behind.
            TestSupport.ResetSettings();
            // GetUninitializedObject creates the form without running its constructor, so no
            // window or controls are built; the three fields set below are the only ones given
            // values.
            SelectScannerConfig ssc = (SelectScannerConfig)FormatterServices.GetUninitializedObject(typeof(SelectScannerConfig));
            // The constructor never ran, so the finalizer is suppressed rather than left to run on
            // a half-built Form.
            GC.SuppressFinalize(ssc);
            // The setter looks up a private instance field by name; a misspelt name makes GetField
            // return null, and SetValue then throws NullReferenceException.
            Action<string, object> set = (n, v) => typeof(SelectScannerConfig).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ssc, v);
            set("Types_Box", new ComboBox { Items = { type }, SelectedIndex = 0 });
            set("Version_Box", new ComboBox { Items = { "830001" }, SelectedIndex = 0 });
            set("HasScale", new CheckBox { Checked = scale });
            // Every call uses version 830001; only the type and the scale flag vary between tests.
            return new CEZFileManager().BuildScannerFiles(ssc, null);
        }

        /// <summary>
        /// The 8300 without scale must lack tags 0x0600, 0x0300 and 0x0400, while the 8400 with
        /// scale must have 0x0600 and 0x0300.
        /// </summary>
        [Fact]
        public void ProductMaskAndScaleChooseTheTags()
        {
            ScannerFiles plain = Open("8300", false);
            // The EVT file is read as INI data, with a Modules section whose key 0A gives Scale.
            Assert.Equal("Scale", plain.EVTFile["Modules"]["0A"]);
            // A line before the first section belongs to no section.
            Assert.Equal("Scale", new INIClass(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("Event texts\n[Modules]\n0A=Scale\n")))["Modules"]["0A"]);
            Assert.NotNull(plain.Picture);
            Assert.Contains("QX7F-2MPL-9RZC-T4VB-K8WD", RevokedSecurityKeysReader.RevokedKeys);
            ConfigurationItemManager cim = plain.ScannerConfiguration;
            Assert.Contains((ushort)0x0102, cim.TagItems.Keys);
            Assert.DoesNotContain((ushort)0x0600, cim.TagItems.Keys);   // 8400 and 8500 only
            Assert.DoesNotContain((ushort)0x0300, cim.TagItems.Keys);   // scale tag
            Assert.DoesNotContain((ushort)0x0400, cim.TagItems.Keys);   // action
            // The interface IDs are sorted before comparing, so the test does not depend on
            // dictionary order.
            Assert.Equal(new ushort[] { 1, 3, 0x12, 0x13 }, cim.InterfaceToNames.Keys.OrderBy(k => k));
            Assert.DoesNotContain((ushort)0x0203, cim.GetTags(0x13));   // baud rate: RS232 interfaces only
            // Defaults are held per interface: tag 0x0102 reads 3 on 0x13 and 5 on 0x01, so
            // CurrentInterface must be set before the indexer is read.
            ConfigurationContainer defaults = cim.GetDefaultConfiguration();
            defaults.CurrentInterface = 0x13;
            Assert.Equal(new byte[] { 3 }, defaults[0x0102].Value);
            defaults.CurrentInterface = 0x01;
            Assert.Equal(new byte[] { 5 }, defaults[0x0102].Value);

            ConfigurationItemManager scale = Open("8400", true).ScannerConfiguration;
            Assert.Contains((ushort)0x0600, scale.TagItems.Keys);
            Assert.Contains((ushort)0x0300, scale.TagItems.Keys);
            // The scale tag is expected to be marked AccessSealed on the 8400 with scale.
            Assert.True(scale.TagItems[0x0300].AccessSealed);
        }

        [Fact]
        public void ValuesOutsideTheRulesAreRefusedWithTheReason()
        {
            ConfigurationItemManager cim = Open("8300", false).ScannerConfiguration;
            List<string> logged = new List<string>();
            // The private static Log of TagItemDetails is fetched by reflection, so the test can
            // subscribe to its _Log event and capture each refusal message.
            Logger log = (Logger)typeof(TagItemDetails).GetField("Log", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Logger.Log_event listen = (name, message) => logged.Add(message);
            log._Log += listen;
            // The finally block removes the handler; the Logger is static, so a leftover handler
            // would keep collecting messages during later tests.
            try
            {
                TagItemDetails volume = cim.TagItems[0x0102];
                // 9 is the top of the 0..9 range and is accepted, while 10, one past it, is
                // refused with the range in the message.
                Assert.True(volume.ValidateTagItem(new TagContainer(0x0102, new byte[] { 9 }), false, true));
                Assert.False(volume.ValidateTagItem(new TagContainer(0x0102, new byte[] { 10 }), false, true));
                Assert.EndsWith("CI_BEEP_VOLUME: 10 is outside 0..9", logged.Last());
                // A two-byte value for the same tag is refused as well; its message is not
                // checked.
                Assert.False(volume.ValidateTagItem(new TagContainer(0x0102, new byte[] { 0, 5 }), false, true));
                TagItemDetails baud = cim.TagItems[0x0203];
                Assert.True(baud.ValidateTagItem(new TagContainer(0x0203, new byte[] { 3 }), false, true));
                // 3 is one of the listed baud values and 7 is not; the message shows the value as
                // two hex digits, 07.
                Assert.False(baud.ValidateTagItem(new TagContainer(0x0203, new byte[] { 7 }), false, true));
                Assert.EndsWith("CI_BAUD_RATE: 07 is not one of its values", logged.Last());
            }
            finally
            {
                log._Log -= listen;
            }
        }

        [Fact]
        public void TexFileKeepsTheValuesOfEveryInterface()
        {
            ConfigOnlyScanner sa = new ConfigOnlyScanner(Open("8300", false));
            ((ScannerAbstraction)sa).LoadScanner();
            ConfigurationContainer cc = sa.GetDefaultConfig();
            // Each interface gets its own value of index + 6: 0x01→6, 0x03→7, 0x12→8, 0x13→9, all
            // inside the 0..9 volume range; the last loop expects the same mapping back.
            ushort[] infs = { 0x01, 0x03, 0x12, 0x13 };
            foreach (ushort inf in infs)
            {
                cc.CurrentInterface = inf;
                cc[0x0102] = new TagContainer(0x0102, new byte[] { (byte)(Array.IndexOf(infs, inf) + 6) });
            }
            cc.Notes.Add("For line 7");
            // Five characters of script are padded with line feeds to eight.
            cc.ULE = ConfigurationULE.LoadFromFile("BEEP\r", ULEVersion.ULEVersion1);
            // The file name is fixed, so each run overwrites the previous file in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), "roundtrip.tex");
            // Committed to the factory area: an advanced user's choice.
            MasterMDI.AdvancedUser = true;
            // The file is read straight after MakeConfig, so the writer's content must be on disk
            // by the time MakeConfig returns.
            new ConfigurationFileWriter(new ConfigWriterDetails
            {
                _Config = cc, File = new StreamWriter(path), FinalInterface = 1, DoRestore = true,
                MasterRestore = false, ConfigID = "ROUNDTRIP", Customer = "Tests", AddComments = true,
                CommitToFactory = true
            }).MakeConfig();
            // AdvancedUser is static, so it is cleared again straight after writing to keep it
            // from reaching other tests.
            MasterMDI.AdvancedUser = false;
            Assert.Contains(File.ReadAllLines(path), l => l.StartsWith("7FF201"));

            // The reader type, its LoadAfile method and its FileConfig field are all looked up by
            // name, so renaming any of them breaks this test only at run time.
            Type readerType = typeof(MasterMDI).Assembly.GetType("Scanalyzer.ConfigurationFileReader");
            object reader = Activator.CreateInstance(readerType, sa);
            bool loaded = false;
            // Answering runs the load and passes each form shown to the callback, which fills it
            // in and names the button to press; here the editable combo box takes the path and
            // Open is chosen.
            TestSupport.Answering(f =>
            {
                foreach (ComboBox box in TestSupport.AllControls(f).OfType<ComboBox>().Where(b => b.DropDownStyle == ComboBoxStyle.DropDown))
                {
                    box.Text = path;
                }
                return "Open";
            }, () => loaded = (bool)readerType.GetMethod("LoadAfile").Invoke(reader, null));
            Assert.True(loaded);
            ConfigurationContainer read = (ConfigurationContainer)readerType.GetField("FileConfig").GetValue(reader);
            Assert.Equal(new[] { "For line 7" }, read.Notes);
            // Factory follows CommitToFactory; the User flag is expected to be set as well.
            Assert.True(read.Factory);
            Assert.True(read.User);
            Assert.Equal("BEEP\r\n\n\n", read.ULE.ULEText);

            // After the whole read configuration is applied, each interface is selected in turn
            // and must show its own value, not only that of FinalInterface 1.
            sa.SetFullConfig(read);
            foreach (ushort inf in infs)
            {
                sa.SetCurrentInterface(new InterfaceDescriptor { InterfaceID = inf });
                Assert.Equal(new byte[] { (byte)(Array.IndexOf(infs, inf) + 6) }, sa.GetFullConfig().Active[0x0102].Value);
            }
        }

        [Fact]
        public void InterfacesReportedOnOneBlockShareIt()
        {
            ConfigurationItemManager cim = Open("8300", false).ScannerConfiguration;
            // All four valid; the two RS232 interfaces on block 1, the two USB interfaces on block 2.
            byte[] valid = { 0x02, 13, 0, 0x01, 1, 0, 0x03, 1, 0, 0x12, 1, 0, 0x13, 1, 0 };
            byte[] blocks = { 0x02, 9, 0x01, 1, 0x03, 1, 0x12, 2, 0x13, 2, 0 };
            cim.SetBlockOverlay(new TestPortCommandsNameSpace.ReadInterfaceAndBlockInformationResponse(new ByteMessage(valid)),
                new TestPortCommandsNameSpace.ReadValidIFTypesAndConfigBlocksResponse(new ByteMessage(blocks)));
            // Once both responses are given, the overlay is complete and two distinct blocks give
            // two entries.
            Assert.True(cim.IsBlockOverlayComplete);
            Assert.Equal(2, cim.BlockInterfaces().Count);
            // Interfaces reported on the same block translate to the same value.
            Assert.Equal(cim.TranslateInterface(0x01), cim.TranslateInterface(0x03));
            Assert.Equal(cim.TranslateInterface(0x12), cim.TranslateInterface(0x13));
        }

        [Fact]
        public void BlockReadGivesOneTagPerRecord()
        {
            // Each record is a two-byte tag, a length byte, then that many value bytes: 01 02 | 1
            // | 05 gives "0102: 05", and 00 01 | 2 | 00 13 gives "0001: 0013"; the trailing FF
            // bytes yield no tag.
            List<TagContainer> tags = TagItemDetails.MakeTagsFromBlockRead(new List<byte> { 0x01, 0x02, 1, 0x05, 0x00, 0x01, 2, 0x00, 0x13, 0xFF, 0xFF, 0xFF });
            Assert.Equal(new[] { "0102: 05", "0001: 0013" }, tags.Select(t => t.ToString()));
        }
    }
}
