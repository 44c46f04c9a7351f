/*
 * Static helpers linking managed PnID objects to native functions. They cover class checks, style
 * override flags on assets, class hierarchy checks through the data links manager, and turning
 * AutoCAD error statuses into exceptions. Each call passes the wrapper's unmanaged pointer
 * straight to the native side.
 */
using System;
using System.Security.Permissions;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using msclr.interop;
using Autodesk.ProcessPower.Exceptions;

namespace Autodesk.ProcessPower.PnIDObjects
{
    public partial class Utils
    {
        public static bool isPnIDClass(DBObject pObj) 
        { 
            unsafe 
            { 
                // pObj is dereferenced for its UnmanagedObject, so it must not be null.
                return Utils_unManaged.isPnIDClass((AcDbObject*)(pObj.UnmanagedObject.ToPointer())); 
            }
        }
        public static int getStyleOverrideFlags(Asset ent) { unsafe { return Utils_unManaged.getStyleOverrideFlags((AcPpImpEntity*)(ent.GetImpObj())); } }
        public static void setStyleOverrideFlags(Asset ent, int flag) { unsafe { Utils_unManaged.setStyleOverrideFlags((AcPpImpEntity*)(ent.GetImpObj()), flag); } }
        public static unsafe bool isKindOfClass(string className, string kindOfClass) 
        {
            // A null or empty name on either side returns false without reaching the native
            // manager.
            if (!string.IsNullOrEmpty(className) && !string.IsNullOrEmpty(kindOfClass))
            {
                // The marshal context owns the converted native strings and frees them when
                // disposed, so both pointers are valid only inside this block.
                using (marshal_context mc = new marshal_context())
                {
                    char* className_marshalled = mc.marshal_as(className);
                    char* kindOfClass_marshalled = mc.marshal_as(kindOfClass);
                    unsafe
                    {
                        
                        // The manager is fetched on each call, and null is treated as fatal rather
                        // than as false.
                        AcPpDataLinksManager* pDLManager = Utils_unManaged.getAcPpDataLinksManager();
                        if (pDLManager == null)
                        {
                            throw new PnIDInvalidDataLinksManagerException();
                        }

                        return Utils_unManaged.isKindOfClass(pDLManager, className_marshalled, kindOfClass_marshalled);
                    }
                }
            }
            return false; 
        }

        internal static void Check(Acad.ErrorStatus errorStatus)
        {
            Check(errorStatus, null);
        }

        /// <summary>
        /// Any status other than OK throws, with the message when it is non-empty and otherwise
        /// with the status alone; Check(ErrorStatus.OK, "x") returns silently.
        /// </summary>
        internal static void Check(Acad.ErrorStatus errorStatus, string message)
        {
            if (errorStatus != Acad.ErrorStatus.OK)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(errorStatus, message);
                }
                else
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(errorStatus);
                }
            }
        }
    }
}
