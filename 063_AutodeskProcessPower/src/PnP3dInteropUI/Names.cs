// The interop UI's name for the class mapping of the interop assembly (027), as 090 names it too: PnP3dInteropMapping
// is 027's PnPInteropMapping.
global using PnP3dInteropMapping = Autodesk.ProcessPower.Interop.PnPInteropMapping;
