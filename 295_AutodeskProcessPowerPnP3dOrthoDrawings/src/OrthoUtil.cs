namespace Autodesk.ProcessPower.PnP3dOrthoUtil.HelpHookup
{
    /// <summary>Help of the ortho dialogs: the product's help on the topic.</summary>
    public static class HelpHookup
    {
        public static void InvokeHelp(string topicId)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicId);
        }
    }
}

namespace Autodesk.ProcessPower.PnP3dDataLinkManager
{
    /// <summary>The 3D data links log helpers; 022 names the class in an alias only (its members come with their callers).</summary>
    public static class PnPLogUtils
    {
    }
}
