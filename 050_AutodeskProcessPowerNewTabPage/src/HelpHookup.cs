namespace Autodesk.ProcessPower.NewTabPage.HelpHookup
{
	/// <summary>
	/// The help the new tab page's commands call (HelpHookup.HelpHookup.InvokeHelpTopic): the product's help hookup.
	/// </summary>
	internal static class HelpHookup
	{
		public static void InvokeHelpTopic(string topicId)
		{
			global::Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicId);
		}
	}
}
