/*
 * Static helpers for checking spec parts against the current plant project, plus a small holder
 * for a native spec part pointer. CurrentSpec, IsAcadBusy and IsPipeRoutingActive each wrap a
 * single native call. DrawingCanAccept3dParts asks the Piping DataLinksManager from
 * Get3dLinksManager whether a drawing is registered. UpdateCheckResults merges one result item
 * into a dictionary keyed by part family, spec name and spec description.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using System.IO.MemoryMappedFiles;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    internal partial class AcPp3dSpecPartMgdSharedPtr : IDisposable
    {

        /// <summary>
        /// Holds the native pointer as given. ReleaseNativePart, called from Destroy and from both
        /// Dispose paths, gives it up.
        /// </summary>
        public unsafe AcPp3dSpecPartMgdSharedPtr(AcPp3dSpecPart* nativePtr)
        {
            m_nativePtr = nativePtr;
            m_bDetached = false;
        }

        private void Destroy()
        {
            ReleaseNativePart();
        }

        /// <summary>
        /// Returns the raw pointer, which stays held by this object.
        /// </summary>
        public unsafe AcPp3dSpecPart* GetPart()
        {
            return m_nativePtr;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNativePart();
            }
            else
            {
                ReleaseNativePart();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already called ReleaseNativePart, so finalization is suppressed.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        private unsafe AcPp3dSpecPart* m_nativePtr;
        private bool m_bDetached;
    }

    public sealed partial class PnP3dSpecCheckUpdateUtilMgd
    {

        public static string CurrentSpec
        {
            get
            {
                unsafe
                {
                    // Builds a new managed string from the native text on every read.
                    return new string(NativeMethods.AcPp3dGetCurrentSpec());
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsAcadBusy()
        {
            bool value = true;
            // True exactly when acedIsInputPending reports pending input.
            return(NativeMethods.acedIsInputPending() == value);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DrawingCanAccept3dParts(Database dwg)
        {
            // Returns false instead of throwing in every failure case: a null database, no current
            // project or links manager, an unregistered drawing (id -1), or any exception along
            // the way.
            try
            {

                if (null == dwg)
                {
                    return false;
                }

                var m_LinksManager = Get3dLinksManager();
                if (null == m_LinksManager)
                {
                    return false;
                }

                return (m_LinksManager.GetDrawingId(dwg) != -1);

            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static DataLinksManager Get3dLinksManager()
        {
            PlantProject pCurrentProject = PlantApplication.CurrentProject;
            if (null == pCurrentProject)
            {
                return null;
            }
            var m_PartsCol = pCurrentProject.ProjectParts;

            // The links manager is taken from the project part registered under this name. Any
            // exception from that lookup reaches the caller.
            string PipingPartName = "Piping";

            DataLinksManager m_LinksManager = m_PartsCol[PipingPartName].DataLinksManager;
            if (null == m_LinksManager)
            {
                return null;
            }
            return m_LinksManager;
        }

        internal static unsafe ObjectId AcDbObjectIdToObjectId(AcDbObjectId* objId)
        {
            ObjectId out_objId;
            // Reads the first 8 bytes of the native object id as a pointer and wraps that pointer
            // in a managed ObjectId, so objId must point at readable memory.
            IntPtr unmanagedPointer = new IntPtr(*(long*)objId);
            out_objId = new ObjectId(unmanagedPointer);
            return out_objId;
        }

        internal static void UpdateCheckResults(ref Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> checkResults,
                        string partFamilyId,
                        string specName,
                        string specDescription,
                        LongDescType descType,
                        PnP3dSpecCheckValueItem newValueItem, [MarshalAs(UnmanagedType.U1)] bool isUpdatePartsEnabled)
        {
            // When checkResults, partFamilyId or specName is null, nothing happens and
            // newValueItem is dropped. specDescription may be null because it is only part of the
            // key. For example, two calls with the same family, spec and description leave one
            // entry holding both items.
            PnP3dSpecCheckKey key;
            PnP3dSpecCheckValue value = null;
            if (checkResults != null && partFamilyId != null && specName != null)
            {
                key = new PnP3dSpecCheckKey(partFamilyId, specName, specDescription);
                value = null;
                if (checkResults.ContainsKey(key))
                {
                    checkResults.TryGetValue(key, out value);
                    checkResults.Remove(key);
                }
                if (value == null)
                {
                    // isUpdatePartsEnabled and descType are used only when the key is new; an
                    // existing entry keeps the flags from the first call for that key.
                    value = new PnP3dSpecCheckValue(isUpdatePartsEnabled, descType);
                }
                value.Items.Add(newValueItem);
                checkResults.Add(key, value);
            }
        }

    }
    public partial class PnP3dInsertPartsWhileRouting
    {

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsPipeRoutingActive()
        {
            return NativeMethods.AcPp3dIsPipeRoutingActive();
        }
    }
}
