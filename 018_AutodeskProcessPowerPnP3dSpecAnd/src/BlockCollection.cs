/*
 * Keeps one object under the fixed key HelperUtils.BlockInfo in a private dictionary, so a value
 * stored by SetBlockInfo can later be read back by GetBlockInfo.
 */
using System;
using System.Collections.Generic;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Material;
using Autodesk.ProcessPower.ProjectManager.Pipe;
using Autodesk.ProcessPower.ProjectManager.Piping;
using Autodesk.ProcessPower.ProjectManager.ProjectDatabase;
using Autodesk.ProcessPower.ProjectManager.PnPDataLinks;
using Autodesk.ProcessPower.ProjectManager.PriDataLinks;
using Autodesk.ProcessPower.ProjectManager.Specification;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    //DR-253471 - To store copied info
    public class BlockCollection
    {
        private Dictionary<string, Object> m_Blocks = new Dictionary<string, Object>();
        /// <summary>
        /// Adds the entry the first time and overwrites it after that, so the dictionary never
        /// holds more than this one key and a null value can be stored too.
        /// </summary>
        public void SetBlockInfo(Object value)
        {
            if (!m_Blocks.ContainsKey(HelperUtils.BlockInfo))
                m_Blocks.Add(HelperUtils.BlockInfo, value);
            else
                m_Blocks[HelperUtils.BlockInfo] = value;
        }
        /// <summary>
        /// Returns null both when nothing was ever set and when null was the stored value, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public Object GetBlockInfo()
        {
            if (!m_Blocks.ContainsKey(HelperUtils.BlockInfo))
                return null;
            return m_Blocks[HelperUtils.BlockInfo];
        }
    }
}
