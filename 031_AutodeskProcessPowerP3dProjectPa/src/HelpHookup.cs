namespace Autodesk.ProcessPower.P3dProjectParts
{
  /// <summary>The product's help on a topic, under the name the project manager's P360 options dialog (015) calls it by.</summary>
  public static class HelpHookup
  {
    public static void InvokeHelp(string topicId) => Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicId);
  }
}
