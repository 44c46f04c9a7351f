/*
 * Holds a block name, a class name and an all-by-block flag for one block table record; a new
 * instance has both names empty and the flag set to true.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class BlockTableRecordInfo
    {
        public string BlockName
        {
            set;
            get;
        }

        public bool IsAllByBlock
        {
            set;
            get;
        }

        public string ClassName
        {
            set;
            get;
        }

        public BlockTableRecordInfo()
        {
            BlockName = string.Empty;
            IsAllByBlock = true;
            ClassName = string.Empty;
        }
    }
}
