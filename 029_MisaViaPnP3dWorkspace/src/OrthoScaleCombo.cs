using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.Windows;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;

namespace MisaVia.PnP3dWorkspace
{
    using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
    using System;

    /// <summary>
    /// Keeps the ribbon viewport cells and the ortho paper check in line with the current ortho
    /// scale setting.
    /// </summary>
    public class OrthoUtils
    {
        private static UISettings settings = new UISettings();
        public static void UpdateViewportCells(double width, double height)
        {
            OrthoCubeTextBoxData Content = PnPRibbonUI.orthoCubeControls;
            if (Content != null)
            {
                Content.ViewPortWidth = width;
                Content.ViewPortHeight = height;
            }
        }

        public static void UpdateViewPortData()
        {
            PlantOrthoView view = Commands.OrthoView;
            if (null == view)
                return;

            // Converts the scale name held in settings into the numeric factor used for the
            // viewport size.
            double scale = UIUtils.GetScaleFromName(settings.OrthoScale);

            double width;
            double height;
            double depth;
            Commands.ViewType viewType;
            string ViewTitle;
            Autodesk.AutoCAD.Geometry.Vector3d viewDir;
            Autodesk.AutoCAD.Geometry.Vector3d twist;
            UIUtils.GetViewportDataForRibbon(scale, out width, out height, out depth, out viewType, out ViewTitle, out viewDir, out twist);
            UpdateViewportCells(width, height);
            PlantOrthoCube cube = view.OrthoCube;
            // The cells are updated before this check, so they change even when the view has no
            // cube.
            if (null == cube)
                return;

            if (cube.PaperCheck != null)
            {
                cube.PaperCheck.SetScale(settings.OrthoScale, scale);
                cube.DoOrthoPaperCheck();
            }
        }

    }

    /// <summary>
    /// This class implements the ribbon combo box that keeps its text in line with the ortho scale setting.
    /// </summary>
    public class RibbonComboForScale : RibbonCombo
    {
        private static UISettings settings = new UISettings();
        public RibbonComboForScale()
        {
            EditableTextChanged += new EventHandler<RibbonPropertyChangedEventArgs>(RibbonComboForScale_EditableTextChanged);
        }

        /// <summary>
        /// Any text typed into the combo is overwritten with the stored ortho scale, so the text
        /// only changes when the setting does.
        /// </summary>
        void RibbonComboForScale_EditableTextChanged(object sender, RibbonPropertyChangedEventArgs e)
        {           
            if (EditableText != settings.OrthoScale)
            {
                EditableText = settings.OrthoScale;
            }
        }
    }

    /// <summary>
    /// The class implements OrthoScaleCombo.
    /// </summary>
    public class OrthoScaleCombo : RibbonItem
    {
        private PlantOrthoView currentView;
        private string mCurrentScale;
        private ObservableCollection<string> mScaleList;
        static private UISettings settings = new UISettings();

        /// <summary>
        /// Scale property that is binded to active style.
        /// </summary>
        public string CurrentScale
        {
            get
            {
                return mCurrentScale;
            }
            set
            {
                // While the item is disabled, writes are ignored and no change notice is raised.
                if (this.IsEnabled == false)
                    return;

                // Setting the same value raises no notice, which stops repeated handler runs.
                if (mCurrentScale == value)
                    return;

                mCurrentScale = value;
                NotifyPropertyChanged("CurrentScale");
            }
        }

