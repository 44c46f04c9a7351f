namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// One connection of a 3D part's port, as the line list (063) walks a line's parts: the part's port, the row
    /// it is connected to and that row's port.
    /// </summary>
    public class P3dConnection
    {
        public string PortName { get; set; }

        public int ConnectedId { get; set; }

        public string ConnectedPortName { get; set; }
    }
}
