/*
 * Provides two IDisposable helpers for using blocks. ExpireCache expires the server's file cache
 * when its block ends. Timer measures how long its block took and writes the message and
 * milliseconds to the active AutoCAD document's editor, but only when the VaultTimingSwitch is
 * enabled and the block took more than 5 ms.
 */
using System;
using System.Diagnostics;

namespace Autodesk.ProcessPower.VaultService
{
  //Expire vault builtin cache automatically
  class ExpireCache : IDisposable
  {
    private VaultDocumentServer m_srv;
    internal ExpireCache(VaultDocumentServer srv)
    {
      m_srv = srv;
    }
    /// <summary>
    /// Expiring happens on dispose, so it runs when the using block exits, including by an
    /// exception.
    /// </summary>
    public void Dispose()
    {
      m_srv.ExpireFileCache();
    }
  }

  class Timer : IDisposable
  {
					readonly Stopwatch sw = new Stopwatch();
          String m_msg;
          /// <summary>
          /// Shared by all Timer instances and created the first time any Timer is constructed.
          /// </summary>
          static BooleanSwitch s_ReportTimeSwitch;
          internal Timer(string msg)
          {
            if (s_ReportTimeSwitch == null)
            {
              s_ReportTimeSwitch = new BooleanSwitch("VaultTimingSwitch", "Report vault ops timing Switch");
            }
            m_msg = msg;
            sw.Start();
          }
          public void Dispose()
          {
            sw.Stop();
            // Only report if it took more than threshhold, and someone was interested
            if (sw.ElapsedMilliseconds > 5 && (null != s_ReportTimeSwitch && s_ReportTimeSwitch.Enabled))
            {
              // Nothing is written when no document is active. An output line looks like "Build
              // File Cache 12;".
              var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
              if (null != doc)
              {
                doc.Editor.WriteMessage( string.Format("{0} {1};\n", m_msg, sw.ElapsedMilliseconds));
              }
            }
          }
  }
}
