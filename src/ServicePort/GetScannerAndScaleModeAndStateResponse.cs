/*
 * Reads scanner mode and state as enum values from bytes 2 and 3 of a service port reply. The
 * bytes are cast directly, so values the enums do not define still come through unchanged.
 */
using Scanalyzer.Communication;

namespace Scanalyzer.ServicePort
{
    public class GetScannerAndScaleModeAndStateResponse : ServicePortResponse
    {
        public GetScannerAndScaleModeAndStateResponse(ByteMessage byteMessage) : base(byteMessage)
        {

        }

        public DefinedValues.ScannerMode Mode
        {
            get { return (DefinedValues.ScannerMode)GetByte(2); }
        }

        public DefinedValues.ScannerState State
        {
            get { return (DefinedValues.ScannerState)GetByte(3); }
        }
    }
}
