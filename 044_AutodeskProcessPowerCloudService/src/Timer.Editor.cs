/*
 * Measures wall time from construction to disposal and, when the VaultTimingSwitch diagnostic
 * switch is enabled, writes the message and elapsed milliseconds to the active document's command
 * line.
 */
using Autodesk.AutoCAD.ApplicationServices;

internal class Timer : System.IDisposable
{
	private System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
	private string m_msg;
	private static System.Diagnostics.BooleanSwitch s_ReportTimeSwitch;
	internal Timer(string msg)
	{
		// The first Timer creates the switch; all later instances share it.
		if (s_ReportTimeSwitch == null)
		{
			s_ReportTimeSwitch = new System.Diagnostics.BooleanSwitch("VaultTimingSwitch", "Report vault ops timing Switch");
		}
		this.m_msg = msg;
		this.sw.Start();
	}
	public void Dispose()
	{
		this.sw.Stop();
		if (Timer.s_ReportTimeSwitch != null && Timer.s_ReportTimeSwitch.Enabled)
		{
			Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			if (mdiActiveDocument != null)
			{
				// For example, the message "Load" after 120 ms prints "Load 120;".
				mdiActiveDocument.Editor.WriteMessage(string.Format("{0} {1};\n", this.m_msg, this.sw.ElapsedMilliseconds));
			}
		}
	}
}
