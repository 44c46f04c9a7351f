/*
 * Builds one labelled input row for a single file-name format part, and checks what the user types
 * against that part's rules. The constructor first maps the part's type text to a kind (free text,
 * digits only or pick list). It then either uses the designer's text box or lays a drop-down list
 * over it, filled from the project's pick list of the same type. Text changes and combo selections
 * both run the same validation handler, which shows or hides the red error label and recolours the
 * field. Only after that does it raise PropertyValueChanged, so listeners see the field's current
 * state.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  public partial class DrawingNamePropertyItem : UserControl
  {
    /// <summary>
    /// The format part this row edits; CorrectNameType may change its NameType, and the caller
    /// holds the same object.
    /// </summary>
    private FileNameFormat m_property;
    private ComboBox m_cb_Value = null;
    private const int MAX_LENFTH_FOR_NUMERIC = 10;
    private const int MAX_LENGTH_FOR_STRING = 256;
    /// <summary>
    /// Raised after each text change or committed combo selection, after validation has run, with
    /// this control as sender.
    /// </summary>
    public EventHandler PropertyValueChanged = null;
    public int PropertyTextBoxWidth
    {
      get
      {
        return m_tb_property_value.Width;
      }
      set
      {
        m_tb_property_value.Width = value;
      }
    }

    public DrawingNamePropertyItem(FileNameFormat property)
    {
      InitializeComponent();
      m_property = property;
      // Must run before Initialize, which picks the kind of input control from NameType.
      CorrectNameType(property);
      Initialize();
    }

    // get value in custom format
    public string Value
    {
      get
      {
        // For pick lists the hidden text box stays empty, so the value comes from the combo box;
        // it is empty until the user picks an item.
        if (m_property.NameType == FileNameFormatNameType.PicklistText)
          return m_cb_Value.Text;
        else
          return m_tb_property_value.Text;
      }
    }

    public string Delimiter
    {
      get
      {
        return m_property.Delimiter;
      }
    }

    /// <summary>
    /// Only the string and numeric type names, compared without case against localized resources,
    /// set NameType. Any other type, such as a pick-list name, keeps the NameType it already had.
    /// </summary>
    private void CorrectNameType(FileNameFormat property)
    {
      if (property == null)
        return;

      if (String.Compare(property.Type, LocalResources.IDS_FILE_NAME_FORMAT_TYPE_STRING, StringComparison.OrdinalIgnoreCase) == 0)
      {
        property.NameType = FileNameFormatNameType.GeneralText;
        return;
      }

      if (String.Compare(property.Type, LocalResources.IDS_FILE_NAME_FORMAT_TYPE_NUMERIC, StringComparison.OrdinalIgnoreCase) == 0)
      {
        property.NameType = FileNameFormatNameType.NumbersOnly;
        return;
      }
    }
    /// <summary>
    /// Returns false and leaves the controls as designed when no property was passed.
    /// </summary>
    private bool Initialize()
    {
      // initialize the controls from the property that has been passed in
      if (m_property != null)
      {
        m_lb_name.Text = m_property.Name + " :";
        // Places the error label 3 pixels right of the name label, on the same line, so messages
        // appear next to the caption.
        m_lb_error_msg.Location = new System.Drawing.Point(m_lb_name.Location.X + m_lb_name.Size.Width + 3, m_lb_name.Location.Y);

        // initialize error info
        m_lb_error_msg.Visible = false;

        if (m_property.NameType == FileNameFormatNameType.GeneralText)
        {
          m_tb_property_value.Text = String.Empty;
        }
        else if (m_property.NameType == FileNameFormatNameType.NumbersOnly)
        {
          m_tb_property_value.Text = String.Empty;
        }
        else if (m_property.NameType == FileNameFormatNameType.PicklistText)
        {
          // create a combo box, remove the text
          m_cb_Value = new ComboBox();
          // The combo box takes the text box's place and size, and the text box is hidden, so only
          // one input shows.
          m_cb_Value.Location = m_tb_property_value.Location;
          m_cb_Value.Validating += new CancelEventHandler(m_tb_property_value_Validating);
          m_cb_Value.SelectionChangeCommitted += new EventHandler(m_tb_property_value_TextChanged);
          m_cb_Value.Size = m_tb_property_value.Size;
          m_cb_Value.DropDownStyle = ComboBoxStyle.DropDownList;
          m_cb_Value.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

          Controls.Add(m_cb_Value);
          m_cb_Value.BringToFront();

          m_tb_property_value.Visible = false;

          // The pick list is looked up under the property's Type, so a type with no matching list
          // leaves the combo box empty.
          PnIdProject project = PlantInstance.PlantApplication.ProjectPart("PnId") as PnIdProject;

          // add the items from pick-list to the combobox
          if (project.Picklists.Contains(m_property.Type))
            foreach (PnPPicklistItem p in project.Picklists[m_property.Type])
              m_cb_Value.Items.Add(p.Value);

          // Here we use this trick because the combobox will be selected at beginning
          if (m_cb_Value.Items.Count > 0)
            m_cb_Value.SelectedIndex = -1;
        }

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure sets the message: length, then digits
    /// only, then characters not allowed in file names. Pick-list values skip the first two checks.
    /// </summary>
    private void m_tb_property_value_Validating(object sender, CancelEventArgs e)
    {
      bool bError = false;

      if (m_property.NameType != FileNameFormatNameType.PicklistText)
      {
        // The value is trimmed before the checks, so blank input passes them and goes on to the
        // file-name check.
        string strText = m_tb_property_value.Text.Trim();
        if (!string.IsNullOrEmpty(strText))
        {
          // Check the length
          if (strText.Length > m_property.Length)
          {
            int nMaxLength = m_property.Length;
            // With no positive Length, any non-empty text is longer than the limit, so a default
            // applies. For example, with Length 0 and digits only, "12345678901" has 11
            // characters, which is more than 10, so it is rejected.
            if (m_property.Length <= 0)
            {
              // not specify the max length
              // set a default maximum
              if (m_property.NameType == FileNameFormatNameType.GeneralText)
                nMaxLength = DrawingNamePropertyItem.MAX_LENGTH_FOR_STRING;
              else if (m_property.NameType == FileNameFormatNameType.NumbersOnly)
                nMaxLength = DrawingNamePropertyItem.MAX_LENFTH_FOR_NUMERIC;
            }
            if (strText.Length > nMaxLength)
            {
              //// there is a rule for maximum
              m_lb_error_msg.Text = "(" + string.Format(LocalResources.IDS_WRN_NEW_FILE_EXCEED_LENGTH, nMaxLength.ToString()) + ")";
              bError = true;
            }
          }

          if (m_property.NameType == FileNameFormatNameType.NumbersOnly)
          {
            if (!bError)
            {
              int n = -1;
              // Int32.TryParse also rejects digit strings above 2147483647, and accepts a leading
              // sign.
              if (!Int32.TryParse(strText, out n))
              {
                m_lb_error_msg.Text = "(" + LocalResources.IDS_WRN_NEW_FILE_ONLY_NUMERIC_ACCEPTED + ")";
                bError = true;
              }
            }
          }
        }
      }

      // Need to do common check after doing property check
      // those checks are not overlaped
      if (!bError)
      {
        // valid the rule
        FileHelper.ErrorStatus nErr = FileHelper.IsValidFilename(m_tb_property_value.Text);
        // The file-name check always reads the text box, even for pick lists, and only an
        // invalid-character result counts as an error.
        if (nErr == FileHelper.ErrorStatus.INVALID_CHARS)
        {
          m_lb_error_msg.Text = LocalResources.IDS_FILE_NAME_FORMAT_INVALIDE_FILE_NAME_CHAR;
          bError = true;
        }
      }

      if (bError)
      {
        e.Cancel = true;
        m_lb_error_msg.Visible = true;
        if (m_property.NameType == FileNameFormatNameType.PicklistText)
        {
          m_cb_Value.ForeColor = System.Drawing.Color.White;
          m_cb_Value.BackColor = System.Drawing.Color.Red;
        }
        else
        {
          m_tb_property_value.ForeColor = System.Drawing.Color.White;
          m_tb_property_value.BackColor = System.Drawing.Color.Red;
        }
      }
      else
      {
        e.Cancel = false;
        m_lb_error_msg.Visible = false;
        if (m_property.NameType == FileNameFormatNameType.PicklistText)
        {
          m_cb_Value.ForeColor = System.Drawing.Color.Black;
          m_cb_Value.BackColor = System.Drawing.Color.White;
        }
        else
        {
          m_tb_property_value.ForeColor = System.Drawing.Color.Black;
          m_tb_property_value.BackColor = System.Drawing.Color.White;
        }
      }

      // Raises this control's own Validating event, so a parent form sees the same Cancel value.
      base.OnValidating(e);
    }

    /// <summary>
    /// Marks the text box red and focuses it, without showing the error label.
    /// </summary>
    public void FocusFieldTextBoxError()
    {
      m_tb_property_value.Select();
      m_tb_property_value.ForeColor = System.Drawing.Color.White;
      m_tb_property_value.BackColor = System.Drawing.Color.Red;
    }

    private void m_tb_property_value_TextChanged(object sender, EventArgs e)
    {
      // A fresh CancelEventArgs is passed and then dropped, so typing only updates the error
      // display and never blocks focus.
      m_tb_property_value_Validating(m_tb_property_value, new CancelEventArgs());

      if (PropertyValueChanged != null)
        PropertyValueChanged(this, e);
    }
  }
}
