/*
 * Lets the user pick a .tex file, then writes to it a configuration built from the connected
 * scanner's settings. The scanner's active settings are merged into its factory set, or into its
 * user set when there is no factory set. Only the differences from the scanner's master
 * configuration are written, through ConfigurationFileWriter. The chosen folder is remembered
 * between runs, and every outcome is reported in a top-most message box.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Scanalyzer.Base_Generics;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Scanalyzer.DialogBoxes;
using Scanalyzer.Properties;
using Scanalyzer.BootCommandsNameSpace;
using System.Data;

namespace Scanalyzer.Scripts
{
    public class CreateScannerDownloadFile
    {
        /// <summary>
        /// Win32 MB_TOPMOST flag, keeps the message box above other windows
        /// </summary>
        private const MessageBoxOptions TopMostOption = (MessageBoxOptions)DefinedValues.MB_TOPMOST;

        /// <summary>
        /// The scanner is fetched from the main window on every access, so it always reflects the
        /// scanner held there at call time.
        /// </summary>
        private ScannerAbstraction Scanner
        {
            get
            {
                return MasterMDI.GetMasterMDI.Scanner;
            }
        }

        private void MakeConfigFileFromScanner()
        {
            var scannerName = Environment.UserName;

            var dialog = new SaveFileDialog();

            using (var Settings = new DataSaver("FolderSaver"))
            {
                dialog.InitialDirectory = Settings.GetString("CREATE_AUTOMATIC_DOWNLOAD_FILE", System.IO.Directory.GetCurrentDirectory());
                dialog.Filter = "Config Files (.tex)|*.TEX";
                dialog.FileName = scannerName + ".tex";

                // On cancel, the using block still disposes Settings, and the remembered folder is
                // left unchanged.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                Settings.SetString("CREATE_AUTOMATIC_DOWNLOAD_FILE", Path.GetDirectoryName(dialog.FileName));
            }

            // The check ignores case, so a typed name with any other extension stops here without
            // writing a file.
            if (!dialog.FileName.ToUpper().EndsWith(".TEX"))
            {
                MessageBox.Show("File Does Not End with .TEX", "File Does Not End with .TEX", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, TopMostOption);
                return;
            }

            scannerName = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName);

            try
            {
                ComplexConfigContainer Config = Scanner.GetFullConfig();
                ConfigurationContainer MasterConfig = Scanner.GetMasterConfig();

                ConfigWriterDetails Configcontents = new ConfigWriterDetails();

                // When a factory set exists, the active values are merged into it before it is
                // compared with the master; otherwise the user set is used and the result is
                // committed to user.
                if (Config.Factory != null)
                {
                    Config.Factory.MergeOverwriteConfig(Config.Active);
                    Configcontents._Config = Config.Factory.GetDifferencesFrom(MasterConfig);
                }
                else
                {
                    Config.User.MergeOverwriteConfig(Config.Active);
                    Configcontents._Config = Config.User.GetDifferencesFrom(MasterConfig);
                    Configcontents.CommitToUser = true;
                }
                               
                Configcontents._Config.Factory = MasterMDI.AdvancedUser;
                Configcontents._Config.User = true;
                
                Configcontents.AddComments = false;
                Configcontents.CommitToFactory = MasterMDI.AdvancedUser;

                Configcontents.DoRestore = true;
                Configcontents.MasterRestore = true;

                // Users without secure status get a "C" prefix. The result is then cut to 10
                // characters, for example "StationAlpha1" becomes "StationAlp" for a secure user
                // or "CStationAl" otherwise, and that value also becomes the ConfigID.
                if (SecurityHandler.userHasSecureStatus)
                    Configcontents.Customer = scannerName;
                else
                    Configcontents.Customer = "C" + scannerName;

                if (Configcontents.Customer.Length > 10)
                    Configcontents.Customer = Configcontents.Customer.Substring(0, 10);

                Configcontents.ConfigID = Configcontents.Customer;
                Configcontents.FinalInterface = Config.Active.CurrentInterface;
                Configcontents._Config.ULE = Config.Active.ULE;
                Configcontents.File = new System.IO.StreamWriter(dialog.OpenFile());

                ConfigurationFileWriter Writer = new ConfigurationFileWriter(Configcontents);
                Writer.MakeConfig();

                MessageBox.Show("Successfully Created Configuration File.", "Configuration File Created", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, TopMostOption);
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                // Walks the InnerException chain outermost first, putting one message per line, so
                // any nested cause is shown in the dialog.
                while (ex != null)
                {
                    sb.AppendLine(ex.Message);
                    ex = ex.InnerException;
                }
               
                MessageBox.Show("Error during configuration Creation Process: " + sb.ToString(), "See Log for Details.", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, TopMostOption);
            }
        }

    }
}
