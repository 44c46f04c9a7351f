namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A part of a rule's expression.</summary>
  public abstract class PnPOperand
  {
  }

  /// <summary>A constant value.</summary>
  public class PnPLiteral : PnPOperand
  {
    public object Value { get; set; }
  }

  /// <summary>A column of the rule's table.</summary>
  public class PnPTableColumn : PnPOperand
  {
    public string ColumnName { get; set; }
  }

  /// <summary>Sets the rule's result from a source operand.</summary>
  public class PnPAssignment : PnPOperand
  {
    public PnPOperand Source { get; set; }
  }

  /// <summary>Chooses by the value of an operand: the case of that value, else the default.</summary>
  public class PnPSwitch : PnPOperand
  {
    public PnPOperand SwitchOperand { get; set; }

    public Dictionary<string, PnPOperand> Cases { get; } = new Dictionary<string, PnPOperand>(StringComparer.OrdinalIgnoreCase);

    public PnPOperand Default { get; set; }
  }

  /// <summary>A rule of the part, by name.</summary>
  public class PnPRule
  {
    public string Name { get; set; }
  }

  /// <summary>A rule of a class (table): its operator gives the value the rule sets (a symbol picklist's style).</summary>
  public class PnPClassRule : PnPRule
  {
    public string Classname { get; set; }

    public PnPOperand Operator { get; set; }
  }

  /// <summary>The part's rules by name (names compared without case).</summary>
  public class PnPRules : List<PnPRule>
  {
    public bool Contains(string name)
    {
      return this.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public PnPRule this[string name]
    {
      get { return this.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }
  }

  public abstract partial class Project
  {
    private readonly PnPRules m_rules = new PnPRules();

    /// <summary>The part's rules.</summary>
    public PnPRules Rules
    {
      get { return m_rules; }
    }
  }
}
