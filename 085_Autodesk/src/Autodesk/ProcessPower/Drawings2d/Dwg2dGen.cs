/*
 * Provides static factories that pass every argument unchanged to the static New methods on
 * IDwgGenerator and IDwgSetClipper. A clipper built from a Solid3d or from an IDwgViewDef can then
 * be given to NewDwgGenerator together with the sheet, view name, layer lists, offset and
 * rotation. Nothing is stored between calls, so the calls need no set order.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Declares no fields and serves only as a holder for static methods.
    /// </summary>
    public struct Dwg2dGen
    {

        /// <summary>
        /// Create a new dwgGenerator object.
        /// </summary>
        public static IDwgGenerator NewDwgGenerator(Autodesk.ProcessPower.ProjectManager.Project dwgProjectPart,
            IDwgSheetDef dwgSheetDef,
            string viewName,
            [MarshalAs(UnmanagedType.U1)] bool clipFlag,
            [MarshalAs(UnmanagedType.U1)] bool isOrthoUpdateCmd,
            IDwgSetClipper clipper,
            double viewportRotation,
            StringCollection frozenLayers,
            StringCollection offLayers,
            StringCollection unloadedXrefs,
            Autodesk.AutoCAD.Geometry.Vector3d offset,
            double rotation)
        {
           // Arguments go to New in their declared order. The two flags carry U1 marshalling, so
           // they cross interop as one-byte booleans.
           return IDwgGenerator.New(dwgProjectPart,
                                     dwgSheetDef,
                                     viewName,
                                     clipFlag,
                                     isOrthoUpdateCmd,
                                     clipper,
                                     viewportRotation,
                                     frozenLayers,
                                     offLayers,
                                     unloadedXrefs,
                                     offset,
                                     rotation);
        }

        /// <summary>
        /// Construct new DwgSetClipper object that clips the view by a solid
        /// in model space.
        /// </summary>
        public static IDwgSetClipper NewDwgSetClipper(Autodesk.AutoCAD.DatabaseServices.Solid3d solid,
            double clipInflateBy)
        {
            // clipInflateBy is not checked here, so zero or negative values reach New as given.
            return IDwgSetClipper.New(solid, clipInflateBy);
        }

        /// <summary>
        /// Construct new DwgSetClipper object that clips the view by the
        /// view definition.
        /// </summary>
        public static IDwgSetClipper NewDwgSetClipper(IDwgViewDef viewDef,
            double clipInflateBy)
        {
            // Overload chosen when clipping comes from a view definition rather than a solid.
            return IDwgSetClipper.New(viewDef, clipInflateBy);
        }


    }
}