        /// <summary>
        /// Gets or sets the list of the scales in the drawing.
        /// </summary>
        public ObservableCollection<string> ScaleList
        {
            get
            {
                return mScaleList;
            }
            set
            {
                if (this.mScaleList == value)
                    return;
                mScaleList = value;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OrthoScaleCombo()
        {
            mScaleList = new ObservableCollection<string>();
            Initialize();            
            PropertyChanged += new PropertyChangedEventHandler(OrthoScaleCombo_PropertyChanged);

            //Set a listener to monitor Ortho Editor
            AcApp.UIBindings.SystemVariables["ORTHOEDITOR"].PropertyChanged += new PropertyChangedEventHandler(OrthoEditor_PropertyChanged);

            settings.OnSettingChanged +=new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
        }

        /// <summary>
        /// Follows outside changes to the ortho scale only while the ortho editor is active.
        /// </summary>
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if(type == UISettings.SettingType.ORTHOSCALE && (short)AcApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value >= 1)
            {
                CurrentScale = settings.OrthoScale;
            }
        }

        /// <summary>
        /// If Ortho Editor is launched or quitted. It need to update Ortho Scale value because that OrthView scale maybe changed when Ortho eidtor is launched. 
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">property that has been changed and initiate this event.</param>
        void OrthoEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reloads the list and the scale only while the ortho editor is active; a MutedValue
            // change is skipped.
            if ((short)AcApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value >= 1)
            {
                if (e.PropertyName == "MutedValue")
                    return;
                
                Initialize();
            }
        }

        /// <summary>
        /// Find if an existed item equals to scale.
        /// </summary>
        /// <param name="scale">value of scale we are looking for.</param>
        /// <returns>scalename</returns>
        private string FindDoubleItem(double scale)
        {
            // Returns the first list entry whose numeric value equals the scale; entries that do
            // not parse are skipped.
            if (null != mScaleList && mScaleList.Count > 0)
            {
                foreach (string s in mScaleList)
                {
                    try
                    {
                        if (UIUtils.IsDoubleEqual(double.Parse(s), scale))
                        {
                            return s;
                        }
                    }
                    catch
                    {
                        continue;
                    }                    
                }
            }
            return null;
        }

        /// <summary>
        /// Event handler for property change event.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">property that has been changed and initiate this event.</param>
        void OrthoScaleCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if("CurrentScale" != e.PropertyName)
                return;

            if (string.IsNullOrEmpty(mCurrentScale))
                return;

            // A name already in the list is stored as the setting as it stands, without parsing.
            if (mScaleList.Contains(mCurrentScale))
            {
                settings.OrthoScale = mCurrentScale;
            }
            else
            {
                try
                {
                    double scale = Double.Parse(mCurrentScale);
                    // Zero or negative scales go to the catch block below, like text that does not
                    // parse.
                    if (scale <= 0) throw new Exception();

                    AnnotationScale annotationscale = null;
                    UIUtils.GetAnnotationScaleFromScale(scale, this.currentView.OrthoProjectPart, out annotationscale);
                    if (null != annotationscale)
                    {
                        // When the typed number matches the current annotation scale, only the
                        // shown text is reset to that name and the viewport update is skipped.
                        if (settings.OrthoScale == annotationscale.Name)
                        {
                            mCurrentScale = GetItem(settings.OrthoScale);
                            NotifyPropertyChanged("CurrentScale");
                            return ;
                        }
                        else
                        {
                            settings.OrthoScale = GetItem(annotationscale.Name);
                        }
                    }
                    else
                    {
                        // With no matching annotation scale, a list entry with the same value is
                        // reused instead of adding a new entry.
                        string sName = FindDoubleItem(scale);
                        if (!string.IsNullOrEmpty(sName))
                        {
                            mCurrentScale = GetItem(sName);
                            NotifyPropertyChanged("CurrentScale");
                            return ;
                        }
                        else
                        {
                            // An unknown positive number is added to the front of the list and
                            // becomes the setting.
                            settings.OrthoScale = GetItem(scale.ToString());
                        }
                    }
                }
                catch
                {
                    // Recovery order: go back to the stored scale, otherwise fall back to the
                    // first list entry, otherwise clear the text.
                    if (mCurrentScale != settings.OrthoScale)
                        CurrentScale = settings.OrthoScale;
                    else if (null != mScaleList && mScaleList.Count > 0)
                        settings.OrthoScale = mScaleList[0];
                    else
                        mCurrentScale = null;
                    return;
                }

            }
              
            // Reached only after the setting has changed, so the viewport cells and paper check
            // show the new scale.
            OrthoUtils.UpdateViewPortData();

