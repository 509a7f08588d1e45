/*
 * RTS line control modes, numbered 0 to 3 like the Win32 DCB fRtsControl values.
 */
namespace Scanalyzer {

    public enum RTSEnum {
        RTS_CONTROL_DISABLE = 0x00,
        RTS_CONTROL_ENABLE = 0x01,
        RTS_CONTROL_HANDSHAKE = 0x02,
        RTS_CONTROL_TOGGLE = 0x03
    }
}
