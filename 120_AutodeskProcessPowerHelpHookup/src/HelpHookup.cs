using System;
using System.Diagnostics;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower
{
  /// <summary>
  /// Opens the product's help on a topic: the web help address the product's registry gives for the
  /// topic id (RegUtils.GetWBHUrl), shown by the system's browser. No address, no help.
  /// </summary>
  public static class HelpHookup
  {
    public static void InvokeHelpTopic(string topicId)
    {
      string url = RegUtils.GetWBHUrl(topicId);
      if (String.IsNullOrEmpty(url))
      {
        return;
      }
      Process.Start(url);
    }

    /// <summary>The same, under the name the project setup dialogs (015, 074) call it by.</summary>
    public static void InvokeHelp(string topicId) => InvokeHelpTopic(topicId);
  }
}
