using System;

namespace Autodesk.ProcessPower.Migration
{
    /// <summary>An iso configuration file whose layout the migration can't read (an unknown version).</summary>
    public class UnsupportedIsoConfigXMLVersionException : Exception
    {
        public UnsupportedIsoConfigXMLVersionException(string isoConfigFile, Exception inner)
            : base(isoConfigFile, inner)
        {
            IsoConfigFile = isoConfigFile;
        }

        public string IsoConfigFile { get; private set; }
    }
}
