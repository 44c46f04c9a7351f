// The namespaces of the piping module's other assemblies that BOMCmds.cs imports (their Autodesk.ZenlaTro names are
// copies of the Autodesk.ProcessPower ones); no type of theirs is used.
namespace Autodesk.ZenlaTro.PnP3dObjects { }
namespace Autodesk.ZenlaTro.AcPp3dSystemInterface { }
namespace Autodesk.ZenlaTro.PartsRepositoryManager { }
namespace Autodesk.ZenlaTro.PnP3dUIWrapper { }
namespace Autodesk.ZenlaTro.PnPLine { }
namespace Autodesk.ZenlaTro.ProjectManager { }
