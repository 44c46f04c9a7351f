namespace Autodesk.ProcessPower.Iso.Config
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    

    /// <summary>
    /// A Filter contains data required to instantiate an IsoFilter.<br/>
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// AssemblyName is the fully-qualified name of the assembly containing the Filter.<br/>
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AssemblyName;

        /// <summary>
        /// ClassName is the fully-qualified name of the Filter's type.<br/>
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ClassName;
    }
}
