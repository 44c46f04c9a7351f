/*
 * Builds the layout picker for a BOMTable by keeping only the scheme templates named Simple,
 * SemiComplex or Complex (in any letter case). Layouts holds localized captions and LayoutNames
 * the templates' own names at matching indexes. SelectedIndex points into both lists and raises
 * PropertyChanged when it changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using static Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho.BOMSetupDlg;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
  /// <summary>
  /// Interaction logic for LayoutComboControl.xaml
  /// </summary>
  public partial class LayoutComboControl : UserControl, INotifyPropertyChanged
  {
    public BOMTable Table { get; set; }
    
    /// <summary>
    /// Stays 0 when no kept template matches TemplateName, which selects the first kept entry.
    /// </summary>
    private int _index = 0; 
    public int SelectedIndex
    {
      get
      {
        return this._index;
      }
      set
      {
        if (_index != value)
        {
          _index = value;
          OnPropertyChanged("SelectedIndex");
        }
      }
    }

    public List<string> Layouts { get; set; } = new List<string>();
    public List<string> LayoutNames { get; set; } = new List<string>();

    public LayoutComboControl(BOMTable table)
    {
      this.Table = table;
      this.InitializeComponent();
      this.DataContext = this; 

      string templateName = this.Table.Scheme.TemplateName;
      int i = 0;
      // The continue skips both lists and the counter, so i counts only kept templates; for
      // example, templates [Custom, Simple, Complex] with TemplateName Complex end with
      // SelectedIndex 1.
      foreach (var template in this.Table.Scheme.Templates)
      {
        if (string.Compare(template.Name, "Simple", StringComparison.OrdinalIgnoreCase) == 0)
        {
          this.Layouts.Add(Local_Resources.ORTHO_Simple_Layout);
        }
        else if (string.Compare(template.Name, "SemiComplex", StringComparison.OrdinalIgnoreCase) == 0)
        {
          this.Layouts.Add(Local_Resources.ORTHO_Semicomplex_Layout);
        }
        else if (string.Compare(template.Name, "Complex", StringComparison.OrdinalIgnoreCase) == 0)
        {
          this.Layouts.Add(Local_Resources.ORTHO_Complex_Layout);
        }
        else
          continue;

        this.LayoutNames.Add(template.Name);

        // Unlike the case-insensitive filter above, this match is case-sensitive.
        if (template.Name == templateName)
        {
          this.SelectedIndex = i;
        }
        ++i;
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
  }
}
