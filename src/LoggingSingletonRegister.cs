using System;
using System.Collections.Generic;
using System.IO;

namespace Scanalyzer
{
    /// <summary>
    /// Receives the messages of every Logger: keeps them since the last Clear for the viewers,
    /// passes each one on to live listeners and writes it to the log file while loaded.
    /// </summary>
    public class LoggingSingletonRegister
    {
        /// <summary>
        /// Raised with each new line, on the thread that logged it.
        /// </summary>
        public event Action<string> MessageLogged;

        private static LoggingSingletonRegister register = new LoggingSingletonRegister();
        private List<string> messages = new List<string>();
        private StreamWriter file;

        /// <summary>
        /// Only the logger holds a reference (to the register's handler), so short-lived loggers
        /// are collected as usual.
        /// </summary>
        public static void RegisterLogger(Logger logger)
        {
            logger._Log += register.Write;
            logger._Event += register.Write;
            logger._Error += register.Write;
        }

        public static LoggingSingletonRegister GetLoggingSingletonRegister()
        {
            return register;
        }

        /// <summary>
        /// The "LogFile" setting, or Log.log in the user's application data folder under the same
        /// path as the settings.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                using (DataSaver ds = new DataSaver("FileBase"))
                {
                    string path = ds.GetString("LogFile", "");
                    return path != "" ? path : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velrara", "Scanalyzer", "Log.log");
                }
            }
        }

        private void Write(string name, string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + name + " " + message;
            lock (this)
            {
                messages.Add(line);
                if (file != null)
                {
                    file.WriteLine(line);
                }
                if (MessageLogged != null)
                {
                    MessageLogged(line);
                }
            }
        }

        /// <summary>
        /// The lines logged since the last Clear.
        /// </summary>
        public List<string> GetMessages()
        {
            lock (this)
            {
                return new List<string>(messages);
            }
        }

        /// <summary>
        /// Forgets the lines kept for the viewers; the loggers stay attached.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                messages.Clear();
            }
        }

        /// <summary>
        /// Closes the log file, so it can be read whole; lines are still kept and passed on.
        /// </summary>
        public static void Unload()
        {
            lock (register)
            {
                if (register.file != null)
                {
                    register.file.Close();
                    register.file = null;
                }
            }
        }

        /// <summary>
        /// Opens the log file for appending.
        /// </summary>
        public static void Load()
        {
            lock (register)
            {
                if (register.file == null)
                {
                    string path = LogFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    register.file = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                    register.file.AutoFlush = true;
                }
            }
        }
    }
}
