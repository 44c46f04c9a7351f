namespace Autodesk.ProcessPower.PCFIn
{
    /// <summary>
    /// Detemines the type of an in coming connection 
    /// to a component.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// A butt weld connection.
        /// </summary>
        ButtWeld,

        /// <summary>
        /// A socket weld connection
        /// </summary>
        SocketWeld,

        /// <summary>
        /// A threaded socket connection
        /// </summary>
        Threaded,

        /// <summary>
        /// A fusion weld connection.
        /// </summary>
        FusionWeld,

        /// <summary>
        /// An undefined connection.
        /// </summary>
        Undefined,

        // The same types as PCFIn (075) names them.
        Buttweld = ButtWeld,
        BUTT = ButtWeld,
        Socketweld = SocketWeld,
        SOCKET = SocketWeld,
        SLIPON = SocketWeld,
        Thread = Threaded,
        WIRE = FusionWeld
    }
}
