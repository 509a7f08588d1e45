/*
 * DTR line control modes. Implicit numbering makes them 0 to 3, with DTR_CONTROL_UNKNOWN last.
 */
namespace Scanalyzer {

    public enum DTREnum {
        DTR_CONTROL_DISABLE = 0,
        DTR_CONTROL_ENABLE,
        DTR_CONTROL_HANDSHAKE,
        DTR_CONTROL_UNKNOWN
    }
}
