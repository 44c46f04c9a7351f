/*
 * Pairs a name and display name, which the base class holds, with a fastener type string, and
 * derives from that type whether the fastener counts as a spec fastener.
 */
using System;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.InteropUtils;
using Autodesk.ProcessPower.PartsLib;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
  public class FastenerInfo:NameAndDisplayName
  {
    private string m_strType;

    public FastenerInfo() : this(string.Empty, string.Empty, string.Empty) { }

    public FastenerInfo(string strName, string strDisplayName, string strFastenerType)
      : base(strName, strDisplayName)
    {
      m_strType = strFastenerType;
    }

    public string Type
    {
      get { return m_strType; }
      set { m_strType = value; }
    }

    public bool IsSpecFastener
    {
      // Any type other than "Nonspec" in any letter case counts as spec, so the default
      // constructor's empty type, or a null type, yields true.
      get { return (string.Compare(m_strType, "Nonspec", StringComparison.OrdinalIgnoreCase) != 0); }
    }
  }
}
