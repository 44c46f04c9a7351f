using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    internal partial class NozzleEditCmd
    {
        /// <summary>Logs a nozzle edit that ran to the usage program: whether it changed the nozzle's size, pressure class or end type, and updated the equipment.</summary>
        public void LogCIP()
        {
            if (!b_RunEditNozzle || !PnPCIPLogger.IsADPOperational())
            {
                return;
            }
            new PnPCIPLogger(new Dictionary<string, object>
            {
                { "EquipmentNozzleEdit", true },
                { "ChangeSize", b_ChangeSize },
                { "ChangePressureClass", b_ChangePressureClass },
                { "ChangeEndType", b_ChangeEndType },
                { "Update", b_Update },
            }).LogCIPData();
        }
    }
}
