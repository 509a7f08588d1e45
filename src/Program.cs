using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Scanalyzer.Base_Generics;
using Scanalyzer.DialogBoxes;

namespace Scanalyzer
{
    /// <summary>
    /// Starts the program, and packs the error report.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            LoggingSingletonRegister.Load();
            // The splash closes itself after 2.5 s, before the main window (and any database
            // file dialog it opens) comes up.
            new SplashScreen().ShowDialog();
            Application.Run(new MasterMDI());
        }

        /// <summary>
        /// Zips the log file and the settings (key masked) beside the log file and tells the user
        /// where the report is. Runs while logging is unloaded, so the log file is closed.
        /// </summary>
        public static void SendErrorReport()
        {
            List<string> settings = new List<string>();
            LoggingSingletonRegister register = LoggingSingletonRegister.GetLoggingSingletonRegister();
            Action<string> collect = settings.Add;
            register.MessageLogged += collect;
            new RegistryPrinter().PrintRegistry();
            register.MessageLogged -= collect;

            string logFile = LoggingSingletonRegister.LogFilePath;
            string report = Path.Combine(Path.GetDirectoryName(logFile), "ScanalyzerReport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(report)))
            {
                if (File.Exists(logFile))
                {
                    AddToZip(zip, Path.GetFileName(logFile), File.ReadAllBytes(logFile));
                }
                AddToZip(zip, "Settings.txt", Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, settings)));
            }

            MessageBox.Show("The error report was saved as " + report + ". Please send it to ScanalyzerSupport@vendor.example.",
                "Scanalyzer Event Report", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
        }

        private static void AddToZip(ZipOutputStream zip, string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
        }
    }
}
