/*
 * Contract for creators: IsForBlock tests whether a PCF component applies, and Create builds its
 * Part.
 */
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;

namespace PCFIn.PartCreators
{
    public interface IPartCreator
    {
        bool IsForBlock(PCFComponent pcfComp);
        Part Create(PCFComponent pcfComp);
    }
}