            //Update editing ortho screen
            PlantOrthoView orthoView = Commands.OrthoView;
            if (null != orthoView)
            {
                PlantOrthoCube cube = orthoView.OrthoCube;
                // The screen is redrawn only while the paper check outline is visible.
                if (cube != null && cube.PaperCheck != null && cube.PaperCheck.Visible)
                {
                    AcApp.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                }
            }
        }

        /// <summary>
        /// Initialize values of this combo box.
        /// 
        /// All operations in this method should not initiate events in this class or it might be an dead loop.
        /// </summary>
        private void Initialize()
        {
            // Enabled first so that the CurrentScale setter near the end is not ignored.
            IsEnabled = true;
            
            currentView = Commands.OrthoView;
            if (null == currentView)
                return; 

            //Fill mScaleList
            InitiateScaleList();

            //Get value of Ortho View Scale and current editing view.
            //editingViewScale only has effect when editView is valid.
            mCurrentScale = null;
            bool itemEnabled = true;
            // While a view is being edited, the setting follows that view's own scale, using the
            // annotation scale name when one matches.
            if (currentView.IsEditingView)
            {
                IDwgViewDef editView = currentView.CurrentEditingViewDef;
                if (null != editView)
                {
                    double editingViewScale = editView.ViewScale;

                    AnnotationScale annotationScale = null;
                    UIUtils.GetAnnotationScaleFromScale(editingViewScale,
                                                                                      currentView.OrthoProjectPart,
                                                                                      out annotationScale);
                    if (null != annotationScale)
                    {
                        settings.OrthoScale = annotationScale.Name;
                    }
                    else
                    {
                        settings.OrthoScale = editingViewScale.ToString();
                    }
                }

                // With KeepViewSize set, the combo is disabled at the end so the scale cannot be
                // changed.
                if (currentView.KeepViewSize)
                    itemEnabled = false;
            }

            //Get current scale name for ortho
            string currentScaleName = settings.OrthoScale;

            //Default value zero is used to initialize if any error.
            double viewWidth = 0;
            double viewHeight = 0;
            if (!currentView.IsEditingView)
            {
                //Initialized ortho values
                double paperWidth = currentView.PaperWidth;
                double paperHeight = currentView.PaperHeight;

                double unitViewWidth;
                double unitViewHeight;
                double unitViewDepth;
                Commands.ViewType orthoViewType;
                string orthoViewTitle;
                Autodesk.AutoCAD.Geometry.Vector3d orthoViewDir;
                Autodesk.AutoCAD.Geometry.Vector3d twist;
                // A scale of 1 gives the unscaled viewport size, which is multiplied later by each
                // candidate scale.
                UIUtils.GetViewportDataForRibbon(1.0f, out unitViewWidth, out unitViewHeight, out unitViewDepth, out orthoViewType, out orthoViewTitle, out orthoViewDir, out twist);

                double defaultScale = UIUtils.GetScaleFromName(currentScaleName);
                // A name that cannot be read as a scale, or a scale whose viewport does not fit
                // the paper, leads to a suggested scale.
                if (double.IsNaN(defaultScale) || !PaperBiggerThanScaledVP(defaultScale, paperWidth, paperHeight, unitViewWidth, unitViewHeight))
                {
                    //If the current scale is not suitable for current project part and ortho view, we change the it suitable if possible.
                    bool IsMetricType = true;
                    // Anything other than a metric project uses the non-metric list; a missing
                    // project counts as metric.
                    PipingProject pipingProject = currentView.PipingProjectPart as PipingProject;
                    if(pipingProject != null && pipingProject.ProjectUnitsType != ProjectUnitsType.ProjectUnitsType_Metric)
                    {
                        IsMetricType = false;
                    }
                    
                    List<AnnotationScale> scaleList = null;
                    UIUtils.GetSortedStyleAnnotationScaleList(ref scaleList,IsMetricType);
                    AnnotationScale suggestedScale = findSuggestedScale(ref scaleList, paperWidth, paperHeight, unitViewWidth, unitViewHeight);
                    if (null != suggestedScale)
                        currentScaleName = suggestedScale.Name;
                }
            }

            // An empty name would cause repeated updates, so the default scale name is stored in
            // the setting instead.
            if (string.IsNullOrEmpty(currentScaleName)) //Problem: Endless loop caused by new style created in block reference editor. Resolve: set it as default style.
                settings.OrthoScale = UIUtils.s_DefaultScaleName;
            else
                CurrentScale = currentScaleName;
            IsEnabled = itemEnabled;
        }

