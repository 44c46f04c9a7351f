// Stand-in for the CAD host's ObjectOverrule (Autodesk.AutoCAD.DatabaseServices): overrules an object's erase; the base
// call goes on to the next overrule and at last to the object's own erase.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectOverrule : Overrule
    {
        public virtual void Erase(DBObject dbObject, bool erasing) =>
            OverruleChain.Next<ObjectOverrule, bool>(dbObject, o => { o.Erase(dbObject, erasing); return true; }, () => { dbObject.EraseOwn(erasing); return true; });
    }
}
