/*
 * Represents one editable address and port row of the UDP telemetry list held in
 * VELVETRAConfigData.Obj. Changing either value through its property marks the configuration as
 * having pending changes. Changing the address also keeps a blank row at the end of the list, so a
 * grid bound to the list always offers an empty line for a new entry. The constructors write the
 * fields directly and so mark nothing as changed.
 */
namespace AlriRex
{
    /*
     * UDP bound item class
     */
    public class UDPTelemetryBind
    {
        private string? _UDPTelemetryAddress;
        private string? _UDPTelemetryPort;

        public string? UDPTelemetryAddress
        {
            get
            {
                return _UDPTelemetryAddress;
            }
            set
            {
                // Assigning the same value does nothing, so the list is not touched and no pending
                // change is flagged.
                if (_UDPTelemetryAddress != value)
                {
                    _UDPTelemetryAddress = value;
                    VELVETRAConfigData.Obj!.PendingChanges = true;

                    //If the empty Grid-line has disappeared, add a new one
                    bool AllFilled = true;
                    // Any row with an empty or null address counts as the blank row; a new one is
                    // appended only when none is left.
                    foreach (UDPTelemetryBind Item in VELVETRAConfigData.Obj!.RBRUDPTelemetryBindList)
                    {
                        if (string.IsNullOrEmpty(Item.UDPTelemetryAddress))
                        {
                            AllFilled = false;
                            break;
                        }
                    }
                    if (AllFilled)
                    {
                        VELVETRAConfigData.Obj!.RBRUDPTelemetryBindList.Add(new UDPTelemetryBind());
                    }
                }
            }
        }

        public string? UDPTelemetryPort
        {
            get
            {
                return _UDPTelemetryPort;
            }
            set
            {
                if (_UDPTelemetryPort != value)
                {
                    _UDPTelemetryPort = value;
                    VELVETRAConfigData.Obj!.PendingChanges = true;
                }
            }
        }

        public UDPTelemetryBind()
        {
            _UDPTelemetryAddress = "";
            _UDPTelemetryPort = "";
        }

        public UDPTelemetryBind(string? udpAddress, string? udpPort)
        {
            // A row without an address gets no port, so the port is "" even when one is passed.
            if (string.IsNullOrEmpty(udpAddress))
            {
                udpPort = "";
            }
            else
            if (string.IsNullOrEmpty(udpPort))
            {
                udpPort = "6776";
            }
            _UDPTelemetryAddress = udpAddress;
            _UDPTelemetryPort = udpPort;
        }
    }
}