        /// <summary>
        /// If paper size is bigger than scaled viewport in a certain scale.
        /// </summary>
        /// <param name="scale">scale size of viewport</param>
        /// <param name="paperWidth">width size of paper.</param>
        /// <param name="paperHeight">height size of paper.</param>
        /// <param name="vpWidth"> unit width of viewport.</param>
        /// <param name="vpHeight">unit height of viewport.</param>
        /// <returns></returns>
        private bool PaperBiggerThanScaledVP(double scale, double paperWidth, double paperHeight, double vpWidth, double vpHeight)
        {
            bool retVal = false;
            // Example: a 200 by 100 unit viewport at scale 2 needs paper wider than 400 and taller
            // than 200.
            double scaledVpWidth = vpWidth * scale;
            double scaledVpHeight = vpHeight * scale;

            // Both sides must be strictly larger; a viewport that exactly matches the paper does
            // not count as fitting.
            if (paperWidth > scaledVpWidth && paperHeight > scaledVpHeight)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Find a suitable scale for current paper size and viewport size.
        /// </summary>
        /// <param name="scaleList"> Annotation scale set.</param>
        /// <param name="paperWidth">width size of paper.</param>
        /// <param name="paperHeight">height size of paper.</param>
        /// <param name="vpWidth">unit width of viewport.</param>
        /// <param name="vpHeight">unit height of viewport.</param>
        /// <returns></returns>
        private AnnotationScale findSuggestedScale(ref List<AnnotationScale> scaleList, double paperWidth, double paperHeight, double vpWidth, double vpHeight)
        {
            // Returns null for an empty list, so the caller keeps its current scale name.
            if (scaleList == null || scaleList.Count == 0)
                return null;

            //Binary search for _suggested scale
            int left = 0;
            int right = scaleList.Count - 1;
            int _suggested = 0;
            // Expects fitting scales to form one block at the low end of the list, and looks for
            // the highest index that still fits. Example: with 5 scales where indices 0 to 2 fit,
            // the checks land on 2, then 3, then 4, and the result is 2.
            while (left <= right)
            {
                int mid = (left + right) / 2;
                double midScale = scaleList[mid].Scale;
                if (PaperBiggerThanScaledVP(midScale, paperWidth, paperHeight, vpWidth, vpHeight))
                {
                    _suggested = mid;
                    right = mid - 1;
                }
                else
                {
                    left = mid + 1;
                }
            }

            // If no scale fits, index 0 is returned anyway.
            return scaleList[_suggested];
        }

        /// <summary>
        /// Fill the scale list value.
        /// </summary>
        private void InitiateScaleList()
        {
            // Emptied and refilled in place so bindings to this collection stay attached.
            if (null != mScaleList && mScaleList.Count > 0)
                mScaleList.Clear();

            StringCollection allScaleNames = null;
            UIUtils.GetAllScaleNamesFromDrawing(ref allScaleNames);

            if (null != allScaleNames && allScaleNames.Count > 0)
            {
                foreach (string name in allScaleNames)
                {
                    mScaleList.Add(name);
                }
            }
        }


        /// <summary>
        /// Get a item by a value.
        /// </summary>
        /// <param name="scale">it is string scale format.</param>
        /// <returns>valid scale.</returns>
        private string GetItem(string scale)
        {
            // A scale missing from the list is added at the front, so it shows first in the
            // drop-down.
            if (null == mScaleList || mScaleList.Count < 0 || !mScaleList.Contains(scale))
                mScaleList.Insert(0, scale);

            return scale;
        }

    }
}
