using System;

namespace Scanalyzer {

    ///<summary>
    ///Defines an interface for communicating with files and/or USB Devices
    ///</summary>
    public interface FileAccessInterface : IDisposable {


        ///<summary>
        ///Open the interface for Asyncronous IO.
        ///</summary>
        ///<param name="FileName">
        ///Device Name or File Name to open
        ///</param>
        ///<returns>
        ///True if successful, false if not.
        ///</returns>
        bool Open(string FileName);


        ///<summary>
        ///Close the File/USB Interface
        ///</summary>
        void Close();

        ///<summary>
        ///Start an asyncronous read on the file/device.
        ///</summary>
        ///<param name="bp">
        ///Packet that receives the bytes read.
        ///</param>
        ///<returns>
        ///True if read started without problem, false if there was a problem.
        ///</returns>
        bool StartRead(ref BytePacket bp);


        ///<summary>
        ///Start an asyncronous write on the file/device.
        ///</summary>
        ///<param name="bp">
        ///Packet holding the bytes to be written.
        ///</param>
        ///<returns>
        ///True if write started without problem, false if there was a problem.
        ///</returns>
        bool StartWrite(ref BytePacket bp);



        /// <summary>
        /// Completes a read started by StartRead on the same packet; returns false if the read
        /// failed.
        /// </summary>
        bool FinishRead(ref BytePacket bp);

        /// <summary>
        /// Completes a write started by StartWrite on the same packet; returns false if the write
        /// failed.
        /// </summary>
        bool FinishWrite(ref BytePacket bp);

        /// <summary>
        /// Cancels pending IO for the given packet, which should be the one passed to StartRead or
        /// StartWrite.
        /// </summary>
        bool CancelIO(ref BytePacket bp);

        /// <summary>
        /// Runs any extra steps a concrete file or device interface needs.
        /// </summary>
        void DoSpecialOperations();
    }
}
