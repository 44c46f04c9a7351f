namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>Opens a help topic of the project setup dialogs.</summary>
    public static class HelpClass
    {
        public static void InvokeHelp(string topicId)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicId);
        }
    }
}
