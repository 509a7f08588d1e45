/*
 * Contract for one connected scanner and everything done with it. It covers choosing among its
 * communication interfaces, reading its information, logs, statistics and image, and managing
 * configuration through a configuration manager and several configuration containers. It also
 * covers firmware download, the bootloader, resets and disconnection. Implementations own device
 * resources, so callers must dispose them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace Scanalyzer {
    public interface ScannerAbstraction : IDisposable {

        void LoadScanner();
        List<InterfaceDescriptor> GetAllInterfaces();
        InterfaceDescriptor GetCurrentInterface();
        bool SetCurrentInterface(InterfaceDescriptor changeToInterface);
        Dictionary<string, string> GetScannerInformation();
        void UserMessageWindow(string msg, Int32 delay);
        List<string> GetEventLog(bool raw);
        List<string> GetEnhancedEventLog();
        string GetStat(byte b);
        Image GetImage();

        ConfigurationItemManager ConfigManager { get; }
        ConfigurationContainer GetDefaultConfig();
        ConfigurationContainer GetMasterConfig();
        ComplexConfigContainer GetFullConfig();
        void SetFullConfig(ConfigurationContainer cc);
        FirmwareDownloader GetFirmwareDownloader(bool BootloaderRecovery);
        bool IsConnected { get; set; }
        /// <summary>
        /// The reply is returned through response, and timeout defaults to 0 when omitted.
        /// </summary>
        bool SendSecureMessage(string message, ref string response, int timeout = 0);

        RevokedSecurityKeysReader RevokedKeysReader { get; }
        /// <summary>
        /// Commands are sent in order and replies are collected in responses. The flags control
        /// bootloader entry and whether errors stop the run.
        /// </summary>
        bool DownloadSyncCmdResponse(List<ByteMessage> cmds, List<ByteMessage> responses, bool enter_boot_loader_mode, bool ignore_errors);
        void ResetScanner(bool BootLoaderMode);
        BootCommandsNameSpace.InterfaceParameters EnterBootloaderMode(bool BootloaderRecovery);
        void DoDisconnect(bool reset);
        List<string> GetEnhancedStatsLog();
    }
}
