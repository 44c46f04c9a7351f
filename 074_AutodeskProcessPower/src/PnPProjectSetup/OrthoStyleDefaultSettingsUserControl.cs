/*
 * Edits the default ortho style settings: elbow display (two image-styled radio buttons), whether
 * hidden-line piping is shown, and an XYZ offset plus rotation for the default style. The
 * constructor reads the elbow and hidden-line choices from Ortho project variables. Initialize
 * must be called separately to fill the offset boxes from the default style's config file and to
 * pick up the Piping project's units. TextChanged handlers raise a dirty flag.
 * SaveOrthoStyleDefaultSettings writes both project variables on every call, but rewrites the
 * config file only when that flag is set.
 */
using Autodesk.ProcessPower.Ortho;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
  public partial class OrthoStyleDefaultSettingsUserControl : UserControl
  {
    /// <summary>
    /// Border colours for the elbow buttons in their selected, unselected and hover states. They
    /// stay Empty until InitializeElbowOpts assigns system colours.
    /// </summary>
    private Color m_colSel = Color.Empty;
    private Color m_colUnsel = Color.Empty;
    private Color m_colHilite = Color.Empty;

    /// <summary>
    /// Null when there is no "Ortho" project part. In that case the constructor skips elbow setup,
    /// and both Save and InitializeOffset return at once.
    /// </summary>
    private OrthoProject m_OrthoProject;
    /// <summary>
    /// Assigned only in InitializeOffset. Save parses the distance boxes with it, so it holds the
    /// enum default if Initialize was never called.
    /// </summary>
    private ProjectUnitsType m_ProjectUnitsType;
    private OrthoConfigDefinition m_OrthoConfigDefinition;
    /// <summary>
    /// Set by any edit to the four offset boxes. It gates the config-file rewrite in Save.
    /// </summary>
    private bool m_OffsetWasChanged;

    /// <summary>
    /// Project variable names and values. Reads compare the values case-insensitively, and writes
    /// always use these upper-case forms.
    /// </summary>
    private string m_ProjectVariable_ElbowCenterline = "CURVEDELBOWCENTERLINE";
    private string m_ProjectVariable_ShowHiddenLine = "SHOWHIDDENLINE";
    private string m_ProjectVariableValue_TRUE = "TRUE";
    private string m_ProjectVariableValue_FALSE = "FALSE";

    public OrthoStyleDefaultSettingsUserControl()
    {
      this.InitializeComponent();

      // Returning here skips InitializeElbowOpts, so the controls keep their designer defaults,
      // including the hidden-piping box being checked.
      m_OrthoProject = PlantApplication.ProjectPart("Ortho") as OrthoProject;
      if (m_OrthoProject == null)
        return;

      InitializeElbowOpts();
    }

    /// <summary>
    /// Kept out of the constructor. Call it before Save so offsets are parsed in the project's
    /// units rather than the default enum value.
    /// </summary>
    public void Initialize()
    {
      InitializeOffset();
    }

    #region Save
    public void SaveOrthoStyleDefaultSettings()
    {
      if (m_OrthoProject == null)
        return;

      // Cornered maps to FALSE and anything else to TRUE, the same mapping InitializeElbowOpts
      // reads back.
      if(m_radioBtnCornered.Checked)
        m_OrthoProject.SetProjectVariable(m_ProjectVariable_ElbowCenterline, m_ProjectVariableValue_FALSE);
      else
        m_OrthoProject.SetProjectVariable(m_ProjectVariable_ElbowCenterline, m_ProjectVariableValue_TRUE);

      if(m_chkShowHiddenPiping.Checked)
        m_OrthoProject.SetProjectVariable(m_ProjectVariable_ShowHiddenLine, m_ProjectVariableValue_TRUE);
      else
        m_OrthoProject.SetProjectVariable(m_ProjectVariable_ShowHiddenLine, m_ProjectVariableValue_FALSE);

      if (m_OffsetWasChanged)
      {
        try
        {
          // The file is read again from disk and only fields that parse are overwritten, so the
          // rest of the theme is written back as read. For example, rotation "abc" fails TryParse
          // and the stored rotation stays unchanged.
          string OrthoConfigFile = m_OrthoProject.GetOrthoStyleConfigFile(OrthoProject.DefaultStyleName);

          if (File.Exists(OrthoConfigFile))
          {
            m_OrthoConfigDefinition = Util.Deserialize<OrthoConfigDefinition>(OrthoConfigFile);
            OrthoConfig orthoConfig = m_OrthoConfigDefinition.DefaultTheme;

            double Rotation = double.NaN;
            double OffsetX = double.NaN;
            double OffsetY = double.NaN;
            double OffsetZ = double.NaN;

            if (double.TryParse(textBox_rotation.Text, out Rotation))
              orthoConfig.Rotation = Rotation;

            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(textBox_distanceX.Text, ref OffsetX, m_ProjectUnitsType, false))
              orthoConfig.OffsetX = OffsetX;

            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(textBox_distanceY.Text, ref OffsetY, m_ProjectUnitsType, false))
              orthoConfig.OffsetY = OffsetY;

            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(textBox_distanceZ.Text, ref OffsetZ, m_ProjectUnitsType, false))
              orthoConfig.OffsetZ = OffsetZ;

            Util.Serialize(OrthoConfigFile, m_OrthoConfigDefinition, true);
            // Cleared only after a successful write. If the file is missing or an exception
            // occurs, the flag stays set and the next Save tries again.
            m_OffsetWasChanged = false;
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(this, ex.Message);
        }
      }
    }
    #endregion Save

    #region Initialize
    private void InitializeElbowOpts()
    {
      m_colSel = SystemColors.HotTrack;
      m_colUnsel = SystemColors.ScrollBar;
      m_colHilite = SystemColors.ActiveCaption;

      // Cornered starts selected with its selected image, and curved starts with its unselected
      // image. The project variable below may then flip the choice, and the CheckedChanged
      // handlers swap the images.
      m_radioBtnCornered.BackgroundImage = LocalResources.ortho_cornered_elbow;
      m_radioBtnCornered.BackgroundImageLayout = ImageLayout.Stretch;
      m_radioBtnCornered.FlatAppearance.BorderColor = m_colSel;
      m_radioBtnCornered.Checked = true;

      m_radioBtnCurved.BackgroundImage = LocalResources.ortho_curved_elbow_unsel;
      m_radioBtnCurved.BackgroundImageLayout = ImageLayout.Stretch;
      m_radioBtnCurved.Checked = false;

      string ElbowCenterlineProjectVariable = string.Empty;
      this.m_OrthoProject.GetProjectVariable(this.m_ProjectVariable_ElbowCenterline, ref ElbowCenterlineProjectVariable);
      // Only "TRUE", in any letter case, selects curved. An empty or any other value keeps
      // cornered, so "true" gives curved and "" gives cornered.
      if (String.Compare(ElbowCenterlineProjectVariable, m_ProjectVariableValue_TRUE, StringComparison.OrdinalIgnoreCase) == 0)
        m_radioBtnCurved.Checked = true;
      else
        m_radioBtnCornered.Checked = true;

      // Checked by default. Only a value equal to "FALSE", ignoring case, unchecks it, so a
      // missing variable leaves it checked.
      m_chkShowHiddenPiping.Checked = true;
      string getShowHiddenLinesVariable = string.Empty;
      this.m_OrthoProject.GetProjectVariable(this.m_ProjectVariable_ShowHiddenLine, ref getShowHiddenLinesVariable);
      if (String.Compare(getShowHiddenLinesVariable, m_ProjectVariableValue_FALSE, StringComparison.OrdinalIgnoreCase) == 0)
        m_chkShowHiddenPiping.Checked = false;

    }

    private void InitializeOffset()
    {
      if (m_OrthoProject == null)
        return;

      // Units come from the Piping project part, not the Ortho part. They decide both the display
      // format and how Save parses the text.
      PipingProject pipingProject = PlantApplication.ProjectPart("Piping") as PipingProject;
      this.m_ProjectUnitsType = pipingProject.ProjectUnitsType;

      string file = this.m_OrthoProject.GetOrthoStyleConfigFile(OrthoProject.DefaultStyleName);
      if (File.Exists(file))
      {
        // A read or deserialize failure is swallowed, leaving the boxes as they were.
        try
        {
          m_OrthoConfigDefinition = Util.Deserialize<OrthoConfigDefinition>(file);
          OrthoConfig orthoConfig = m_OrthoConfigDefinition.DefaultTheme;
          // Setting Text fires the TextChanged handlers, which set the dirty flag. That is why the
          // flag is reset after all four assignments.
          this.textBox_distanceX.Text = this.FormatOffset(orthoConfig.OffsetX, this.m_ProjectUnitsType);
          this.textBox_distanceY.Text = this.FormatOffset(orthoConfig.OffsetY, this.m_ProjectUnitsType);
          this.textBox_distanceZ.Text = this.FormatOffset(orthoConfig.OffsetZ, this.m_ProjectUnitsType);
          this.textBox_rotation.Text = orthoConfig.Rotation.ToString();
          this.m_OffsetWasChanged = false;
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// The value is converted to the user's units; for any non-Imperial project " mm" is appended.
    /// Imperial returns the converted string as is.
    /// </summary>
    private string FormatOffset(double InputValue, ProjectUnitsType ProjectType)
    {
      string str = Util.ConvertSizeFromDoubleToUserUnits(InputValue, ProjectType);
      if (!ProjectType.Equals(ProjectUnitsType.Imperial))
        str += " mm";
      return str;
    }

    #endregion Initialize

    #region Events

    private void LearnMoreLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      HelpHookup.InvokeHelp("PROJECTSETUPORTHOLOCATIONOFFSET");
    }

    private void m_radioBtnCurved_CheckedChanged(object sender, EventArgs e)
    {
      // Repaints only when curved is checked and cornered is not, so the images change once the
      // pair is consistent. The cornered handler does the mirror case.
      if ((m_radioBtnCurved.Equals(null) || m_radioBtnCurved.Checked == true) && 
          (m_radioBtnCornered.Equals(null) || m_radioBtnCornered.Checked == false))
      {
        m_radioBtnCurved.BackgroundImage = LocalResources.ortho_curved_elbow;
        m_radioBtnCurved.FlatAppearance.BorderColor = m_colSel;

        m_radioBtnCornered.BackgroundImage = LocalResources.ortho_cornered_elbow_unsel;
        m_radioBtnCornered.FlatAppearance.BorderColor = m_colUnsel;
      }
    }

    private void m_radioBtnCurved_MouseHover(object sender, EventArgs e)
    {
      // The hover highlight applies only to the unchecked button, so the selected border is never
      // overwritten. MouseLeave restores the unselected colour under the same test.
      if (!m_radioBtnCurved.Equals(null) && m_radioBtnCurved.Checked == false)
        m_radioBtnCurved.FlatAppearance.BorderColor = m_colHilite;
    }

    private void m_radioBtnCurved_MouseLeave(object sender, EventArgs e)
    {
      if (!m_radioBtnCurved.Equals(null) && m_radioBtnCurved.Checked == false)
        m_radioBtnCurved.FlatAppearance.BorderColor = m_colUnsel;
    }

    private void m_radioBtnCornered_CheckedChanged(object sender, EventArgs e)
    {
      if ((m_radioBtnCornered.Equals(null) || m_radioBtnCornered.Checked == true) && 
          (m_radioBtnCurved.Equals(null) || m_radioBtnCurved.Checked == false))
      {
        m_radioBtnCornered.BackgroundImage = LocalResources.ortho_cornered_elbow;
        m_radioBtnCornered.FlatAppearance.BorderColor = m_colSel;

        m_radioBtnCurved.BackgroundImage = LocalResources.ortho_curved_elbow_unsel;
        m_radioBtnCurved.FlatAppearance.BorderColor = m_colUnsel;
      }
    }

    private void m_radioBtnCornered_MouseHover(object sender, EventArgs e)
    {
      if (!m_radioBtnCornered.Equals(null) && m_radioBtnCornered.Checked == false)
        m_radioBtnCornered.FlatAppearance.BorderColor = m_colHilite;
    }

    private void m_radioBtnCornered_MouseLeave(object sender, EventArgs e)
    {
      if (!m_radioBtnCornered.Equals(null) && m_radioBtnCornered.Checked == false)
        m_radioBtnCornered.FlatAppearance.BorderColor = m_colUnsel;
    }

    private void m_chkShowHiddenPiping_CheckedChanged(object sender, EventArgs e)
    {
    }

    private void textBox_rotation_TextChanged(object sender, EventArgs e)
    {
      // Any change sets the flag, including the programmatic fill in InitializeOffset, which
      // resets it afterwards.
      m_OffsetWasChanged = true;
    }

    private void textBox_distanceX_TextChanged(object sender, EventArgs e)
    {
      m_OffsetWasChanged = true;
    }

    private void textBox_distanceY_TextChanged(object sender, EventArgs e)
    {
      m_OffsetWasChanged = true;
    }

    private void textBox_distanceZ_TextChanged(object sender, EventArgs e)
    {
      m_OffsetWasChanged = true;
    }

    /// <summary>
    /// Shared by the X, Y and Z boxes. Validation uses PnPIsoSettingsAccess.ProjectUnit, while Save
    /// parses with m_ProjectUnitsType.
    /// </summary>
    private void textBox_distanceXYZ_Validating(object sender, CancelEventArgs e)
    {
      TextBox textBox = sender as TextBox;
      if (textBox == null)
        return;

      double valueInmm = 0;
      if (!ISOUIUtils.ConvertSizeFromUserUnitsToDouble(textBox.Text, ref valueInmm, PnPIsoSettingsAccess.ProjectUnit, true))
      {
        // Cancelling keeps focus in the box, and selecting all the text lets the user retype it at
        // once.
        e.Cancel = true;
        textBox.Select(0, textBox.Text.Length);
      }
    }

    private void textBox_rotation_Validating(object sender, CancelEventArgs e)
    {
      try
      {
        double Rotation = 0;
        // Any double in the current culture passes; there is no range check, so "400" is accepted.
        if (!double.TryParse(textBox_rotation.Text, out Rotation))
        {
          e.Cancel = true;
          textBox_rotation.Select(0, textBox_rotation.Text.Length);
        }
      }
      catch
      {
      }
    }
    #endregion Events
  }
}
