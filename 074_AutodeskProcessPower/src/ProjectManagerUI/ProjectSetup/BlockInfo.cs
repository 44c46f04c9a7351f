/*
 * Name and sorted attribute tags of one block from the symbol drawing; ToString returns the name
 * so list controls display it.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class BlockInfo
    {
        public string Name
        {
            get; set;
        }

        public List<string> Attributes
        {
            get; set;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
