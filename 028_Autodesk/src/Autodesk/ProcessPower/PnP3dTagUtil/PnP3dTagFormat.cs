/*
 * Tag helpers: a check of whether a set of objects all belong to one line group, and conversions
 * between managed strings and native character pointers.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Tools;
using Autodesk.ProcessPower.Plant3DObjectInterface;
using Autodesk.ProcessPower.P3dPartDataManager;

namespace Autodesk.ProcessPower.PnP3dTagUtil
{
    public partial class PnP3dTagFormat
    {
        public unsafe static int checkAllInSameGroup(ObjectIdCollection objCol)
        {
            // The using block disposes objCol, so the caller must not use it afterward. The method
            // returns -1 for an empty collection or when any id's group differs from the first.
            // For example, groups 5, 5 give 5, and groups 5, 5, 7 give -1.
            using (objCol)
            {
                if (objCol.Count == 0)
                {
                    return -1;
                }
                int lineGroupId;
                lineGroupId = lineGroupIdFromObjId(objCol[0]);
                for (int i = 1; i < objCol.Count; i++)
                {
                    ObjectId objId;
                    objId = objCol[i];
                    if (lineGroupId == lineGroupIdFromObjId(objId))
                    {
                        continue;
                    }
                    lineGroupId = -1;
                    break;
                }
                return lineGroupId;
            }
        }

        protected static unsafe string PtrAChToSysStr(char* ptrACh)
        {
            // A null pointer gives an empty string; otherwise characters are read up to the null
            // terminator.
            return new string(ptrACh);
        }

        protected static unsafe char* SysStrToPtrACh(string sysStr)
        {
            // Allocates unmanaged memory that the caller owns and must free with
            // Marshal.FreeHGlobal. A null string gives a null pointer.
            IntPtr hglobal = Marshal.StringToHGlobalAuto(sysStr);
            return (char*)hglobal.ToPointer();
        }
    }
}
