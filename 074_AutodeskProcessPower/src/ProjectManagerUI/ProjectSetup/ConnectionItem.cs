using Autodesk.ProcessPower.PnP3dIsoUI.Properties;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// help to read/write attribute of objects into property grid
    /// </summary>
    public class ConnectionItem
    {
        /// <summary>
        /// Each item holds one piece of connection text, either a property token or literal text,
        /// and may mark a line break.
        /// </summary>
        public bool IsLineBreak { get; set; } = false;
        public string Item { get; set; }
        public bool IsToken { get; set; } = true;
        
        /// <summary>
        /// constructor
        /// </summary>
        public ConnectionItem(): base()
        {
        }
    }
}
