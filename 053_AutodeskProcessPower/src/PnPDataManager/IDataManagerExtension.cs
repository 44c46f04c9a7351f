/*
 * Extension contract: initialized with a data manager, terminated, and asked whether it handles a
 * project part.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPDataManager;

public interface IDataManagerExtension
{
    void Initialize(PnPDataManager dm);
    void Terminate();
    bool HandlesProjectPart(Project prj);
}
