//Class : GlobalKeyWords
//
//Description : Give some global key words and get translatable strings.
//

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  /// <summary>
  /// Each property returns a fixed literal and never reads a resource, so the value is the same in
  /// every locale. The casing differs between keys ("Rotate" but "disableLeader"), so any code that
  /// matches against these depends on that exact spelling.
  /// </summary>
  public class GlobalKeyWords
  {
    public static string Rotate
    {
      get
      {
        return "Rotate";
      }
    }

    public static string Skip
    {
      get
      {
        return "Skip";
      }
    }

    /// <summary>
    /// Pairs with EnableLeader. Both keys start with a lowercase letter, unlike Rotate, Skip, Table
    /// and Row.
    /// </summary>
    public static string DisableLeader
    {
      get
      {
        return "disableLeader";
      }
    }

    public static string EnableLeader
    {
      get
      {
        return "enableLeader";
      }
    }

    public static string ChangeView
    {
      get
      {
        return "changeView";
      }
    }

    public static string Table
    {
      get
      {
        return "Table";
      }
    }
    public static string Row
    {
      get
      {
        return "Row";
      }
    }

  }
}
