/*
 * Drives the catalog template editor's file commands, family commands and WPF binding converters
 * around one shared, static template. CurrentCatalogTemplate holds the in-memory CatalogTemplate,
 * the selected family and the main window. The command classes and converters all read or change
 * these static members. New and open flows first show a dialog, then write TemplateInfo (folder,
 * file name, unit), then refresh the main window through mainWin, so mainWin must be assigned
 * before any command runs. Save, Save As and Excel export write the shared Template to disk under
 * the path kept in TemplateInfo.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using CatalogBuilderUI.Models;

using Microsoft.Win32;
using System.Windows.Input;

using System.Windows;
using System.Windows.Controls;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Process-wide state for the editor; every command and converter here reads these static
    /// members instead of receiving them as parameters.
    /// </summary>
    public static class CurrentCatalogTemplate
    {
        /// <summary>
        /// The one template object the UI works on; opening a file copies data into this instance
        /// instead of replacing the reference.
        /// </summary>
        public static CatalogTemplate Template = new CatalogTemplate();

        /// <summary>
        /// The family currently selected in the editor; a null or empty Guid means no real family
        /// is selected, which the family commands check before acting.
        /// </summary>
        public static FamilyTemplate CurrentFamily = new FamilyTemplate(false);

        /// <summary>
        /// Set from outside before any command runs; the command classes and both template flows
        /// call methods on it directly.
        /// </summary>
        public static MainWindow mainWin = null;

        //Create new template
        public static bool NewTemplateCmd(Window parentOwner)
        {
            // The dialog is owned by the caller's window so it stays modal to it; TemplateInfo is
            // read only after the dialog closes with OK.
            CreateTemplateDlg newTemplateDlg = new CreateTemplateDlg { Owner = parentOwner };

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as "do nothing" and returns false.
            if (newTemplateDlg.ShowDialog() == true)
            {
                // The shared template is cleared before new settings are applied, so nothing from
                // the previously open template survives into the new file.
                Template.Clear();
                TemplateSettings settings = new TemplateSettings();
                // IsImperial is compared with both true and false, so when it is neither the unit
                // keeps whatever TemplateSettings sets by default.
                if (TemplateInfo.IsImperial == true)
                    settings.Unit = Autodesk.ProcessPower.PartsRepository.NominalDiameter.Imperial;
                else if (TemplateInfo.IsImperial == false)
                    settings.Unit = Autodesk.ProcessPower.PartsRepository.NominalDiameter.Metric;
                Template.Settings = settings;
                // The new template is saved immediately, so a file exists at this path before the
                // window refreshes or the file is added to the recent list.
                string fullpath = Path.Combine(TemplateInfo.TemplatePathDir, TemplateInfo.TemplateFullName);
                if (!Directory.Exists(TemplateInfo.TemplatePathDir))
                {
                    Directory.CreateDirectory(TemplateInfo.TemplatePathDir);
                }
                Template.Save(fullpath);
                mainWin.UpdateTitle();


                //Update GUI
                mainWin.RefreshForNewCreatedTemplate();

                //add to the Most Recently Used Template Files
                var fileNameWithoutExt = TemplateInfo.TemplateFullName.Substring(0, TemplateInfo.TemplateFullName.Length - 5);
                // The title drops the last five characters of the file name, e.g. "Valves.ctpl"
                // becomes "Valves"; a name with a different-length extension loses a different
                // number of characters.
                var fullPathCtpl = Path.Combine(TemplateInfo.TemplatePathDir, TemplateInfo.TemplateFullName);
                HelperUtils.AddRecentTemplateFile(fileNameWithoutExt, fullPathCtpl);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the user for a .CTPL file and hands the chosen path to the path overload, which
        /// does the loading and state changes.
        /// </summary>
        public static bool OpenTemplateCmd()
        {
            OpenFileDialog dlg = new OpenFileDialog();

            //Fill in the title of Open Template File dialog
            dlg.Title = Properties.Resources.IDS_TEMPLATE_EDIT;
            //Only Catalog Template File can be opened
            dlg.Filter = Properties.Resources.IDS_DLG_FILTER_CATALOGTEMPLATEFILE + " (*.CTPL)|*.CTPL";
            dlg.RestoreDirectory = true;
            dlg.ValidateNames = true;

            //Initialize the open file dialog's open location
            try
            {
                // The dialog starts in the configured template folder when it exists; if the
                // lookup throws or the folder is missing, it starts in the process's current
                // directory.
                string templateOpenDir = HelperUtils.GetTemplateFolder();
                if (Directory.Exists(templateOpenDir))
                {
                    dlg.InitialDirectory = templateOpenDir;
                }
                else
                {
                    dlg.InitialDirectory = Directory.GetCurrentDirectory();
                }
            }
            catch
            {
                dlg.InitialDirectory = Directory.GetCurrentDirectory();
            }

            // Cancel leaves all template state untouched and returns false.
            if (dlg.ShowDialog() == true)
            {
                return OpenTemplateCmd(dlg.FileName);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the file exists and loads, and false otherwise. TemplateInfo is
        /// reset and pointed at the file only after loading succeeds.
        /// </summary>
        public static bool OpenTemplateCmd(string filePath)
        {
            // A missing file returns false without a message; the message box is shown only when
            // the file exists but fails to load.
            if (File.Exists(filePath))
            {
                CatalogTemplate newTemplate;
                bool isImperial;
                // Loading and reading the unit happen before TemplateInfo is touched, so a failure
                // here leaves the previously open template and its path in place.
                try
                {
                    newTemplate = CatalogTemplate.LoadFromXml(filePath);
                    // The unit is decided by comparing the loaded settings' unit with
                    // HelperUtils.Inch; any other unit counts as metric.
                    isImperial = newTemplate.Settings.Unit.Equals(HelperUtils.Inch);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
                var templateFileDir = Path.GetDirectoryName(filePath);
                var templateFileName = Path.GetFileName(filePath);

                // From here on the file counts as loaded: TemplateInfo is cleared and then pointed
                // at the file's folder and name, marked as not new.
                TemplateInfo.CleanTemplateInfo();

                TemplateInfo.IsNew = false;
                TemplateInfo.TemplatePathDir = templateFileDir;
                TemplateInfo.TemplateFullName = templateFileName;

                try
                {
                    TemplateInfo.IsImperial = isImperial;

                    // The loaded data goes into the existing shared Template object, so bindings
                    // and converters that read CurrentCatalogTemplate.Template see it without
                    // rebinding.
                    Template.CopyInfo(newTemplate);

                    //Update main UI
                    mainWin.UpdateTitle();
                    mainWin.RefreshForNewOpenedTemplate();


                    //add to the recent used file
                    var fileTitle = TemplateInfo.TemplateFullName.Substring(0, TemplateInfo.TemplateFullName.Length - 5);
                    // The recent-file path is built with a backslash joiner and the title with the
                    // same five-character trim used in NewTemplateCmd.
                    var fullPath = TemplateInfo.TemplatePathDir + "\\" + TemplateInfo.TemplateFullName;
                    HelperUtils.AddRecentTemplateFile(fileTitle, fullPath);
                }
                catch (Exception)
                {
                }
                // True is returned once TemplateInfo points at the file, even if an exception was
                // thrown while refreshing the UI or updating the recent-file list.
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// string item
    /// </summary>
    public class StringItem : ComboBoxItem
    {
        /// <summary>
        /// Two items are equal when their ToString results match, which means their Content strings
        /// match.
        /// </summary>
        public virtual bool Equals(StringItem obj)
        {
            if (ToString().Equals(obj.ToString()))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Content is cast to string, so an item whose Content is not a string throws here.
        /// </summary>
        public override string ToString()
        {
            return (string)Content;
        }
    }

    #region "converter"

    /// <summary>
    /// Inverts a bool: true becomes false and false becomes true. The value must be a bool or the
    /// cast throws. Binding back returns null.
    /// </summary>
    public class BeSpecifiedControlGraphicPreviewListConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val = (bool)value;
            bool result = true;
            if (val) result = false;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    /// <summary>
    /// Same inversion as the converter above: a true value gives false and a false value gives
    /// true.
    /// </summary>
    public class AllPortCheckConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val = (bool)value;
            bool result = true;
            if (val)
                result = false;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Maps an end-type string to a bool, so bindings can enable or show controls only for certain
    /// end types.
    /// </summary>
    public class EndTypeValueConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string endType = (string)value;
            bool result = false;
            // True for a null or empty string, the exact text "Undefined_ET" (ordinal match), or
            // any end type the PartsRepository utilities classify as wafer-like or flange-like;
            // every other end type gives false.
            if (string.IsNullOrEmpty(endType) ||
                string.Compare(endType, "Undefined_ET", StringComparison.Ordinal) == 0 ||
                Autodesk.ProcessPower.PartsRepository.P3dEndConditionsUtils.IsWaferLike(endType) ||
                Autodesk.ProcessPower.PartsRepository.P3dEndConditionsUtils.IsFlangeLike(endType))
            {
                result = true;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Ignores the bound value and returns the number of family templates in the shared template,
    /// so the count is read again only when the binding updates.
    /// </summary>
    public class FittingCountConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return CurrentCatalogTemplate.Template.FamilyTemplates.Count;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
    /// <summary>
    /// Converts between the nominal-diameter text stored in data and the text shown in a size combo
    /// box, using the default NominalDiameter map.
    /// </summary>
    public class SizeComboBoxConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = null;
            string tmpStr = (string)value;
            if (!string.IsNullOrEmpty(tmpStr))
            {
                // A null or empty input returns null. Otherwise the display string is parsed and
                // the NominalDiameter's ToString form is returned.
                Autodesk.ProcessPower.PartsRepository.NominalDiameter nd = Autodesk.ProcessPower.PartsRepository.NominalDiameter.
                    FromDisplayString(Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap, tmpStr);
                result = nd.ToString();
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back from a null selection gives an empty string instead of null.
            if (value == null)
                return "";
            Autodesk.ProcessPower.PartsRepository.NominalDiameter nd = default(Autodesk.ProcessPower.PartsRepository.NominalDiameter);
            // If TryParse fails, the result stays an empty string; on success the value goes back
            // into display form through ToDisplayString.
            bool success = Autodesk.ProcessPower.PartsRepository.NominalDiameter.
                TryParse(value.ToString(), Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap, ref nd, true);
            var result = "";
            if (success)
            {
                result = nd.ToDisplayString();
            }
            return result;
        }
    }
    /// <summary>
    /// True when the bound GUID string is non-empty, so controls tied to it are enabled only for an
    /// item that has an identifier.
    /// </summary>
    public class GUIDEnableConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string guid = (string)value;
            bool result = true;
            if (string.IsNullOrEmpty(guid))
                result = false;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    #endregion


    /// <summary>
    /// Base ICommand for the menu commands: always executable and doing nothing unless a subclass
    /// overrides CanExecute or Execute.
    /// </summary>
    public class CatalogBuilderCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }
        public virtual void Execute(object parameter)
        {
        }
        /// <summary>
        /// Raises CanExecuteChanged so bound controls query CanExecute again; nothing happens when
        /// no handler is attached.
        /// </summary>
        public void RaidCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

    }

    public class TemplateNewCmd : CatalogBuilderCommand
    {
        /// <summary>
        /// The main window's save-if-changed prompt runs first; choosing cancel there aborts, and
        /// any other answer goes on to the new-template dialog.
        /// </summary>
        public override void Execute(object parameter)
        {
            //If previous Template changed, save it.
            if (CurrentCatalogTemplate.mainWin.SaveCatalogTemplateFile(true) == FileSaveStatus.eCancel)
            {
                return;
            }
            //Create new Template
            CurrentCatalogTemplate.NewTemplateCmd(CurrentCatalogTemplate.mainWin);
        }
    }

    public class TemplateOpenCmd : CatalogBuilderCommand
    {
        /// <summary>
        /// Same save prompt as TemplateNewCmd; on cancel the open dialog is never shown.
        /// </summary>
        public override void Execute(object parameter)
        {
            //If previous Template changed, save it.
            if (CurrentCatalogTemplate.mainWin.SaveCatalogTemplateFile(true) == FileSaveStatus.eCancel)
            {
                return;
            }
            //Open a new Template
            CurrentCatalogTemplate.OpenTemplateCmd();

        }
    }

    public class TemplateSaveCmd : CatalogBuilderCommand
    {
        /// <summary>
        /// SaveBeforeCutover runs before writing, so whatever it does to the shared template is
        /// part of the saved file. The folder is created if needed, and any exception is shown in a
        /// message box.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                CurrentCatalogTemplate.mainWin.SaveBeforeCutover();
                string fullpath = Path.Combine(TemplateInfo.TemplatePathDir, TemplateInfo.TemplateFullName);
                if (!Directory.Exists(TemplateInfo.TemplatePathDir))
                {
                    Directory.CreateDirectory(TemplateInfo.TemplatePathDir);
                }
                CurrentCatalogTemplate.Template.Save(fullpath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    public class TemplateSaveAsCmd : CatalogBuilderCommand
    {

        /// <summary>
        /// Saves the shared template under a name chosen by the user and makes that file the
        /// current template.
        /// </summary>
        public override void Execute(object parameter)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();

            //Fill in the title of open template file dialog
            saveDlg.Title = Properties.Resources.IDS_TEMPLATE_SAVE_TITLE;
            //For only the Catalog Template File can be opened
            saveDlg.Filter = Properties.Resources.IDS_DLG_FILTER_CATALOGTEMPLATEFILE + " (*.CTPL)|*.CTPL";
            saveDlg.ValidateNames = true;
            saveDlg.DefaultExt = "CTPL";
            saveDlg.AddExtension = true;
            saveDlg.RestoreDirectory = true;
            saveDlg.InitialDirectory = TemplateInfo.TemplatePathDir;

            //Create default filename
            string oldfullname = TemplateInfo.TemplateFullName;
            string oldpathdir = TemplateInfo.TemplatePathDir;
            var oldIsNew = TemplateInfo.IsNew;
            // The default name trims the last five characters of the current name and appends
            // "-copy", e.g. "Valves.ctpl" gives "Valves-copy"; the .CTPL extension is added back
            // by DefaultExt and AddExtension.
            string defaultfilename = TemplateInfo.TemplateFullName.Substring(0, oldfullname.Length - 5) + "-copy";
            saveDlg.FileName = defaultfilename;

            // ShowDialog().Value is false on cancel, and nothing changes in that case.
            if (saveDlg.ShowDialog().Value)
            {
                try
                {
                    //Update Pathname and filename global variable first.
                    string fullfilename = saveDlg.FileName;
                    string filepath = Path.GetDirectoryName(fullfilename);
                    string filename = Path.GetFileName(fullfilename);
                    // TemplateInfo is switched to the new path before saving, so SaveBeforeCutover
                    // and the title see the new name. If the save then fails, TemplateInfo is
                    // restored to the previous file.
                    TemplateInfo.IsNew = false;
                    TemplateInfo.TemplatePathDir = filepath;
                    TemplateInfo.TemplateFullName = filename;

                    CurrentCatalogTemplate.mainWin.SaveBeforeCutover();

                    CurrentCatalogTemplate.Template.Save(saveDlg.FileName);
                    CurrentCatalogTemplate.mainWin.UpdateTitle();
                }
                catch (Exception ex)
                {
                    TemplateInfo.IsNew = oldIsNew;
                    TemplateInfo.TemplatePathDir = oldpathdir;
                    TemplateInfo.TemplateFullName = oldfullname;
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }

    public class FamilyNewCmd : CatalogBuilderCommand
    {
        /// <summary>
        /// When a family is selected (non-null Guid), its class name becomes the main window's
        /// default class name before the new family is created, so the new family starts with the
        /// same class.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (CurrentCatalogTemplate.CurrentFamily.Guid != null)
            {
                if (CurrentCatalogTemplate.CurrentFamily.ClassName != CurrentCatalogTemplate.mainWin.DefaultClassName)
                {
                    CurrentCatalogTemplate.mainWin.DefaultClassName = CurrentCatalogTemplate.CurrentFamily.ClassName;
                }
            }
            CurrentCatalogTemplate.mainWin.CreateNewFamily();
            CurrentCatalogTemplate.mainWin.ReInitNavigationPanel();
        }
    }

    public class FamilyDuplicateCmd : CatalogBuilderCommand
    {
        public override void Execute(object parameter)
        {
            // Does nothing unless a family with a non-empty Guid is selected.
            if (String.IsNullOrEmpty(CurrentCatalogTemplate.CurrentFamily.Guid))
            { return; }
            if (CurrentCatalogTemplate.mainWin.DuplicateCurrentFamily())
            {
                // After a successful duplicate, the current family's Guid is cleared unless the
                // view is AddCompleteFittings; the navigation panel is then rebuilt.
                if (CurrentCatalogTemplate.mainWin.ViewState != MainAreaType.AddCompleteFittings)
                {
                    CurrentCatalogTemplate.CurrentFamily.Guid = null;
                }
                CurrentCatalogTemplate.mainWin.ReInitNavigationPanel();
            }
        }
    }

    public class FamilyDeleteCmd : CatalogBuilderCommand
    {
        public override void Execute(object parameter)
        {
            if (String.IsNullOrEmpty(CurrentCatalogTemplate.CurrentFamily.Guid)) { return; }
            // The family is deleted and the navigation panel rebuilt only when the user confirms
            // the prompt.
            if (CurrentCatalogTemplate.mainWin.PromptToRemoveFamily())
            {
                CurrentCatalogTemplate.mainWin.DeleteCurrentFamily();
                CurrentCatalogTemplate.mainWin.ReInitNavigationPanel();
            }
        }
    }
    public class PropertyEditorCmd : CatalogBuilderCommand
    {
        public override void Execute(object parameter)
        {
            // The editor works on data built from the template's current user-defined properties;
            // the template is changed only if the dialog returns true.
            PropertyEditor dlg = new PropertyEditor(new PropertyEditorData
                (CurrentCatalogTemplate.Template.UserDefinedPropertyCollection));
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                // A new collection is filled by the dialog and then assigned in place of the old
                // one, so cancelling leaves the original collection unchanged.
                UserDefinedPropertyCollection savedPropCollection = new UserDefinedPropertyCollection();

                dlg.Save(ref savedPropCollection);
                CurrentCatalogTemplate.Template.UserDefinedPropertyCollection = savedPropCollection;
            }
          
        }
    }
    public class ExportToExcelCmd : CatalogBuilderCommand
    {
        /// <summary>
        /// Export is offered only when the template has at least one family.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (CurrentCatalogTemplate.Template.FamilyCount >= 1)
            {
                return true;
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            try
            {
                // The template is saved to its current path first; the family count is then
                // checked again, and export stops if it is zero.
                new TemplateSaveCmd().Execute(null);
                if (CurrentCatalogTemplate.Template.FamilyCount == 0)
                {
                    return;
                }
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.CheckPathExists = true;
                dlg.Filter = "*.xlsx|*.xlsx";

                dlg.DefaultExt = "xlsx";
                dlg.ValidateNames = true;
                // The suggested workbook name is the template file name without its extension,
                // e.g. "Valves.ctpl" gives "Valves".
                dlg.FileName = Path.GetFileNameWithoutExtension(TemplateInfo.TemplateFullName);

                if (dlg.ShowDialog().Value)
                {
                    string expectedExcelFile = dlg.FileName;
                    // An existing workbook that is read-only stops the export with a message
                    // instead of being overwritten.
                    if (File.Exists(expectedExcelFile) && Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.isFileReadOnly(expectedExcelFile))
                    {
                        MessageBox.Show(Properties.Resources.IDS_FILE_READONLY);
                        return;
                    }
                    try
                    {
                        // The exporter is disposed by the using block whether or not the
                        // conversion throws; conversion exceptions are caught without a message.
                        using (CatalogTemplateExporter excel = new CatalogTemplateExporter())
                        {
                            excel.ConvertCatalogTemplateToXlsFile(CurrentCatalogTemplate.Template, expectedExcelFile);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
   

}
