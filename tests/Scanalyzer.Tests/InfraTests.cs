/*
 * Covers start-up infrastructure: the error-report zip with the security key masked, the log and
 * port-message viewers, the debug logging console, and clearing the logging register. It also
 * checks that a moved database file is asked for again and that start-up ends when none is chosen.
 * The last two tests cover how the settings form and the key check refuse secure status. Most
 * tests reset stored settings first and construct windows inside TestSupport.Answering, so any
 * dialog raised during construction is answered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Scanalyzer.Application_Forms;
using Scanalyzer.Base_Generics;
using Xunit;

namespace Scanalyzer.Tests
{
    /// <summary>
    /// Start-up infrastructure: error report, log and port viewers, logging register, key check.
    /// </summary>
    public class InfraTests
    {
        /// <summary>
        /// The window is built inside Answering, so start-up dialogs are answered with OK.
        /// </summary>
        private static MasterMDI NewMasterMDI()
        {
            MasterMDI m = null;
            TestSupport.Answering(f => "OK", () => m = new MasterMDI());
            return m;
        }

        private static string TextOf(Form f)
        {
            // Single throws unless the form holds exactly one TextBox.
            return TestSupport.AllControls(f).OfType<TextBox>().Single().Text;
        }

        private static Control Find(Form f, string name)
        {
            return TestSupport.AllControls(f).Single(c => c.Name == name);
        }

        [Fact]
        public void SendErrorReportZipsTheLogWithTheKeyMasked()
        {
            TestSupport.ResetSettings();
            // A fresh directory for each run means the single zip found later can only come from
            // this run.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            using (DataSaver d = new DataSaver("FileBase"))
            {
                d.SetString("LogFile", Path.Combine(dir, "Log.log"));
            }
            // The typed key must appear in the report only masked.
            SecurityHandler.SecurityKeyTextValueInRegistry = "TYPED-NOT-A-KEY";
            // The register is reloaded so it writes to the LogFile just set, and it is unloaded
            // again before the report is built.
            LoggingSingletonRegister.Unload();
            LoggingSingletonRegister.Load();
            new Logger("InfraTests").Event("report marker");
            LoggingSingletonRegister.Unload();

            // Exactly one message is expected, and it must name the zip path.
            List<string> seen = TestSupport.Answering(f => "OK", Program.SendErrorReport);

            string zip = Directory.GetFiles(dir, "*.zip").Single();
            Assert.Contains(zip, seen.Single());
            using (ZipFile z = new ZipFile(zip))
            {
                string all = string.Join("\n", z.Cast<ZipEntry>().Select(e => new StreamReader(z.GetInputStream(e)).ReadToEnd()));
                // Logged lines carry the logger name, the calling method, the level and the text.
                Assert.Contains("InfraTests SendErrorReportZipsTheLogWithTheKeyMasked->Event: report marker", all);
                Assert.Contains("SecurityKey = ********", all);
                Assert.DoesNotContain("TYPED-NOT-A-KEY", all);
            }
        }

        [Fact]
        public void LogViewerShowsTheLogButItsMenuNeedsSecureStatus()
        {
            new Logger("InfraTests").Error("viewer marker");
            using (LogViewerWindow w = new LogViewerWindow())
            {
                w.Show();
                // The state is set before the text is read, and closing the window must clear it
                // again.
                w.setLogViewerLogWindow_State(true);
                Assert.Contains("ERROR: viewer marker", TextOf(w));
                w.Close();
                Assert.False(w.getLogViewerLogWindow_State());
            }

            TestSupport.ResetSettings();
            using (DataSaver d = new DataSaver())
            {
                d.SetBool("EnableDebugMode", true);
            }
            // Set in-process only: the key check at start-up must take it away again.
            SecurityHandler.userHasSecureStatus = true;
            using (MasterMDI m = NewMasterMDI())
            {
                FieldInfo item = typeof(MasterMDI).GetField("logViewerToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance);
                // Debug mode is on, yet the log viewer item stays unavailable because start-up
                // removed the secure status.
                Assert.False(((ToolStripItem)item.GetValue(m)).Available);
            }
        }

        [Fact]
        public void PortCommsViewerShowsThePortMessages()
        {
            TestSupport.ResetSettings();
            using (MasterMDI m = NewMasterMDI())
            using (PortManagerLogWindow w = new PortManagerLogWindow())
            {
                // The first entry is added before Show and must be there on opening; the second
                // arrives later, so the loop pumps messages for up to three seconds.
                m.GetAutoBuffer().Add("12:00:01.123 TX: 01 03 00 1B E1");
                w.Show();
                Assert.True(w.getPortManagerLogWindow_State());
                Assert.Contains("12:00:01.123 TX: 01 03 00 1B E1", TextOf(w));
                m.GetAutoBuffer().Add("12:00:01.180 RX: 02 03 00 1B 00 E2");
                DateTime end = DateTime.Now.AddSeconds(3);
                while (!TextOf(w).Contains("RX: 02 03") && DateTime.Now < end)
                {
                    Application.DoEvents();
                }
                Assert.Contains("12:00:01.180 RX: 02 03 00 1B 00 E2", TextOf(w));
                w.Close();
                Assert.False(w.getPortManagerLogWindow_State());
            }
        }

        [Fact]
        public void DebugLoggingConsoleReceivesNewMessages()
        {
            using (LoggingConsole c = new LoggingConsole())
            {
                c.Show();
                new Logger("InfraTests").Log("console marker");
                // DoEvents lets the console take in the new message before its text is read.
                Application.DoEvents();
                Assert.Contains("InfraTests DebugLoggingConsoleReceivesNewMessages->Log: console marker", TextOf(c));
            }
        }

        [Fact]
        public void ClearForgetsTheHistoryButKeepsTheLoggersAttached()
        {
            Logger log = new Logger("InfraTests");
            LoggingSingletonRegister register = LoggingSingletonRegister.GetLoggingSingletonRegister();
            log.Log("before clear");
            // Clear drops the stored history, but the logger stays attached and its next message
            // is recorded.
            register.Clear();
            log.Log("after clear");
            List<string> messages = register.GetMessages();
            Assert.DoesNotContain(messages, l => l.Contains("before clear"));
            Assert.Contains(messages, l => l.Contains("after clear"));
        }

        [Fact]
        public void StartAsksAgainForAMovedDatabaseAndEndsWhenThereIsNone()
        {
            TestSupport.ResetSettings();
            string moved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".CEZ");
            using (DataSaver d = new DataSaver("FileBase"))
            {
                d.SetString("CEZ", moved);
            }
            MasterMDI m = null;
            TestSupport.Answering(f =>
            {
                // The start-up file dialog gets the sample database and Open; the stored path is
                // then expected to point at it.
                TestSupport.AllControls(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = TestSupport.SampleCez;
                return "Open";
            }, () => m = new MasterMDI());
            using (m)
            using (DataSaver d = new DataSaver("FileBase"))
            {
                Assert.Equal(TestSupport.SampleCez, d.GetString("CEZ", ""));
                Assert.NotEmpty(m.FileManager.GetFilesByType("8300", ".xml"));
                // The moved path is stored again, so the child process meets the same missing
                // file.
                d.SetString("CEZ", moved);
            }

            // Asked again and cancelled: the message, then the program ends before its window opens.
            string script = Path.GetTempFileName();
            // The script prints each form's title and answers OK; "went on" is printed only if the
            // constructor returns.
            File.WriteAllText(script, "Scanalyzer.Tests.TestSupport.Answering(f => { System.Console.WriteLine(f.Text); return \"OK\"; }, () => new Scanalyzer.MasterMDI());\nSystem.Console.Write(\"went on\");\n");
            string bin = Path.GetDirectoryName(TestSupport.SampleCez);
            // The Mono csharp tool runs the script with the program and test assemblies
            // referenced, and MONO_PATH lets it resolve them from the same folder.
            ProcessStartInfo start = new ProcessStartInfo("csharp", string.Format("-r:{0}/Scanalyzer.exe -r:{0}/Scanalyzer.Tests.dll {1}", bin, script));
            start.EnvironmentVariables["MONO_PATH"] = bin;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process p = Process.Start(start))
            {
                // Standard input is closed, so the tool does not wait for more input.
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                // Expected output is the Open dialog title, then the message titled with the moved
                // path, and no "went on"; the process exits with code 0.
                Assert.Equal(new[] { "Open", moved }, output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void SettingsRefuseATypedKey()
        {
            TestSupport.ResetSettings();
            using (DataSaver d = new DataSaver())
            {
                d.SetBool("AdvancedUser", true);
            }
            ScanalyzerConfiguration sc = null;
            TestSupport.Answering(f => "OK", () => { sc = new ScanalyzerConfiguration(); sc.Show(); });
            using (sc)
            {
                // Typing a key stores its text, but secure status and the stored level stay off,
                // and the debug and secure check boxes stay hidden.
                Find(sc, "SecurityKeyValue").Text = "TYPED-NOT-A-KEY";
                Assert.Equal("TYPED-NOT-A-KEY", SecurityHandler.SecurityKeyTextValueInRegistry);
                Assert.False(SecurityHandler.userHasSecureStatus);
                Assert.False(SecurityHandler.SecurityLevelInRegistry);
                Assert.True(Find(sc, "SecurityKeyValue").Visible);
                Assert.False(Find(sc, "DebugMode").Visible);
                Assert.False(Find(sc, "SecureUserCheckbox").Visible);
            }
        }

        [Fact]
        public void RevokedKeyAndHandEditedLevelGiveNoSecureStatus()
        {
            TestSupport.ResetSettings();
            SecurityHandler.SecurityKeyTextValueInRegistry = "REVOKED-0001";
            SecurityHandler.SecurityLevelInRegistry = true;
            // Building the reader from this XML adds its key to the static RevokedKeys, which the
            // finally block removes for later tests.
            new RevokedSecurityKeysReader(new MemoryStream(Encoding.UTF8.GetBytes("<keys><key>REVOKED-0001</key></keys>")));
            SecurityHandler.userHasSecureStatus = true;
            try
            {
                // The check fails for a revoked key and also clears both the in-process secure
                // status and the stored level.
                Assert.False(SecurityHandler.IsValidKey());
                Assert.False(SecurityHandler.userHasSecureStatus);
                Assert.False(SecurityHandler.SecurityLevelInRegistry);
            }
            finally
            {
                RevokedSecurityKeysReader.RevokedKeys.Remove("REVOKED-0001");
            }
        }
    }
}
