/*
 * Registers an AutoCAD command whose body writes a start trace to the debug output and, if
 * anything in it throws, writes an abort trace with the exception message.
 */
#region Namespaces

using System;

using System.Diagnostics;

// Import Acad namespaces
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadDb = Autodesk.AutoCAD.DatabaseServices;
using AcadCmds = Autodesk.AutoCAD.Runtime;
using AcadEd = Autodesk.AutoCAD.EditorInput;
using AcadGe = Autodesk.AutoCAD.Geometry; 

// Import ProcessPower namespaces
using PP = Autodesk.ProcessPower.PnP3dProjectParts;
using PnPProject = Autodesk.ProcessPower.ProjectManager.Project;
using PnIDSign = Autodesk.ProcessPower.DataObjects.P3dPnIDSignHelper;

#endregion

namespace Autodesk.ProcessPower.Drawings2d {
    public class Dwg2dDefCmd {
        /// <summary>
        /// AutoCAD runs this static method when the user types TestDwg2dDef at the command prompt.
        /// </summary>
        [AcadCmds.CommandMethod("TestDwg2dDef")]
        public static void TestDwg2dDef() {
            try {
                Debug.Print(">> Start Dwg2dDefCmd::TestDwg2dDef");

            }
            catch (System.Exception ex) {
                // The exception is caught here and not rethrown, so it ends the command quietly
                // instead of reaching AutoCAD.
                string msg = ex.Message;
                Debug.Print(">> ABORT Dwg2dDefCmd::TestDwg2dDef: " + msg);
            }
        }


    }



 
}
