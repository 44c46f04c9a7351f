/*
 * Edits the isometric label settings for end connections, BOM, spool, cut piece, weld and valve
 * annotations, and stores each choice through PnPIsoSettingsAccess. End-connection text is kept in
 * two forms. The client form is text lines with <FIELD> tags, joined with "$". The iso form is one
 * string with {n} placeholders, a field-name list and "\P" line breaks.
 * FetchFormattedConnectionText turns tagged lines into placeholders, and
 * FormatIsoConfigConnectionText turns iso text back into tagged lines. Most handlers return early
 * while m_bInitializing is set. m_bCoordsInitializing stops ConnectionTextUpdated from writing
 * back while listBox_EndConnAnno_SelectedIndexChanged fills the text boxes.
 */
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnPCIP;
using Autodesk.ProcessPower.PnPCommonMgd;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnPProjectManagerMgd;
using Autodesk.ProcessPower.PnPProjectManagerUI;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.ProjectManager;
using Plant;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class IsometricLabesUserControl : UserControl
    {
        /// <summary>
        /// Maps a stored enclosure-plus-leader state to a combo index from 0 to 4. Both
        /// enclosure-only states share index 1. Any value not listed leaves iIndex at -1.
        /// </summary>
        private void GetIndexFromEnclosurePlusLeaderType(IsoSettingsInteractor.EnclosurePlusLeaderTypeUI EnclosurePlusLeaderType, ref int iIndex)
        {
            iIndex = -1;
            switch (EnclosurePlusLeaderType)
            {
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.kNone:
                    iIndex = 0;
                    break;
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.kEnclosureOnlyEnabled:
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.kEnclosureOnlyDisabledDueTo3DAnnPlacement: // Just use kEnclosureOnlyEnabled since this state is not saved
                    iIndex = 1;
                    break;
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.kBothEnabled:
                    iIndex = 2;
                    break;
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.kLeaderOnlyEnabled:
                    iIndex = 3;
                    break;
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.kLeaderOnlyDisabledDueTo3DAnnPlacement:
                    iIndex = 4;
                    break;
            }
        }

        /// <summary>
        /// Gets a field index from Argument when it is in range, else -1. If the text is not a
        /// number, TryParse sets iIndex to 0, so "abc" with 3 fields returns 0. "5" with 3 fields
        /// returns -1.
        /// </summary>
        private int GetArgumentIndex(string Argument, Collection<string> ConnectionFields)
        {
            int iIndex = -1;
            int.TryParse(Argument, out iIndex);
            if (iIndex >= 0 && iIndex < ConnectionFields.Count)
            {
                return iIndex;
            }
            return -1;
        }

        /// <summary>
        /// Turns iso connection text back into editable prefix lines. It swaps each {i} for
        /// &lt;field i&gt;, cuts the text at the coordinate tag and splits what is left on \P or
        /// \p. Example: fields SIZE, REFERENCE-TO, CO-ORDS, text "DN {0}\P{1}\P{2}", kTo. The text
        /// becomes "DN &lt;SIZE&gt;\P&lt;REFERENCE-TO&gt;\P&lt;CO-ORDS&gt;". Splitting on
        /// "&lt;REFERENCE-TO&gt;" keeps "DN &lt;SIZE&gt;\P", which gives the lines "DN
        /// &lt;SIZE&gt;" and "". bAppendElevation is set to true.
        /// </summary>
        private void FormatIsoConfigConnectionText(Collection<string> MainConnectionFields, string MainConnectionText, IsoSettingsInteractor.ShowCoordinatesUI ShowCoordsFor, ref string[] FinalLines, ref bool bAppendElevation)
        {
            // Cleared before the try, so an exception or an early return still reports no
            // elevation.
            bAppendElevation = false;

            try
            {
                // If the new line char being used is "\P" then we need to replace all instances of it with "\X" and "\x"
                string[] NewLineChars = { "\\P".ToUpper(), "\\P".ToLower() };

                // Any other ShowCoordsFor value leaves this empty, so only a "CO-ORDS" tag can
                // then mark where the text is cut.
                string CoordsField = string.Empty;

                switch (ShowCoordsFor)
                {
                    case IsoSettingsInteractor.ShowCoordinatesUI.kTo:
                        CoordsField = "REFERENCE-TO";
                        break;
                    case IsoSettingsInteractor.ShowCoordinatesUI.kFrom:
                        CoordsField = "REFERENCE-FROM";
                        break;
                    case IsoSettingsInteractor.ShowCoordinatesUI.kInPipeline:
                        CoordsField = "PIPELINE-REFERENCE";
                        break;
                    case IsoSettingsInteractor.ShowCoordinatesUI.kInConnection:
                        CoordsField = "CONNECTION-REFERENCE";
                        break;
                }

                // This only checks whether CO-ORDS is in the field list. It does not depend on the
                // coordinate field or on where CO-ORDS sits in the text.
                if (MainConnectionFields.Contains("CO-ORDS"))
                    bAppendElevation = true;

                // The braces stop "{1}" from matching inside "{10}", so lists with ten or more
                // fields still map each placeholder to its own field.
                for (int i = 0; i < MainConnectionFields.Count; i++)
                {
                    MainConnectionText = MainConnectionText.Replace("{" + i.ToString() + "}", "<" + MainConnectionFields[i] + ">");
                }

                string FormatToUse = string.Empty;

                // The coordinate field for this item is chosen over CO-ORDS. Only one tag is used
                // as the split point.
                if (MainConnectionFields.Contains(CoordsField))
                {
                    FormatToUse = CoordsField;
                }
                else if (MainConnectionFields.Contains("CO-ORDS"))
                {
                    FormatToUse = "CO-ORDS";
                }

                if (!string.IsNullOrEmpty(FormatToUse))
                {
                    string[] Split = { "<" + FormatToUse + ">" };
                    // RemoveEmptyEntries drops empty pieces, so text that is only the tag gives
                    // zero pieces.
                    string[] Lines = MainConnectionText.Split(Split, StringSplitOptions.RemoveEmptyEntries);

                    // Zero pieces, or more than two (the tag found more than once with text
                    // between), returns early and leaves FinalLines as the caller passed it.
                    if (0 == Lines.Length || 2 < Lines.Length)
                    {
                        return;
                    }

                    // Only the first non-empty piece is kept. When text comes before the tag, that
                    // piece is the user prefix and the appended coordinate parts are dropped.
                    MainConnectionText = Lines[0];
                }

                // Both cases of the iso line break are split on. A prefix that ends in \P
                // therefore yields a trailing empty line.
                string[] NewLines = MainConnectionText.Split(NewLineChars, StringSplitOptions.None);
                FinalLines = new string[NewLines.Length];

                for (int iLines = 0; iLines < NewLines.Length; iLines++)
                {
                    FinalLines[iLines] = NewLines[iLines];
                }
            }
            catch
            {
            }
        }

        private void AppendFormat(ref StringBuilder FormatBuilder, string Text)
        {
            FormatBuilder.Append("{");
            FormatBuilder.Append(Text);
            FormatBuilder.Append("}");
        }

        /// <summary>
        /// Builds the iso form from the prefix lines. Prefix tags become {0}..{n-1}, then the
        /// coordinate field and CO-ORDS are added on their own \P lines as {n} and {n+1}. Example:
        /// ["DN &lt;SIZE&gt;"], kTo, bAppendElevation true gives "DN {0}\P{1}\P{2}" with fields
        /// SIZE, REFERENCE-TO, CO-ORDS. FormatIsoConfigConnectionText undoes this. The method
        /// returns true even when an exception is swallowed.
        /// </summary>
        private bool FetchIsoConfigConnectionText(IsoSettingsInteractor.ShowCoordinatesUI ShowCoordsFor, string[] ConnectionTextPrefixLines, bool bAppendElevation, ref Collection<string> ConnectionFields, ref string FormattedText)
        {
            string Prefix = string.Empty;

            // Outputs are reset first, so the caller gets empty text and a fresh list even if a
            // later step throws.
            FormattedText = string.Empty;
            ConnectionFields = new Collection<string>();

            try
            {
                // Fetch the text configured in the iso settings dialog
                StringCollection PCFProperties = new StringCollection();

                // Fetch the prefix
                FetchIsoConfigConnectionPrefix(ConnectionTextPrefixLines, ref PCFProperties, ref Prefix);

                string CoordsField = string.Empty;

                switch (ShowCoordsFor)
                {
                    case IsoSettingsInteractor.ShowCoordinatesUI.kTo:
                        CoordsField = "REFERENCE-TO";
                        break;
                    case IsoSettingsInteractor.ShowCoordinatesUI.kFrom:
                        CoordsField = "REFERENCE-FROM";
                        break;
                    case IsoSettingsInteractor.ShowCoordinatesUI.kInPipeline:
                        CoordsField = "PIPELINE-REFERENCE";
                        break;
                    case IsoSettingsInteractor.ShowCoordinatesUI.kInConnection:
                        CoordsField = "CONNECTION-REFERENCE";
                        break;
                }

                // The prefix fields come first, so their indices match the placeholders already in
                // Prefix. The added fields take the next indices.
                foreach (string Property in PCFProperties)
                {
                    ConnectionFields.Add(Property);
                }

                // There are four layouts, from whether CO-ORDS is appended and whether this item
                // has a coordinate field.
                if (bAppendElevation)
                {
                    if (string.IsNullOrEmpty(CoordsField))
                    {
                        // No coordinate field for this item, so only CO-ORDS is appended at index
                        // Count. The \P separator is skipped when LastStringIsNewLineChar says
                        // Prefix already ends a line.
                        FormattedText = string.Format("{0}{1}{2}", Prefix, LastStringIsNewLineChar(Prefix, "\\P") ? string.Empty : "\\P", "{" + PCFProperties.Count.ToString() + "}");
                        ConnectionFields.Add("CO-ORDS");
                    }
                    else
                    {
                        // Both the coordinate field and CO-ORDS are appended, each on its own
                        // line. They are added to ConnectionFields in the same order as their
                        // indices.
                        FormattedText = string.Format("{0}{1}{2}{3}{4}", Prefix, (LastStringIsNewLineChar(Prefix, "\\P") ? string.Empty : "\\P"), "{" + PCFProperties.Count.ToString() + "}", "\\P", "{" + (PCFProperties.Count + 1).ToString() + "}");
                        ConnectionFields.Add(CoordsField);
                        ConnectionFields.Add("CO-ORDS");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(CoordsField))
                    {
                        // With neither part appended, the iso text is just the prefix and the
                        // field list holds only the prefix tags.
                        FormattedText = string.Format("{0}", Prefix);
                    }
                    else
                    {
                        FormattedText = string.Format("{0}{1}{2}", Prefix, (LastStringIsNewLineChar(Prefix, "\\P") ? string.Empty : "\\P"), "{" + PCFProperties.Count.ToString() + "}");
                        ConnectionFields.Add(CoordsField);
                    }
                }
            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Joins prefix lines with the iso line break "\P".
        /// </summary>
        private void FetchIsoConfigConnectionPrefix(string[] ConnectionTextPrefixLines, ref StringCollection PCFProperties, ref string FormattedPrefix)
        {
            FetchFormattedConnectionText(ConnectionTextPrefixLines, "\\P", ref PCFProperties, ref FormattedPrefix);
        }

        /// <summary>
        /// The client form uses "$" between lines. The method returns true on success and on a
        /// swallowed exception alike.
        /// </summary>
        private bool FetchClientConfigConnectionText(string[] ConnectionLines, ref StringCollection ConnectionFields, ref string FormattedText)
        {
            try
            {
                return FetchFormattedConnectionText(ConnectionLines, "$", ref ConnectionFields, ref FormattedText);
            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Turns tagged lines into format text. Each line is split on "&gt;", then each piece on
        /// "&lt;". Text before "&lt;" is kept as it is, and the tag name is added to Fields with an
        /// {index} placeholder. Example: ["Size &lt;SIZE&gt; x &lt;LEN&gt;", "End"] with "\P" gives
        /// "Size {0} x {1}\PEnd" and Fields SIZE, LEN. Indices start at Fields.Count, so numbering
        /// continues after fields already in the list. Fields must not be null.
        /// </summary>
        private bool FetchFormattedConnectionText(string[] Lines, string NewLineChar, ref StringCollection Fields, ref string FormattedText)
        {
            // Cleared first, so a throw inside the try leaves an empty result, not stale text.
            FormattedText = string.Empty;

            try
            {
                // These are the tags that identify the role of text in these structures
                string[] LeftFieldTags = { "<" };
                string[] RightFieldTags = { ">" };

                StringBuilder FormatBuilder = new StringBuilder();

                for (int iLines = 0; iLines < Lines.Length; iLines++)
                {
                    string Line = Lines[iLines];

                    // A line needs both delimiters to be parsed. A line with only one of them is
                    // copied as literal text.
                    if (Line.Contains("<") && Line.Contains(">"))
                    {
                        string[] Arguments = Line.Split(RightFieldTags, StringSplitOptions.RemoveEmptyEntries);

                        // After splitting on ">", the last piece holds any text after the final
                        // tag and has no "<", so it goes to the literal branch.
                        foreach (string Argument in Arguments)
                        {
                            if (Argument.Contains("<"))
                            {
                                // A piece with more than one "<", such as "a<b<c", splits into
                                // three or more values and matches neither branch, so it adds
                                // nothing.
                                string[] Values = Argument.Split(LeftFieldTags, StringSplitOptions.RemoveEmptyEntries);

                                // If there is no text before the opening delimiter
                                if (Values.Length.Equals(1))
                                {
                                    AppendFormat(ref FormatBuilder, Fields.Count.ToString());

                                    Fields.Add(Values[0]);
                                }
                                else if (Values.Length.Equals(2))
                                {
                                    FormatBuilder.Append(Values[0]);

                                    AppendFormat(ref FormatBuilder, Fields.Count.ToString());

                                    Fields.Add(Values[1]);
                                }
                            }
                            else
                            {
                                FormatBuilder.Append(Argument);
                            }
                        }
                    }
                    else
                    {
                        FormatBuilder.Append(Line);
                    }

                    // The separator goes only between lines, never after the last one.
                    if (!iLines.Equals(Lines.Length - 1))
                    {
                        FormatBuilder.Append(NewLineChar);
                    }
                }

                FormattedText = FormatBuilder.ToString();
            }
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Splits on each character of newLineChar, not on the whole string. With "\P" it returns
        /// true when str ends in '\' or 'P'. So "A\P" and "MAP" both return true, and "A\p" returns
        /// false. Null or empty str returns false.
        /// </summary>
        private bool LastStringIsNewLineChar(string str, string newLineChar)
        {
            if (String.IsNullOrEmpty(str))
            {
                return false;
            }

            return String.IsNullOrEmpty(str.Split(newLineChar.ToCharArray()).LastOrDefault());
        }

        private void comboBox_IsoStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected or the item is not an
            // AvailableIsoType, and then nothing is loaded.
            AvailableIsoType SelectedIsoType = comboBox_IsoStyle.SelectedItem as AvailableIsoType;

            if (SelectedIsoType == null)
            {
                return;
            }

            PnPIsoSettingsAccess.Load(SelectedIsoType.IsoStyleName); // this will load it with "none" for going to "All Styles"
            // After the load, the form is filled again from the settings for the chosen style.
            RefreshForm();
        }

        private void checkedListBox_EndConnectionCoordinates_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the help topic for the "IsometricPropertyNames" key.
        /// </summary>
        private void linkLabel_AvailPropertyNames_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Autodesk.ProcessPower.ProjectManagerUI.HelpHookup.InvokeHelp("IsometricPropertyNames");
        }

        /// <summary>
        /// Stores both text forms for the selected end-connection row. The client form comes from
        /// textBox_ConnectionText. The iso form comes from the prefix box and the
        /// append-coordinates check box.
        /// </summary>
        private void ConnectionTextUpdated()
        {
            // While the list handler fills the boxes, setting checkBox_AppendCoordinates.Checked
            // raises CheckedChanged, which calls this method. The flag stops those half-loaded
            // values from being saved.
            if (m_bCoordsInitializing)
                return;

            int iIndex = listBox_EndConnAnno.SelectedIndex;
            if (iIndex < 0 || iIndex >= listBox_EndConnAnno.Items.Count)
            {
                return;
            }

            StringCollection ConnectionFields = new StringCollection();
            string FormatedText = string.Empty;
            FetchClientConfigConnectionText(textBox_ConnectionText.Lines, ref ConnectionFields, ref FormatedText);

            Collection<string> IsoConnectionFields = null;
            string FormattedIsoText = string.Empty;
            // The list row index is turned into a ShowCoordinatesUI item, which picks the
            // coordinate field the iso text gets.
            FetchIsoConfigConnectionText(GetShowCoordinateItemFromIndex(iIndex), textBox_ConnectionTextPrefix.Lines, checkBox_AppendCoordinates.Checked, ref IsoConnectionFields, ref FormattedIsoText);

            // Both interactors are written for the same item, so the client and iso forms stay in
            // step for that row.
            PnPIsoSettingsAccess.ClientIsoSettingsInteractor.UpdateConnectionText(GetShowCoordinateItemFromIndex(iIndex), ConnectionFields, FormatedText);
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetConnectionText(GetShowCoordinateItemFromIndex(iIndex), FormattedIsoText, IsoConnectionFields);
        }

        /// <summary>
        /// Validated fires after focus leaves the box and validation passes, so text is stored once
        /// per edit, not on each keystroke.
        /// </summary>
        private void textBox_ConnectionText_Validated(object sender, EventArgs e)
        {
            ConnectionTextUpdated();
        }

        private void checkBox_AppendCoordinates_CheckedChanged(object sender, EventArgs e)
        {
            ConnectionTextUpdated();
        }

        private void textBox_ConnectionTextPrefix_Validated(object sender, EventArgs e)
        {
            ConnectionTextUpdated();
        }

        /// <summary>
        /// m_bInitializing makes the handler return while the form is being filled, so setting the
        /// selection in code does not write back to the settings. The X enclosure enable state is
        /// also not touched then.
        /// </summary>
        private void comboBox_BOM_EnclosureType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsEnclosureType = GetEnclosureTypeFromBOMIndex(comboBox_BOM_EnclosureType.SelectedIndex);

            // If Enclosure Type is Box-no-stem or Box-stem or Ellipse-no-stem or Ellipse-stem
            if (comboBox_BOM_EnclosureType.SelectedIndex <= 4)
            {
                checkBox_BOM_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_BOM_XEnclosure.Enabled = false;
            }
        }

        private void comboBox_BOM_Numbering_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsNumbering = GetNumberingTypeFromBOMIndex(comboBox_BOM_Numbering.SelectedIndex);
        }

        private void comboBox_BOM_LeaderLineStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsLeaderLineType = GetLeaderLineTypeFromIndex(comboBox_BOM_LeaderLineStyles.SelectedIndex);
        }

        private void comboBox_Spool_Numbering_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsNumbering = GetNumberingTypeFromSpoolIndex(comboBox_Spool_Numbering.SelectedIndex);
        }

        private void comboBox_Spool_EnclosureType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsEnclosureType = GetEnclosureTypeFromSpoolIndex(comboBox_Spool_EnclosureType.SelectedIndex);

            // If Enclosure Type is Box-no-stem or Box-stem or Ellipse-no-stem or Ellipse-stem
            if (comboBox_Spool_EnclosureType.SelectedIndex <= 4)
            {
                checkBox_Spool_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_Spool_XEnclosure.Enabled = false;
            }
        }

        private void comboBox_Spool_LeaderLineStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsLeaderLineType = GetLeaderLineTypeFromSpoolIndex(comboBox_Spool_LeaderLineStyles.SelectedIndex);
        }

        /// <summary>
        /// The index is read with the spool numbering mapping, so the order of this combo's items
        /// has to match the spool combo.
        /// </summary>
        private void comboBox_Cut_Numbering_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsNumbering = GetNumberingTypeFromSpoolIndex(comboBox_Cut_Numbering.SelectedIndex);
        }

        private void comboBox_Cut_EnclosureType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsEnclosureType = GetEnclosureTypeFromCutPieceIndex(comboBox_Cut_EnclosureType.SelectedIndex);

            // If Enclosure Type is Box-no-stem or Box-stem or Ellipse-no-stem or Ellipse-stem
            if (comboBox_Cut_EnclosureType.SelectedIndex <= 4)
            {
                checkBox_Cut_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_Cut_XEnclosure.Enabled = false;
            }
        }

        /// <summary>
        /// This uses the general leader-line mapping, while the spool handler uses a spool-specific
        /// one.
        /// </summary>
        private void comboBox_Cut_LeaderLineStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsLeaderLineType = GetLeaderLineTypeFromIndex(comboBox_Cut_LeaderLineStyles.SelectedIndex);
        }

        private void comboBox_Weld_Numbering_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.WeldAnnotationsNumbering = GetNumberingTypeFromWeldIndex(comboBox_Weld_Numbering.SelectedIndex);
        }

        private void comboBox_Weld_EnclosureTypeShop_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }


            // In both weld enclosure combos the last item counts as off for that weld kind.
            PnPIsoSettingsAccess.IsoSettingsInteractor.WeldShopAnnotationsEnclosureType = GetEnclosureTypeFromWeldShopIndex(comboBox_Weld_EnclosureTypeShop.SelectedIndex);

            // If Enclosure Type is Box-no-stem or Box-stem or Ellipse-no-stem or Ellipse-stem
            if (comboBox_Weld_EnclosureTypeShop.SelectedIndex <= 4)
            {
                checkBox_Weld_Shop_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_Weld_Shop_XEnclosure.Enabled = false;
            }

            // WeldsToNumber is rebuilt from both combos. Example: shop on its last item and field
            // on any other gives bShopEnabled false and bFieldEnabled true.
            bool bShopEnabled = !(comboBox_Weld_EnclosureTypeShop.SelectedIndex.Equals(comboBox_Weld_EnclosureTypeShop.Items.Count - 1));
            bool bFieldEnabled = !(comboBox_Weld_EnclosureTypeField.SelectedIndex.Equals(comboBox_Weld_EnclosureTypeField.Items.Count - 1));

            PnPIsoSettingsAccess.IsoSettingsInteractor.WeldsToNumber = GetWeldsToNumberFromWeldIndex(bFieldEnabled, bShopEnabled);
        }

        /// <summary>
        /// Mirrors the shop handler. It also rebuilds WeldsToNumber from both combos, so a change
        /// to either one keeps the setting in step.
        /// </summary>
        private void comboBox_Weld_EnclosureTypeField_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.WeldFieldAnnotationsEnclosureType = GetEnclosureTypeFromWeldFieldIndex(comboBox_Weld_EnclosureTypeField.SelectedIndex);

            // If Enclosure Type is Box-no-stem or Box-stem or Ellipse-no-stem or Ellipse-stem
            if (comboBox_Weld_EnclosureTypeField.SelectedIndex <= 4)
            {
                checkBox_Weld_Field_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_Weld_Field_XEnclosure.Enabled = false;
            }

            bool bShopEnabled = !(comboBox_Weld_EnclosureTypeShop.SelectedIndex.Equals(comboBox_Weld_EnclosureTypeShop.Items.Count - 1));
            bool bFieldEnabled = !(comboBox_Weld_EnclosureTypeField.SelectedIndex.Equals(comboBox_Weld_EnclosureTypeField.Items.Count - 1));

            PnPIsoSettingsAccess.IsoSettingsInteractor.WeldsToNumber = GetWeldsToNumberFromWeldIndex(bFieldEnabled, bShopEnabled);
        }

        private void comboBox_Weld_LeaderLineStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.WeldAnnotationsLeaderLineType = GetLeaderLineTypeFromIndex(comboBox_Weld_LeaderLineStyle.SelectedIndex);
        }

        private void comboBox_ControlValvesStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForControlValves = GetEnclosurePlusLeaderTypeForCV(comboBox_ControlValvesStyle.SelectedIndex);

            // Only index 1, enclosure only, allows the X enclosure option. Any other choice
            // disables it.
            if (comboBox_ControlValvesStyle.SelectedIndex == 1) // enclosure only
            {
                checkBox_Valve_CV_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_Valve_CV_XEnclosure.Enabled = false;
            }
        }


        private void comboBox_NonControlValvesStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForNonControlValves = GetEnclosurePlusLeaderTypeForNCV(comboBox_NonControlValvesStyle.SelectedIndex);

            if (comboBox_NonControlValvesStyle.SelectedIndex == 1) // enclosure only
            {
                checkBox_Valve_NCV_XEnclosure.Enabled = true;
            }
            else
            {
                checkBox_Valve_NCV_XEnclosure.Enabled = false;
            }
        }

        /// <summary>
        /// The iso style items are owner-drawn, and the drawing is passed to IsometricPaths.
        /// </summary>
        private void comboBox_IsoStyle_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            IsometricPaths.DrawIsoStyleItems(sender, e, comboBox_IsoStyle);
        }

        /// <summary>
        /// Loads the stored client and iso text for the selected row into the edit boxes. The iso
        /// text is turned back into prefix lines plus the append flag. An out-of-range index only
        /// disables m_btnClassProperty, and the fetch still runs with that index inside the try.
        /// </summary>
        private void listBox_EndConnAnno_SelectedIndexChanged(object sender, EventArgs e)
        {
            int iIndex = listBox_EndConnAnno.SelectedIndex;

            bool bEnable = true;

            m_btnClassProperty.Enabled = bEnable;

            if (iIndex < 0 || iIndex >= listBox_EndConnAnno.Items.Count)
            {
                bEnable = false;

                m_btnClassProperty.Enabled = bEnable;
            }

            // The flag is cleared after the try/catch, not in a finally. The catch takes every
            // exception, so the clearing line is always reached.
            m_bCoordsInitializing = true;
            try
            {
                // Fetch the connection text to show on UI
                StringCollection ConnectionFields = null;
                string FormattedText = string.Empty;

                PnPIsoSettingsAccess.ClientIsoSettingsInteractor.FetchConnectionText(GetShowCoordinateItemFromIndex(iIndex), ref ConnectionFields, ref FormattedText);

                // The interactor turns the stored fields and format text into lines for the
                // multi-line box.
                textBox_ConnectionText.Lines = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.FormatClientConfigConnectionText(ConnectionFields, FormattedText);

                string FormattedIsoText = string.Empty;
                Collection<string> IsoConnectionFields = new Collection<string>();
                PnPIsoSettingsAccess.IsoSettingsInteractor.GetConnectionText(GetShowCoordinateItemFromIndex(iIndex), ref FormattedIsoText, ref IsoConnectionFields);

                string[] ConnectionTextLines = null;
                bool bAppendCoordinates = false;
                // bAppendCoordinates comes from whether CO-ORDS is in the stored field list, and
                // it sets the check box below.
                FormatIsoConfigConnectionText(IsoConnectionFields, FormattedIsoText, GetShowCoordinateItemFromIndex(iIndex), ref ConnectionTextLines, ref bAppendCoordinates);

                textBox_ConnectionTextPrefix.Lines = ConnectionTextLines;

                checkBox_AppendCoordinates.Checked = bAppendCoordinates;
            }
            catch
            {
            }

            m_bCoordsInitializing = false;

        }

        /// <summary>
        /// Needs a selected row, but the item changed comes from the check box's Tag, read as an
        /// integer, not from the list selection. A missing or non-numeric Tag changes nothing.
        /// </summary>
        private void checkBox_ShowEndConnection_CheckedChanged(object sender, EventArgs e)
        {

            if (m_bInitializing)
            {
                return;
            }

            int iIndex = listBox_EndConnAnno.SelectedIndex;
            if (iIndex < 0 || iIndex >= listBox_EndConnAnno.Items.Count)
            {
                return;
            }

            CheckBox CheckBox = sender as CheckBox;
            int iControlIndex;
            if (CheckBox != null && CheckBox.Tag != null && int.TryParse(CheckBox.Tag.ToString(), out iControlIndex))
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.SetShowCoordinatesFor(GetShowCoordinateItemFromIndex(iControlIndex), CheckBox.Checked);
            }

        }

        /// <summary>
        /// All three axis labels are written together whenever any of the boxes is validated.
        /// </summary>
        private void textBox_XYZ_Validated(object sender, EventArgs e)
        {
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetXYZAnnotationLabels(textBox_X.Text, textBox_Y.Text, textBox_Z.Text);
        }

        /// <summary>
        /// The controls are enabled or disabled even during initialization. Only the write to
        /// EnableBOMAnnotations is skipped then.
        /// </summary>
        private void checkBox_BOM_CheckedChanged(object sender, EventArgs e)
        {
            bool bEnabled = checkBox_BOM.Checked;

            label_BOM_Numbering.Enabled = bEnabled;
            comboBox_BOM_Numbering.Enabled = bEnabled;
            checkBox_BOM_ShowInIsoPlane.Enabled = bEnabled;

            if (bEnabled)
            {
                // The X enclosure box is set from the stored enclosure type, not from the combo,
                // when BOM annotations are switched on.
                CheckXEnclosureCheckBox(checkBox_BOM_XEnclosure, PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsEnclosureType);
            }
            else
            {
                checkBox_BOM_XEnclosure.Enabled = false;
            }
            label_BOM_EnclosureType.Enabled = bEnabled;
            comboBox_BOM_EnclosureType.Enabled = bEnabled;

            label_BOM_LeaderLine.Enabled = bEnabled;
            comboBox_BOM_LeaderLineStyles.Enabled = bEnabled;

            label_BOM_B.Enabled = bEnabled;
            textBox_BOM_B.Enabled = bEnabled;

            label_BOM_F.Enabled = bEnabled;
            textBox_BOM_F.Enabled = bEnabled;

            label_BOM_G.Enabled = bEnabled;
            textBox_BOM_G.Enabled = bEnabled;

            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.EnableBOMAnnotations = bEnabled;
        }

        private void checkBox_Welds_CheckedChanged(object sender, EventArgs e)
        {
            bool bEnabled = checkBox_Welds.Checked;

            checkBox_Weld_ShowInIsoPlane.Enabled = bEnabled;

            // Each X enclosure box stays disabled while its enclosure combo is on the last (off)
            // item, as in the enclosure handlers.
            if (bEnabled)
            {
                if (comboBox_Weld_EnclosureTypeField.SelectedIndex.Equals(comboBox_Weld_EnclosureTypeField.Items.Count - 1))
                {
                    checkBox_Weld_Field_XEnclosure.Enabled = false;
                }
                else
                {
                    CheckXEnclosureCheckBox(checkBox_Weld_Field_XEnclosure, PnPIsoSettingsAccess.IsoSettingsInteractor.WeldFieldAnnotationsEnclosureType);
                }

                if (comboBox_Weld_EnclosureTypeShop.SelectedIndex.Equals(comboBox_Weld_EnclosureTypeShop.Items.Count - 1))
                {
                    checkBox_Weld_Shop_XEnclosure.Enabled = false;
                }
                else
                {
                    CheckXEnclosureCheckBox(checkBox_Weld_Shop_XEnclosure, PnPIsoSettingsAccess.IsoSettingsInteractor.WeldShopAnnotationsEnclosureType);
                }
            }
            else
            {
                checkBox_Weld_Shop_XEnclosure.Enabled = false;
                checkBox_Weld_Field_XEnclosure.Enabled = false;
            }


            label_Weld_LeaderLine.Enabled = bEnabled;
            comboBox_Weld_LeaderLineStyle.Enabled = bEnabled;

            label_Weld_Numbering.Enabled = bEnabled;
            comboBox_Weld_Numbering.Enabled = bEnabled;

            label_Weld_EnclosureTypeShop.Enabled = bEnabled;
            comboBox_Weld_EnclosureTypeShop.Enabled = bEnabled;


            label_Weld_EnclosureTypeField.Enabled = bEnabled;
            comboBox_Weld_EnclosureTypeField.Enabled = bEnabled;

            // The enable states above are applied during initialization too. Only the stored
            // EnableWeldAnnotations flag waits until initialization is over.
            if (m_bInitializing)
            {
                return;
            }
            PnPIsoSettingsAccess.IsoSettingsInteractor.EnableWeldAnnotations = bEnabled;

        }
    }
}
