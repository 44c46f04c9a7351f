namespace Autodesk.ProcessPower.Iso.Config
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    

    /// <summary>
    /// An IsoFilterConfig configures the loading of IsoFilters.<br/>
    /// </summary>
    public class IsoFilterConfig
    {
        /// <summary>
        /// Filters is an array of Filter elements required to load specific IsoFilters.<br/>
        /// </summary>
        public Filter[] Filters;
    }
}
