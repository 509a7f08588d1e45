using System;
using System.IO.Ports;

namespace Scanalyzer
{
    /// <summary>
    /// The serial port the scanner is attached to: opened at 19200 8N1 on construction, with the
    /// DTR and RTS lines and a baud rate that is stored by PassBaud and applied by the PortHandler.
    /// </summary>
    public class RS232Port : IDisposable
    {
        private Logger Log = new Logger("RS232Port");
        private SerialPort _Port;
        private int _Baud = 19200;

        /// <summary>
        /// Opens the port; throws when it cannot be opened.
        /// </summary>
        public RS232Port(string portName)
        {
            _Port = new SerialPort(portName, _Baud, Parity.None, 8, StopBits.One);
            _Port.Open();
            Log.Log("Opened {0} at {1} baud.", portName, _Baud);
        }

        public bool DTR
        {
            set { _Port.DtrEnable = value; }
        }

        public bool RTS
        {
            set { _Port.RtsEnable = value; }
        }

        /// <summary>
        /// The baud rate to use from the next ActivateSpecialPortFunctions of the PortHandler.
        /// </summary>
        public int PassBaud
        {
            set { _Baud = value; }
        }

        /// <summary>
        /// Applies the stored baud rate.
        /// </summary>
        public void ApplyBaud()
        {
            _Port.BaudRate = _Baud;
            Log.Log("Baud rate now {0}.", _Baud);
        }

        /// <summary>
        /// Drops whatever is waiting in either direction, so the next exchange starts clean.
        /// </summary>
        public void DoSpecialOperations()
        {
            _Port.DiscardInBuffer();
            _Port.DiscardOutBuffer();
        }

        public void Write(byte[] bytes)
        {
            _Port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads what has arrived, waiting at most timeout ms for the first byte; returns 0 when
        /// nothing came.
        /// </summary>
        public int Read(byte[] buffer, int offset, int timeout)
        {
            _Port.ReadTimeout = Math.Max(timeout, 1);
            try
            {
                return _Port.Read(buffer, offset, buffer.Length - offset);
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        public void Dispose()
        {
            if (_Port != null)
            {
                _Port.Close();
                _Port = null;
            }
        }
    }
}
