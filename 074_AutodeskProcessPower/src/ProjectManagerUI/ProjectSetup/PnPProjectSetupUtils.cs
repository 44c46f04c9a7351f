/*
 * Provides static helpers for the project setup UI, plus a WPF converter that turns a theme's
 * stored iso filter into a readable component list. Iso filters travel one path: a filter name is
 * looked up through IsoSettingsInteractor, a field filter's template is expanded with its fields,
 * ISOUIHelper.ParseFilter splits the text into profiles, and the profiles become either a
 * component string with a property dictionary or a list of ComponentDetail rows. Other helpers
 * choose a spec, keep joint descriptions in the project string table, copy iso style folders and
 * pick metric or imperial display. They also launch the external iso configuration editor and
 * translate data-link names. Most helpers read the current project through PlantApplication and
 * return a fallback value when no project or Piping part is available.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Documents;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using System.Collections.Generic;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// WPF value converter that works one way only: the binding's ConverterParameter chooses which
    /// filter of a ThemeData is shown, and only the component part of ParseCompsAndProps reaches
    /// the UI.
    /// </summary>
    public class IsoConfigToFilterString : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Parameters are matched case-insensitively, so "End" selects EndsWith, and any unmatched
        /// text selects the general Filter. If value is not a ThemeData, the null-conditional
        /// passes null on, and ParseCompsAndProps returns an empty string for it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var themeData = value as ThemeData;
            var p = parameter.ToString();
            string filter = string.Empty;
            if (string.Compare(p, "start", StringComparison.OrdinalIgnoreCase) == 0)
            {
                filter = PnP3dUtils.ParseCompsAndProps(themeData?.StartsWith).Item1;
            }
            else if (string.Compare(p, "end", StringComparison.OrdinalIgnoreCase) == 0)
            {
                filter = PnP3dUtils.ParseCompsAndProps(themeData?.EndsWith).Item1;
            }
            else if (string.Compare(p, "contain", StringComparison.OrdinalIgnoreCase) == 0)
            {
                filter = PnP3dUtils.ParseCompsAndProps(themeData?.Contains).Item1;
            }
            else if (string.Compare(p, "containonly", StringComparison.OrdinalIgnoreCase) == 0)
            {
                filter = PnP3dUtils.ParseCompsAndProps(themeData?.ContainsOnly).Item1;
            }
            else if (string.Compare(p, "notcontain", StringComparison.OrdinalIgnoreCase) == 0)
            {
                filter = PnP3dUtils.ParseCompsAndProps(themeData?.NotContains).Item1;
            }
            else
            {
                filter = PnP3dUtils.ParseCompsAndProps(themeData?.Filter).Item1;
            }

            return filter;
        }

        /// <summary>
        /// Converting back is not supported, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    public class PnP3dUtils
    {
        #region Constants
        /// <summary>
        /// Paired with ReplacedCombinationChars: GetDisplayName rewrites "(%)" in a property name
        /// to "_" before it looks the name up, so "Size(%)Unit" is searched as "Size_Unit".
        /// </summary>
        public static string CombinationCharsInTableColumn = "_";
        public static string ReplacedCombinationChars = "(%)";
        public const string EngineeringItems = "EngineeringItems";
        public const string NominalDiameter = "NominalDiameter";
        public const string PipeRunComponent = "PipeRunComponent";
        public const string Fasteners = "Fasteners";

        public const string LineNumberTag = "Line Number Tag";
        public const string PipeLineGroupClassName = "P3dLineGroup";


        /// <summary>
        /// Numeric values are compared against the int returned by a task dialog; Cancel = 2 is the
        /// value matched in SaveChangesToIsoStyleTaskDlg.
        /// </summary>
        public enum TaskDialogResult
        {
            OK = 1,
            Cancel = 2
        }
        #endregion
        #region General
        //GetNewIsoStyleButtonImage
        public static Bitmap GetNewIsoStyleButtonImage()
        {
            return HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ISO_NEW_STYLE");
        }
        //GetCurrentSpec
        public static string GetCurrentSpec()
        {
            Autodesk.ProcessPower.P3dUI.UISettings UISettings = new Autodesk.ProcessPower.P3dUI.UISettings();
            string curSpec = UISettings.CurrentSpec;
            if (string.IsNullOrEmpty(curSpec))
            {
                // The specs cache is cleared before AllSpecs is read, so the fallback choice comes
                // from a freshly built list.
                UISettings.ClearSpecsCache();
                StringCollection specs = UISettings.AllSpecs();
                if (specs.Count > 0)
                {
                    if (specs.Contains("CS300") == true)
                    {
                        curSpec = "CS300";
                    }
                    else
                    {
                        curSpec = specs[0];
                    }
                }
            }
            return curSpec;
        }

        //GetSpecProperties
        private static StringCollection GetSpecProperties(string spec,
                                                                string part,
                                                                bool bPart)
        {
            // default(StringCollection) is null, so every early exit returns null rather than an
            // empty collection, and callers must check for it.
            StringCollection scProperties = default(StringCollection);
            SpecManager specMgr = SpecManager.GetSpecManager();
            if (specMgr == null)
            {
                return scProperties;
            }
            PartsRepository.PartsRepository repository = specMgr.GetRepository(spec);
            if (repository == null)
            {
                return scProperties;
            }
            // Properties are read only for a part type the spec's repository knows. bPart chooses
            // part properties over port properties, and the false argument is passed through as
            // written.
            bool bRet = repository.PartTypeExists(part);
            if (bRet == true)
            {
                if (bPart == true)
                {
                    return repository.GetPartPropertyNames(part, false);
                }
                else
                {
                    return repository.GetPortPropertyNames(part);
                }
            }
            return scProperties;
        }

        //GetSpecPropertiesForPart
        public static StringCollection GetSpecPropertiesForPart(string spec, string part)
        {
            // GetSpecPropertiesForPart and GetSpecPropertiesForPort are thin wrappers that fix the
            // bPart flag, so both can return null in the same cases.
            return GetSpecProperties(spec, part, true);
        }

        //GetSpecPropertiesForPort
        public static StringCollection GetSpecPropertiesForPort(string spec, string part)
        {
            return GetSpecProperties(spec, part, false);
        }

        //GetJointDescription
        public static string GetJointDescription(P3dJoint joint)
        {
            // Starts from the description stored on the joint and replaces it with the string
            // table entry keyed by joint.Name when the lookup succeeds, so the stored text is the
            // fallback.
            var description = joint.Description;

            //translate description
            var pApp = PlantApplication.CurrentProject;
            if (pApp != null)
            {
                AppStringTableReader sReader = pApp.GetStringTableReader();
                if (sReader != null)
                {
                    string localizedDescription = string.Empty;
                    bool result = sReader.FindLocalizedString(
                        AppStringTableReader.StringTableType.JointPropertyValues,
                        joint.Name,
                        ref localizedDescription);
                    if (result)
                    {
                        description = localizedDescription;
                    }
                }
            }

            return description;
        }

        //SetJointDescription
        public static void SetJointDescription(P3dJoint joint, string jointDescription)
        {
            // Writes the new text both on the joint and into the JointPropertyValues string table
            // under the same joint.Name key that GetJointDescription reads. Without a current
            // project, only the joint is updated.
            joint.Description = jointDescription;

            //save joint description to StringTable
            var pApp = PlantApplication.CurrentProject;
            if (pApp != null)
            {
                AppStringTableReader stringTableReader = pApp.GetStringTableReader();
                if (stringTableReader != null)
                {
                    stringTableReader.SetLocalizedString(
                        AppStringTableReader.StringTableType.JointPropertyValues,
                        joint.Name,
                        string.Empty,
                        jointDescription);
                }
            }
        }

        /// <summary>
        /// Shows the save prompt only when the current iso style is marked modified; otherwise the
        /// result stays OK and nothing is saved.
        /// </summary>
        public static TaskDialogResult SaveChangesToIsoStyleTaskDlg()
        {
            TaskDialogResult result = TaskDialogResult.OK;
            string currentIsoStyleName = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;

            if (PnPIsoSettingsAccess.IsoSettingsManager.LoadIsoSettings(currentIsoStyleName).IsoStyleModified)
            {
                string appName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
                // The dialog layout is loaded from a XAML resource in this assembly through a
                // relative component URI built from the assembly's full name.
                Uri file = new Uri(
                    appName + ";component/ProjectSetup/PnPProjectSetupTaskDialog.xaml", UriKind.Relative);
                Autodesk.Windows.TaskDialog dlg =
                    Autodesk.Windows.TaskDialog.CreateFromFile(
                    file,
                    "PnPProjectSetup.SaveChangesToIsoStyle",
                    null);
                IntPtr pMainWnd = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
                // The dialog is owned by the main application window. A return of Cancel (2) gives
                // Cancel, 1002 saves the iso settings and keeps OK, and any other value returns OK
                // without saving.
                int dr = dlg.Show(pMainWnd);
                switch (dr)
                {
                    case (int)TaskDialogResult.Cancel:
                        result = TaskDialogResult.Cancel;
                        break;
                    case 1002:
                        // save isoStyle changes
                        PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings();
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        //CheckText
        public static bool CheckText(string strText, out double dValue)
        {
            dValue = 0;
            if (string.IsNullOrEmpty(strText))
            {
                return false;
            }
            bool bRet = true;
            try
            {
                dValue = Convert.ToDouble(strText);
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Defaults to imperial (true) when no project is open or it has no Piping part. MetricDD
        /// and MetricM both give false.
        /// </summary>
        public static bool IsImperialProject()
        {
            var pApp = PlantApplication.CurrentProject;
            if (pApp == null)
            {
                return true;
            }
            PipingProject pipingSetting = pApp.ProjectParts["Piping"] as PipingProject;
            if (pipingSetting == null)
            {
                return true;
            }
            return pipingSetting.ProjectUnitsType == Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Imperial;
        }

        /// <summary>
        /// Copies the units-specific "Default" template folder under the install path and current
        /// UI culture name into a new style folder named targetStyleName in the iso path. A units
        /// type other than Imperial, MetricDD or MetricM leaves sourceDir empty, so nothing is
        /// copied.
        /// </summary>
        public static void CopyDefaultStyle(string targetStyleName)
        {
            string installPath = RegUtils.GetLocalMachineVerticalEnvPath();

            System.Globalization.CultureInfo cInfo = System.Globalization.CultureInfo.CurrentUICulture;
            string dir = Path.Combine(installPath, cInfo.Name);

            // Get Project Units to find which style to use for Piping Project
            PipingProject pipsetting = PlantApplication.ProjectPart("Piping") as PipingProject;
            string sourceDir = string.Empty;
            switch (pipsetting.ProjectUnitsType)
            {
                case ProjectUnitsType.Imperial:
                    sourceDir = Path.Combine(dir + @"\ISOProjectTemplates\Imperial", "Default");
                    break;

                case ProjectUnitsType.MetricDD:
                case ProjectUnitsType.MetricM:
                    sourceDir = Path.Combine(dir + @"\ISOProjectTemplates\Metric", "Default");
                    break;

                default:
                    break;
            }
            if (!string.IsNullOrEmpty(sourceDir))
            {
                string path = Path.Combine(PnPIsoFilePathsManager.GetIsoPath(), targetStyleName);

                CopyStyle(sourceDir, path);
            }
        }

        /// <summary>
        /// The DirectoryInfo constructor throws on an invalid target name. The catch shows a
        /// warning listing the forbidden characters and returns without copying anything.
        /// </summary>
        public static void CopyStyle(string sourceDirectory, string targetDirectory)
        {
            DirectoryInfo source, target;

            source = new DirectoryInfo(sourceDirectory);

            try
            {
                target = new DirectoryInfo(targetDirectory);
            }
            catch
            {
                MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_WRONG_NAME + "\\ / : * ? \" < > | =",
                    LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CopyAll(source, target);
        }

        /// <summary>
        /// Recursively copies a folder tree and renames each file along the way: its name is
        /// lowercased, and the lowercased source folder name is replaced by the target folder name
        /// as written. For example, copying folder "Default" to "MyStyle" turns "Default_a.xml"
        /// into "MyStyle_a.xml". Existing files are overwritten.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }
            string targetIsoName = target.Name;
            string sourceIsoName = source.Name.ToLower();

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                string file = fi.Name.ToLower();
                // In recursive calls, source and target are the subfolder pair, so deeper files
                // only have the subfolder's own name swapped, and their names otherwise just end
                // up lowercased.
                file = file.Replace(sourceIsoName, targetIsoName);
                fi.CopyTo(Path.Combine(target.ToString(), file), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {

                // Every subfolder is created in the target, but DRAWINGS, MESSAGES, CUT and MTO
                // (compared case-insensitively) are not recursed into, so they arrive empty.
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                if (diSourceSubDir.Name.ToUpper()!="DRAWINGS" &&
                    diSourceSubDir.Name.ToUpper()!="MESSAGES" &&
                    diSourceSubDir.Name.ToUpper()!="CUT" &&
                    diSourceSubDir.Name.ToUpper()!="MTO")
                    CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }
        #endregion

        #region Imperial-Metric
        //ToDisplayNominalSize
        public static string ToDisplayNominalSize(string size)
        {
            // Appends the project's unit suffix (metric unless the project is imperial) to the
            // bare size, parses it with the default map and, for MetricM projects, swaps to the
            // alternative nominal diameter before formatting. Without a Piping part, it returns an
            // empty string.
            var units = PartsRepository.NominalDiameter.Imperial;
            PipingProject pipingSetting = PlantApplication.ProjectPart("Piping") as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (pipingSetting != null)
            {
                if (pipingSetting.ProjectUnitsType != Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Imperial)
                {
                    units = PartsRepository.NominalDiameter.Metric;
                }
                var fullName = size + units;
                var diameter = PartsRepository.NominalDiameter.FromDisplayString(NominalDiameterMap.DefaultMap, fullName);
                if(pipingSetting.ProjectUnitsType == Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.MetricM)
                {
                    diameter = diameter.GetAlternativeND(NominalDiameterMap.DefaultMap);
                }
                return diameter.ToDisplayString(NominalDiameterMap.DefaultMap);
            }

            return string.Empty;
        }
        #endregion

        #region  Parse Component Details

        /// <summary>
        /// Takes a filter name, not filter text, and returns the comma-joined components of all
        /// profiles, or the localized "any components" text when there are none, plus a property
        /// dictionary. An empty name or an unknown filter gives an empty string and an empty
        /// dictionary. Unlike ParseComponentDetails, the text is not sanitized before parsing.
        /// </summary>
        public static (string, Dictionary<string, string>) ParseCompsAndProps(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return (string.Empty, new Dictionary<string, string>());
            }
            var isoFilter = PnPIsoSettingsAccess.IsoSettingsInteractor.GetFilter(filter);
            if (isoFilter == null)
            {
                return (string.Empty, new Dictionary<string, string>());
            }
            var filterString = isoFilter.Filter;

            var fieldFilter = isoFilter as IsoFieldFilter;
            if (fieldFilter != null)
            {
                // Field filters store a composite format template, and their field values fill its
                // {0}, {1}… placeholders to produce the real filter text.
                filterString = string.Format(fieldFilter.Template, fieldFilter.Fields.ToArray());
            }

            var filterProfiles = ISOUIHelper.ParseFilter(filterString);
            var allComponents = filterProfiles.SelectMany(profile => profile.AllComponents);
            string comps = Local_Resources.Isometric_Filter_Any_Components;
            if (allComponents != null && allComponents.Count() != 0)
            {
                comps = allComponents.Aggregate((a, b) => a + "," + b);
            }
            // Properties of all profiles are flattened and keyed by their name with '*' removed.
            // ToLookup followed by First() keeps the first value when several properties clean to
            // the same key, instead of throwing on a duplicate key.
            var props = filterProfiles
                .Select(profile => profile.AllProperties)
                .SelectMany(p => p)
                .ToLookup(p => Clean(p.Key), p => p.Value)
                .ToDictionary(g => g.Key, g => g.First());
            return (comps, props);
        }

        /// <summary>
        /// Rewrites filter text before ISOUIHelper.ParseFilter reads it: "(FieldItem)" becomes
        /// Type='FieldItem', MaxPipeLength is quoted, and square brackets become single quotes, so
        /// "[Elbow]" becomes "'Elbow'".
        /// </summary>
        static void SanitizeFilter(ref string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return;
            }

            try
            {
                filter = filter.Replace("(FieldItem)", "Type='FieldItem'");
                filter = filter.Replace("Length=MaxPipeLength", "Length='MaxPipeLength'");
                filter = filter.Replace("[", "'");
                filter = filter.Replace("]", "'");
            }
            catch { }

        }
        /// <summary>
        /// Only a property named ConnectionSize (case-insensitive) is changed, by converting its
        /// value through ToDisplayNominalSize; all other values pass through unchanged.
        /// </summary>
        static void ToDisplayString(string propertyName, ref string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            if (string.Compare(propertyName, "ConnectionSize", StringComparison.OrdinalIgnoreCase) == 0)
            {
                propertyValue = PnP3dUtils.ToDisplayNominalSize(propertyValue);

            }
        }
        /// <summary>
        /// Builds one ComponentDetail per filter profile for the list view. An empty name or an
        /// unknown filter returns null rather than an empty list.
        /// </summary>
        public static List<ComponentDetail> ParseComponentDetails(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            var isoFilter = PnPIsoSettingsAccess.IsoSettingsInteractor.GetFilter(filter);
            if (isoFilter == null)
            {
                return null;
            }
            var filterString = isoFilter.Filter;

            var fieldFilter = isoFilter as IsoFieldFilter;
            if (fieldFilter != null)
            {
                filterString = string.Format(fieldFilter.Template, fieldFilter.Fields.ToArray());
            }

            SanitizeFilter(ref filterString);

            var filterProfiles = ISOUIHelper.ParseFilter(filterString);
            List<ComponentDetail> details = new List<ComponentDetail>();
            filterProfiles.ForEach(profile =>
            {
                // Join End Types
                string endTypePos = string.Empty;
                // Positive end types are comma-joined, and each negative one gets its own "not ".
                // EndTypes [A, B] with EndTypesNot [C, D] yields "A,B,not C, not D"; with no
                // positives, only the negative part is used.
                if (profile.EndTypes != null && profile.EndTypes.Count > 0)
                {
                    endTypePos = profile.EndTypes?.Aggregate((a, b) => a + "," + b);
                }
                string endTypeNeg = string.Empty;
                if (profile.EndTypesNot != null && profile.EndTypesNot.Count > 0)
                {
                    endTypeNeg = "not " + profile.EndTypesNot?.Aggregate((a, b) => a + ", not " + b);
                }
                string endtypes = endTypePos;
                if (string.IsNullOrEmpty(endTypePos))
                {
                    endtypes = endTypeNeg;
                }
                else
                {
                    if (!string.IsNullOrEmpty(endTypeNeg))
                    {
                        endtypes = string.Concat(endtypes, ",", endTypeNeg);
                    }
                }
                string comp = Local_Resources.Isometric_Filter_Any_Components;
                var components = new List<string>();
                profile.Components?.ForEach(c =>
                {
                    // Each component has '*' removed and, when end types exist, gets them in
                    // parentheses, so "Elbow*" with "A,not C" becomes "Elbow(A,not C)". Negated
                    // components get the same suffix.
                    var component = Clean(c);
                    if (!string.IsNullOrEmpty(endtypes))
                    {

                        component = component + "(" + endtypes + ")";
                    }
                    components.Add(component);
                });

                var notComponents = new List<string>();

                profile.ComponentsNot?.ForEach(c =>
                {
                    var component = Clean(c);
                    if (!string.IsNullOrEmpty(endtypes))
                    {

                        component = component + "(" + endtypes + ")";
                    }
                    notComponents.Add(component);
                });

                string positiveComp = string.Empty;
                string negativeComp = string.Empty;
                if (components.Count > 0)
                {
                    positiveComp = components.Aggregate((a, b) => a + "," + b);
                    
                }
                if (notComponents.Count > 0)
                {
                    negativeComp = notComponents?.Aggregate((a, b) => a + "," + b);
                    
                }
                // Positive components take priority, and the negated list is shown only when there
                // are no positives, with a single "not " before the whole comma-joined list. When
                // neither list exists, the localized "any components" text remains.
                if (!string.IsNullOrEmpty(positiveComp))
                {
                    comp = positiveComp;
                }
          
                else if (!string.IsNullOrEmpty(negativeComp))
                {
                    
                    comp = "not " + negativeComp;
                    
                }
      
                // Each property profile becomes one group. Negated properties are stored with "not
                // " before their value and IsNot set. ConnectionSize values are converted for
                // display before that prefix is added.
                var properties = new List<List<PropertyItem>>();
                foreach(var propProfile in profile.PropertyProfiles)
                {
                    var propertyGroup = new List<PropertyItem>();
                    foreach (KeyValuePair<string, string> kv in propProfile.Properties)
                    {
                        string value = kv.Value;
                        ToDisplayString(kv.Key, ref value);
                        propertyGroup.Add(new PropertyItem
                        {
                            Name = kv.Key,
                            Value = value
                        });
                    }
                    foreach (KeyValuePair<string, string> kv in propProfile.PropertiesNot)
                    {
                        string value = kv.Value;
                        ToDisplayString(kv.Key, ref value);
                        propertyGroup.Add(new PropertyItem
                        {
                            Name = kv.Key,
                            Value = "not " + value,
                            IsNot = true
                        });
                    }
                    properties.Add(propertyGroup);
                }
                
                // Properties is always a list, possibly empty, so the property-less test below
                // sees an empty group list rather than null.
                details.Add(new ComponentDetail
                {
                    Component = comp,
                    Properties = properties
                });
            });

            // If any component is Specified, then we don't need to show specifies with no properties
            // in the list view.
            var anyComps = details.Where(d => d.Properties == null || d.Properties.Count <= 0)?.ToList();
            // Merging happens only when two or more details have no properties. They collapse into
            // one leading entry, and the details with properties follow it in their original
            // order.
            if (anyComps != null && anyComps.Count > 1)
            {
                string anyCompStr = Local_Resources.Isometric_Filter_Any_Components;
                // Entries equal to the "any components" text are dropped. If every property-less
                // entry was "any", comp stays as that text.
                var tempComps = anyComps.Where(c => string.Compare(c.Component, anyCompStr, StringComparison.OrdinalIgnoreCase) != 0)?.Select(c => c.Component)?.ToList();
                string comp = anyCompStr;
                if (tempComps != null && tempComps.Count > 0)
                {
                    // When any remaining entry is negated, only the negated ones are kept and the
                    // positive ones are discarded. For example, "Elbow" and "not Tee" merge to
                    // "not Tee", and "not X" with "not Y,Z" merge to "not X,Y,Z".
                    var notComps = tempComps.Where(c => c.StartsWith("not ", StringComparison.Ordinal))?.ToList();


                    if (notComps != null && notComps.Count > 0)
                    {
                        var newComps = new List<string>();
                        notComps.ForEach(c =>
                        {
                            // Removes the four-character "not " prefix so that a single prefix can
                            // be put before the merged list.
                            string newComp = c.Remove(0, 4);
                            newComps.Add(newComp);
                        });
                        comp = "not " + newComps.Aggregate((a, b) => a + "," + b);
                    }
                    else
                    {
                        comp = tempComps.Aggregate((a, b) => a + "," + b);
                    }
                }
                var newDetails = new List<ComponentDetail>();
                newDetails.Add(new ComponentDetail
                {
                    Component = comp,
                    Properties = new List<List<PropertyItem>>()
                });

                var anyCompProps = details.Where(d => d.Properties != null && d.Properties.Count > 0)?.ToList();
                anyCompProps?.ForEach(c =>
                {
                    newDetails.Add(c);

                });
                details = newDetails;
            }
            return details;
        }

        /// <summary>
        /// Clean the filter string of the special character
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        static string Clean(string str)
        {
            // For example, "Pipe*" becomes "Pipe"; a null input returns null.
            return str?.Replace("*", string.Empty);
        }

        /// <summary>
        /// When the current style has unsaved changes, the user is asked first: OK saves them and
        /// continues, and any other answer stops without opening the editor. Returns true only when
        /// the editor ran and the config file's last-write time changed, and in that case the style
        /// is reloaded. Nothing happens if IsoSettingsManager is null.
        /// </summary>
        public static bool EnableXMLEditor(IntPtr owner)
        {
            bool result = false;
            bool applyIsoConfig = false;
            string currentIsoStyleName = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
            if(PnPIsoSettingsAccess.IsoSettingsManager != null)
            {
                if (PnPIsoSettingsAccess.IsoSettingsManager.LoadIsoSettings(currentIsoStyleName).IsoStyleModified)
                {
                    if (TaskDialogs.ShowIsoStyleEditor(owner) == TaskDialogs.TaskDialogResult.OK)
                    {
                        PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(currentIsoStyleName);
                        applyIsoConfig = true;
                    }
                }
                else
                {
                    applyIsoConfig = true;
                }
            }
            if (applyIsoConfig)
            {
                #region launch ISO Editor process
                // Launch ISO Configuration Editor
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;

                string isoFilePath = PnPIsoFilePathsManager.GetIsoConfigFilePath(currentIsoStyleName);
                // The path is wrapped in double quotes so that a path with spaces reaches the
                // editor as one argument.
                proc.StartInfo.Arguments = '\"' + isoFilePath + '\"';
                proc.StartInfo.FileName = RegUtils.GetAcadVerticalPath("PnPIsoConfigEditor.exe");

                // The file's write time is captured before launch and compared after WaitForExit,
                // which blocks this thread until the editor closes. A changed timestamp is the
                // only signal that the editor saved anything.
                DateTime lastSaveTime = System.IO.File.GetLastWriteTime(isoFilePath);

                proc.Start();
                proc.WaitForExit();

                // Do settings here
                DateTime currentSaveTime = System.IO.File.GetLastWriteTime(isoFilePath);
                if (lastSaveTime != currentSaveTime)
                {
                    PnPIsoSettingsAccess.Reload(currentIsoStyleName);
                    result = true;
                }
                #endregion
            }
            return result;
        }

        /// <summary>
        /// Builds a WPF Run with fixed styling: 12-point size, a font loaded from the application's
        /// /Fonts resource folder, and an opaque dark grey (60, 60, 60) foreground.
        /// </summary>
        public static Run CreateRunBlock(string content)
        {
            Run fileTypeRun = new Run(content);
            fileTypeRun.FontSize = 12;
            fileTypeRun.FontFamily = new System.Windows.Media.FontFamily("/Fonts/#Artifakt Element");
            fileTypeRun.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 60, 60, 60));

            return fileTypeRun;
        }
        #endregion


        #region Translation

        /// <summary>
        /// Get the  localized based on the class name or if it is an interface name.
        /// Note that this only works when the current project is loaded. When the current project
        /// is not loaded (i.e DefaultProject), the class name is returned.
        /// </summary>
        /// <param name="className"></param>
        /// <param name="prj"></param>
        /// <returns>localized string or the class name back</returns>
        public static string GetDisplayName(string className, Project prj)
        {
            if (prj == null || prj.OwnerPlantProject == null)
            {
                return className;
            }

            AppStringTableReader sReader = prj.OwnerPlantProject.GetStringTableReader();
            if (sReader == null)
            {
                return className;
            }

            // displayName is seeded with className and the lookup's result flag is not checked, so
            // the method returns whatever the call leaves in the ref argument.
            string displayName = className;
            sReader.FindLocalizedString(
                AppStringTableReader.StringTableType.DataLinks,
                className,
                ref displayName);
            return displayName;
        }

        /// <summary>
        /// Get external data display name from dld file
        /// </summary>
        /// <param name="className">className of external data</param>
        /// <param name="propName">propertyName name of external data</param>
        /// <returns>string</returns>
        public static string GetDisplayName(string className, string propName)
        {
            // Each guard returns propName unchanged, so a missing Piping part, data-links manager,
            // database, table or string table reader falls back to the raw property name.
            // className must name a table in the database.
            if (string.IsNullOrEmpty(className))
            {
                return propName;
            }
            Project pipingProject = PlantApplication.ProjectPart("Piping");
            if (pipingProject == null)
            {
                return propName;
            }
            DataLinksManager externalDataLinksManager = pipingProject.DataLinksManager;
            if (externalDataLinksManager == null)
            {
                return propName;
            }
            PnPDatabase pnPDatabaseIDXML = externalDataLinksManager.GetPnPDatabase();
            if (pnPDatabaseIDXML == null)
            {
                return propName;
            }
            if (pnPDatabaseIDXML.Tables == null || !pnPDatabaseIDXML.Tables.Contains(className))
            {
                return propName;
            }
            PnPTable externalDataTable = pnPDatabaseIDXML.Tables[className];
            if (externalDataTable == null)
            {
                return propName;
            }
            AppStringTableReader sReader = pipingProject.OwnerPlantProject.GetStringTableReader();
            if (sReader == null)
            {
                return propName;
            }

            if (propName.Contains(ReplacedCombinationChars))
            {
                propName = propName.Replace(ReplacedCombinationChars, CombinationCharsInTableColumn);
            }
            // get the localized property name
            string localizedPropName = propName;
            // The string table is searched by class and property together. On a miss, the column's
            // display-name attribute from the database table is used instead.
            bool bResult = sReader.FindLocalizedString(AppStringTableReader.StringTableType.DataLinks,
                className, propName,
                ref localizedPropName);
            if (!bResult)
            {
                localizedPropName = externalDataTable.GetColumnAttribute(propName, PnPDatabase.DisplayNameAttribute);
            }
            // For the P3dLineGroup class, a resolved name of "Tag" is shown as "Line Number Tag".
            // The test is made on the localized result, not on propName.
            if (string.Compare(className, PipeLineGroupClassName, StringComparison.OrdinalIgnoreCase) == 0 &&
                string.Compare(localizedPropName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
            {
                localizedPropName = LineNumberTag;
            }
            return localizedPropName;
        }
        #endregion
    }
}
