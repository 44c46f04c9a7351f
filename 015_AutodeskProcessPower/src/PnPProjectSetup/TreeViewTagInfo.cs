namespace Autodesk.ProcessPower.PnPProjectSetup
{
	public class TreeViewTagInfo
	{
		#region Properties
		// Indicated if the Tag has the event with ImageList registed
		// for current treenode
		public bool EventAdded
		{
			get;
			set;
		}
		// Indicated if the node is enabled
		public bool NodesEnabled
		{
			get;
			set;
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Defaults: no image list event is registered yet, and the node starts enabled.
		/// </summary>
		public TreeViewTagInfo()
		{
			EventAdded = false;
			NodesEnabled = true;
		}

		#endregion
	}
}
