/*
 * Opens an encrypted scanner database archive when constructed and serves its entries to the rest
 * of the program. The constructor finds the archive path, asking the user if needed, and Load_File
 * decrypts the whole file into memory and opens it as a zip, ending the process if either step
 * fails. getFiles, GetFilesByType and GetFile all enumerate that zip, so it must be open before
 * any lookup runs. BuildScannerFiles ties the lookups together: it loads a configuration XML, a
 * picture, an event file and a revoked-key list for one scanner, with a fallback for each missing
 * file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using Scanalyzer.Base_Generics;

namespace Scanalyzer
{
    public class CEZFileManager
    {
        /// <summary>
        /// Archive opened by Load_File over the decrypted bytes; every lookup method enumerates it.
        /// </summary>
        private ZipFile zif;
        Logger _log;
        private readonly Regex last_numbers = new Regex("(\\d+)$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Holds the message of the most recent exception caught in BuildScannerFiles; it starts as
        /// OK and nothing shown resets it.
        /// </summary>
        private string _status = "OK";

        public CEZFileManager()
        {
            _log = new Logger(this);
            using (DataSaver ds = new DataSaver("FileBase"))
            {                
                // The path remembered in the FileBase store is used when it points at an existing
                // file; otherwise the user picks one and the choice is saved for the next run. If
                // the dialog is cancelled, the stale path goes to Load_File, which then ends the
                // process.
                string p = ds.GetString("CEZ", "");
                if (!File.Exists(p))
                {
                    //Get CEZ and load it.
                    using (OpenFileDialog f = new OpenFileDialog())
                    {
                        f.Filter = "Scanalyzer Database (.CEZ) |*.CEZ";
                        f.InitialDirectory = Directory.GetCurrentDirectory();
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            p = f.FileName;
                            ds.SetString("CEZ", p);
                        }
                    }
                }
                Load_File(p);
            }
        }

        /// <summary>
        /// Returns the entries from GetFilesByType, in the same order, with the folder part and the
        /// last extension removed; for example "DIR/3.1.xml" becomes "3.1".
        /// </summary>
        public List<string> GetFileNamesByType(String scannerType, String fileType)
        {
            List<string> fullList = this.GetFilesByType(scannerType, fileType);
            List<String> fileNames = new List<string>();
            foreach (String item in fullList)
            {
                int slash = -1;
                String name = item;
                if (name.Contains("\\"))
                {
                    slash = name.LastIndexOf('\\');
                    name = name.Remove(0, slash + 1);
                }
                if (name.Contains("/"))
                {
                    slash = name.LastIndexOf('/');
                    name = name.Remove(0, slash + 1);
                }
                if (name.Contains("."))
                {
                    slash = name.LastIndexOf('.');
                    name = name.Remove(slash, name.Length - slash);
                }
                fileNames.Add(name);
            }
            return fileNames;
        }

        //filters files by scanner type.
        public List<string> GetFilesByType(String scannerType, String fileType)
        {
            // Only entries directly inside the scanner's folder are considered, and the suffix
            // test ignores case.
            string dir = ScannerInformation.getMCFNameFromType(scannerType);
            List<String> fileNames = getFiles(dir);
            List<string> retList = new List<string>();
            String upper = fileType.ToUpper();
            foreach (String item in fileNames)
                if (item.ToUpper().EndsWith(upper))
                {
                    retList.Add(item);
                }
            // Sorting and then reversing gives descending string order, and BuildScannerFiles
            // takes element 0 as its preferred fallback. Because the order is by string, "9.xml"
            // comes before "10.xml".
            retList.Sort();
            retList.Reverse();
            return retList;
        }

        //Gets File from CEZ
        public Stream GetFile(String file_name)
        {
            ZipEntry z = null;
            // An exact name match wins at once. Otherwise the first entry whose name contains the
            // requested name, ignoring case, is kept while the scan goes on in case an exact match
            // appears later.
            foreach (ZipEntry ze in zif)
            {
                if(ze.IsFile)
                {
                    if(ze.Name == file_name)
                    {
                        z = ze;
                        break;
                    }

                    if (z == null && ze.Name.ToUpper().Contains(file_name.ToUpper()))
                    {
                        z = ze;
                    }
                }
            }

            if (z == null)
            {
                // Callers treat null as "not found" and switch to a fallback file.
                return null;
            }
            // The entry is copied into memory, so the returned stream stays readable after the zip
            // input stream is closed and belongs to the caller.
            List<Byte> bytes = new List<byte>();
            using (Stream e = zif.GetInputStream(z))
            {
                Int32 b = -1;
                do
                {
                    b = e.ReadByte();
                    if (b != -1)
                        bytes.Add((Byte)b);
                } while (b != -1);
                e.Close();
            }
            MemoryStream ms = new MemoryStream(bytes.ToArray());
            bytes.Clear();
            return ms;
        }

        public ScannerFiles BuildScannerFiles(SelectScannerConfig ssc,ScannerInformation si)
        {
            ScannerFiles scans = null;
            //load xml file:
            scans = new ScannerFiles();
            scans.ScannerSelect = ssc;            
            Stream xmlData = null;
            Stream event_data = null;
            Stream pfData = null;
            Stream _revoked_key_xml = null;
            String savedScannerType = ssc.Type_String;
            String _dir_ = ScannerInformation.getMCFNameFromType(savedScannerType);//Directory selected based on class name
            // The preferred XML is named after the configuration's version inside the scanner
            // folder, for example folder/3.1.xml.
            String xml_file_to_load = _dir_ + "/" + ssc.Version_String + ".xml";
            try
            {
                xmlData = GetFile(xml_file_to_load);                
                _log.Event("Loaded xml: {0}", xml_file_to_load);
            }
            catch (Exception e)
            {
                _status = e.Message;
                _log.Error("Unable to load correct xml file: {0} \r\nException Message: {1}", xml_file_to_load, _status);
            }
            // This branch is reached when the lookup found nothing or threw; the XML that sorts
            // highest in the folder is used instead.
            if (xmlData == null)
            {
                //Select the nearest version
                string s = xml_file_to_load.Clone().ToString();
                List<String> fileList = this.GetFilesByType(savedScannerType, ".xml");
                fileList.Sort();
                fileList.Reverse();
                xml_file_to_load = fileList[0];
                xmlData = GetFile(xml_file_to_load);
                _log.Event("Loading XML file : {0}, instead of XML file {1}", xml_file_to_load, s);
            }
            //Get image Image file from CEZ
            String _image_file_to_load = _dir_ + "/" + savedScannerType + ".jpg";
            
            String _event_file_to_load;
            try
            {
                pfData = GetFile(_image_file_to_load);                 
                _log.Event("Loaded image file: {0}", _image_file_to_load);
            }
            catch (Exception e)
            {
                _status = e.Message;
                _log.Error("Unable to load correct image file: {0} \r\nException Message: {1}", _image_file_to_load, _status);
            }
            if (pfData == null)
            {
                String s = "unknown.jpg";
                // GetFile also accepts substring matches, so this picks the first entry whose name
                // contains unknown.jpg.
                pfData = GetFile(s);
                _log.Event("Loading Image File: {0}, instead of Image File: {1} ",s, _image_file_to_load);
            }
            _event_file_to_load = "";
            if (si != null)
            {
                _event_file_to_load = _dir_ + "/" + si.AppCodeVersion + ".evt";
                try
                {
                    event_data = GetFile(_event_file_to_load);
                    _log.Event("Loaded event file: {0}", _event_file_to_load);
                }
                catch (Exception e)
                {
                _status = e.Message;
                _log.Error("Unable to load correct event file: {0} \r\nException Message: {1}", _event_file_to_load, _status);
                }
            }
                        
            // With no matching event file, entries beginning with DR or 6 in the scanner folder
            // are preferred, highest-sorting first. Otherwise the first event file of the already
            // descending list is taken.
            if (event_data == null)
            {
                List<string> files = this.GetFilesByType(savedScannerType, ".evt");
                List<string> evt_starts_with_DR = new List<string>();
                string Prefix = _dir_ + "/DR";
                foreach (string s in files)
                {
                    if (s.StartsWith(Prefix) || s.StartsWith(_dir_ + "/6"))
                    {
                        evt_starts_with_DR.Add(s);
                    }
                }
                evt_starts_with_DR.Sort();
                evt_starts_with_DR.Reverse();
                if (evt_starts_with_DR.Count > 0)
                {
                    _event_file_to_load = evt_starts_with_DR[0];
                }
                else
                {
                    _event_file_to_load = files[0];
                }
                event_data = GetFile(_event_file_to_load);
                _log.Log("Loading EVT File: {0}", _event_file_to_load);
            }
            try
            {
                // The stream is still null at this point, so the revoked-key list is loaded on
                // every call. A missing entry is only logged before the stream goes to the reader,
                // and any exception here is recorded in _status.
                if (_revoked_key_xml == null)
                {
                    String file_name = "misc/00000.xml";
                    _revoked_key_xml = GetFile(file_name);
                    if (_revoked_key_xml == null)
                    {
                        _log.Error(" Search for xml file 0 returned null!");
                    }
                    scans.RevokedKeys = new RevokedSecurityKeysReader(_revoked_key_xml);
                    if (SecurityHandler.IsValidKey() == false)
                    {
                        _log.Log("User status is Basic or Advanced.");
                    }
                }
            }
            catch (Exception e)
            {
                _status = e.Message;
                _log.Error(" Unable to load xml file " + _status);
            }
            // The configuration, event data and picture are built from the streams before the
            // streams are closed below.
            scans.ScannerConfiguration = new ConfigurationItemManager(xmlData,xml_file_to_load,ssc);
            scans.EVTFile = new INIClass(event_data);
            // A copy, so that the picture does not need pfData, which is closed below.
            using (Bitmap picture = new Bitmap(pfData))
            {
                scans.Picture = new Bitmap(picture);
            }
            xmlData.Close();
            event_data.Close();
            pfData.Close();

            int first;
            // Each path is cut to the part after its last slash for the status message. With no
            // slash, LastIndexOf gives -1, so first is 0 and the whole name is kept.
            first = xml_file_to_load.LastIndexOf("/") + 1;
            string xmlfile = xml_file_to_load.Substring(first, xml_file_to_load.Length - first);
            first = _event_file_to_load.LastIndexOf("/") + 1;
            string evtfile = _event_file_to_load.Substring(first, _event_file_to_load.Length - first);
            first = _image_file_to_load.LastIndexOf("/") + 1;
            string pngfile = _image_file_to_load.Substring(first, _image_file_to_load.Length - first);
            
            MasterMDI.PostMessage(String.Format("Connected to {0}, with files {1}, {2}, {3}", ssc.Type_String, xmlfile, evtfile, pngfile));
            return scans;
        }

        private List<String> getFiles(String path)
        {
            //get the files in this path. Only the files and not subdirectories or dots are counted.
            List<String> folder = new List<string>();
            foreach (ZipEntry ze in zif)
            {
                if (ze.IsFile)
                {
                    String get_folder = "";
                    if (ze.Name.Contains("/")) 
                    {
                        int last = ze.Name.LastIndexOf('/');
                        get_folder = ze.Name.Substring(0, last);
                    }
                    if (get_folder == path){
                        folder.Add(ze.Name);
                    }
                }
            }
            return folder;
        }

        private void Load_File(String f)
        {
            MemoryStream ms = null;            
            // The extension test ignores case. The whole file is read and decrypted in memory
            // before the zip is opened over it.
            if (f.ToUpper().EndsWith(".CEZ") && File.Exists(f))
            {
                ms = new MemoryStream(EncryptDecrypter.DecryptFile(File.ReadAllBytes(f)));
            }
            else
            {
                MessageBox.Show("INVALID CEZ FILE.",f);
                // The process ends here, so a constructed manager always has an open archive.
                Environment.Exit(0);
            }
            try
            {
                zif = new ZipFile(ms);
                List<string> files = new List<string>();
                foreach(ZipEntry ze in zif)
                {
                    files.Add(ze.Name);
                }
                // The entry names are logged so the archive's contents can be checked.
                this._log.Log("Files Loaded into File System:",files,30,5);
            }
            catch(SystemException)
            {
                // A decrypted stream that is not a readable zip also ends the process.
                MessageBox.Show("CEZ File is invalid.");
                Environment.Exit(0);
            }
        }

        private static int RCompare(DateTime d1, DateTime d2)
        {
            // The arguments are swapped, so sorting with this comparer puts later dates first.
            return DateTime.Compare(d2, d1);
        }
    }
}
