using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using System.Runtime.CompilerServices;

namespace Scanalyzer
{
    /// <summary>
    /// This class contains standard logging functionality.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Handlers receive the logger Name and a message that starts with the calling method name,
        /// then "-&gt;", then the kind tag.
        /// </summary>
        public delegate void Log_event(string name, string message);
        public event Log_event _Log;
        public event Log_event _Event;
        public event Log_event _Error;

        public string Name;

        /// <summary>
        /// store name and get reference to the logging event object, if any.
        /// </summary>
        /// <param name="name">a unique identifier for the container or class in which this logging object is being created</param>
        public Logger(string name)
        {
            this.Name = name;
            // Every instance is handed to the register when it is built, so listeners can attach
            // to its events there.
            LoggingSingletonRegister.RegisterLogger(this);
        }
        public Logger(object o)
        {
            // Uses the full type name of the owner as the logger name.
            this.Name = o.GetType().ToString();
            LoggingSingletonRegister.RegisterLogger(this);
        }

        /// <summary>
        /// fire the event handler for events if any, adding the current method name
        /// </summary>
        /// <param name="format">standard string format</param>
        /// <param name="args">parameters for the format</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Event(string format, params object[] args)
        {
            // Formatting is skipped when nobody listens. A bad format string only throws when a
            // handler is attached.
            if (_Event != null)
            {
                string temp = string.Format(format, args);
                this._Event(this.Name, GetCurrentMethod() + "Event: " + temp);
            }
        }
        /// <summary>
        /// fire the event handler for events if any, adding the current method name
        /// </summary>
        /// <param name="text">string information to record or transmit</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Event(string text)
        {
            if (_Event != null)
            {
                this._Event(this.Name, GetCurrentMethod() + "Event: " + text);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(string format, params object[] args)
        {
            if (_Log != null)
            {
                string temp = string.Format(format, args);
                this._Log(this.Name, GetCurrentMethod() + "Log: " + temp);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(string text)
        {
            if (_Log != null)
            {
                this._Log(this.Name, GetCurrentMethod() + "Log: " + text);
            }
        }

        /// <summary>
        /// formats a string with column text to make lists with different lengths more user-friendly
        /// </summary>
        /// <param name="text">the string to print above the columnized List</param>
        /// <param name="texts">the data to put into the columns.  Each item should be a string - numbers must be converted to string before being place in this list</param>
        /// <param name="column_width">the maximum length of all entries in the list it is recommended that this be the length of the longest item in texts</param>
        /// <param name="column_count">how many columns.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(string text, List<string> texts, int column_width, int column_count)
        {
            // A zero width or count would break the modulo and the row counting, so the call is
            // dropped without output.
            if (_Log != null && column_width != 0 && column_count != 0)
            {
                int i = 0;
                StringBuilder _string = new StringBuilder();
                _string.AppendLine(text);
                _string.AppendLine();
                foreach (string s in texts)
                {
                    // An entry wider than one column counts as several columns. With width 10, a
                    // 25 character entry counts as 3, so the row breaks sooner.
                    if (s.Length >= column_width)
                        i += 1 + s.Length / column_width;
                    else
                        i++;
                    _string.Append(s);
                    // Pads each entry to the next multiple of column_width. An entry exactly
                    // column_width long still gets a full column of spaces, because the remainder
                    // is zero.
                    for (int n = column_width - (s.Length % column_width); n > 0; n--)
                    {
                        _string.Append(" ");
                    }
                    if (i >= column_count)
                    {
                        _string.AppendLine();
                        i = 0;
                    }
                }
                // Ends a last row that was only partly filled, so the message always ends with a
                // line break.
                if (i != 0) _string.AppendLine();
                this._Log(this.Name, GetCurrentMethod() + "Log: " + _string.ToString());
                _string.Length = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string format, params object[] args)
        {
            if (_Error != null)
            {
                string temp = string.Format(format, args);
                this._Error(this.Name, GetCurrentMethod() + "ERROR: " + temp);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(Exception e)
        {
            StringBuilder sb = new StringBuilder();
            // Walks the whole InnerException chain and puts each message on its own line,
            // outermost first.
            while (e != null)
            {
                sb.Append(e.Message);
                sb.AppendLine();
                e = e.InnerException;
            }
            // The message text is built even when no handler is attached, unlike the other
            // overloads, which check first.
            if (_Error != null)
                this._Error(this.Name, GetCurrentMethod() + "EXCEPTION: " + sb.ToString());
            sb.Length = 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string text)
        {
            if (_Error != null)
                this._Error(this.Name, GetCurrentMethod() + "ERROR: " + text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentMethod()
        {
            // Frame 0 is this method and frame 1 is the Logger method that called it, so frame 2
            // is the caller of that Logger method. This only holds because every public logging
            // method calls here directly and is marked NoInlining; adding a wrapper layer would
            // tag messages with the wrong name.
            return new StackTrace().GetFrame(2).GetMethod().Name.Replace(" ", "") + "->";
        }
    }
}
