/*
 * Holds the ortho cube's position and size, the viewport and paper sizes, and the view's rotation
 * and offsets as ribbon-bindable values, and keeps them in step with the current Plant ortho view.
 * The constructor loads everything once and then watches the ORTHOEDITOR system variable. While
 * that variable is 1 or more, the active drawing's ObjectModified event and the application Idle
 * event are hooked. A change to the cube's box only raises flags, and the next Idle pass copies
 * the cube geometry in, so several edits made between two Idle passes lead to one refresh. Offset
 * text is read and written in project units, and rotation text in degrees.
 */
using System;
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Project;
using OrthoCube = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;


namespace MisaVia.PnP3dWorkspace
{
    public partial class OrthoCubeTextBoxData : RibbonItem
    {
        /// <summary>
        /// Set by TempOrthoDatabase_ObjectModified when the cube's box changes and cleared at the
        /// start of UpdateOrthoCubeData, so AcadApp_Idle refreshes the cube data at most once per
        /// pending change.
        /// </summary>
        bool m_bUpdateOrthoCubeData;
        //get/set cube changed
        public bool CubeChanged
        {
            // Turns true when the cube's box is modified in the hooked drawing, and back to false
            // in Initialize or when OrthoInsulationRibbonButton refits the cube; that button reads
            // it to decide whether a refit is scheduled.
            get;
            set;
        }
        /// <summary>
        /// True while the ObjectModified and Idle handlers are attached, so
        /// OrthoEditor_PropertyChanged attaches them once on entering the editor and detaches them
        /// only if it attached them.
        /// </summary>
        private bool m_bIsAdded = false;
        /// <summary>
        /// Set when OffsetRotationText accepts a new angle; AcadApp_Idle checks it to call
        /// UpdateXrefRotations.
        /// </summary>
        private bool m_bRotationChanged = false;
        /// <summary>
        /// Names passed to NotifyPropertyChanged; the viewport and paper setters announce only the
        /// combined WidthHeight names, never their own single-value names.
        /// </summary>
        public const string CubeLowerXPropertyName = "LowerX";
        public const string CubeLowerYPropertyName = "LowerY";
        public const string CubeLowerZPropertyName = "LowerZ";
        public const string CubeLengthPropertyName = "CubeLength";
        public const string CubeWidthPropertyName = "CubeWidth";
        public const string CubeHeightPropertyName = "CubeHeight";
        public const string ViewPortWidthPropertyName = "ViewPortWidth";
        public const string ViewPortHeightPropertyName = "ViewPortHeight";
        public const string ViewPortWidthHeightPropertyName = "ViewPortWidthHeight";
        public const string PaperWidthPropertyName = "PaperWidth";
        public const string PaperHeightPropertyName = "PaperHeight";
        public const string PaperWidthHeightPropertyName = "PaperWidthHeight";
        public const string OffsetRotationTextPropertyName = "OffsetRotationText";
        public const string OffsetDistanceXTextPropertyName = "OffsetDistanceXText";
        public const string OffsetDistanceYTextPropertyName = "OffsetDistanceYText";
        public const string OffsetDistanceZTextPropertyName = "OffsetDistanceZText";
        /// <summary>
        /// Backing values for the cube and sheet properties below; each setter returns early on an
        /// equal value, so copying in unchanged geometry raises no notification.
        /// </summary>
        private double mLowerX;
        private double mLowerY;
        private double mLowerZ;
        private double mCubeLength;
        private double mCubeWidth;
        private double mCubeHeight;
        private double mViewPortWidth;
        private double mViewPortHeight;
        private double mPaperWidth;
        private double mPaperHeight;
        /// <summary>
        /// Shared by every instance; PopulateViewportInfo reads its OrthoScale name to get the
        /// numeric scale.
        /// </summary>
        static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();
        public double LowerX
        {
            get { return mLowerX; }
            set
            {
                if (value == mLowerX)
                    return;
                else
                {
                    mLowerX = value;
                    NotifyPropertyChanged(CubeLowerXPropertyName);
                }
            }
        }

        public double LowerY
        {
            get { return mLowerY; }
            set
            {
                if (value == mLowerY)
                    return;
                else
                {
                    mLowerY = value;
                    NotifyPropertyChanged(CubeLowerYPropertyName);
                }
            }
        }
        public double LowerZ
        {
            get { return mLowerZ; }
            set
            {
                if (value == mLowerZ)
                    return;
                else
                {
                    mLowerZ = value;
                    NotifyPropertyChanged(CubeLowerZPropertyName);
                }
            }
        }
        public double CubeLength
        {
            get { return mCubeLength; }
            set
            {
                if (value == mCubeLength)
                    return;
                else
                {
                    mCubeLength = value;
                    NotifyPropertyChanged(CubeLengthPropertyName);
                }
            }
        }
        public double CubeWidth
        {
            get { return mCubeWidth; }
            set
            {
                if (value == mCubeWidth)
                    return;
                else
                {
                    mCubeWidth = value;
                    NotifyPropertyChanged(CubeWidthPropertyName);
                }
            }
        }
        public double CubeHeight
        {
            get { return mCubeHeight; }
            set
            {
                if (value == mCubeHeight)
                    return;
                else
                {
                    mCubeHeight = value;
                    NotifyPropertyChanged(CubeHeightPropertyName);
                }
            }
        }
        public double ViewPortWidth
        {
            get { return mViewPortWidth; }
            set
            {
                if (value == mViewPortWidth)
                    return;
                mViewPortWidth = value;
                //  To be consistent with Ortho dialog, we have to combine it as one valid property (ViewPortWidthHeight).
                this.NotifyPropertyChanged(ViewPortWidthHeightPropertyName);
            }
        }
        public double ViewPortHeight
        {
            get { return mViewPortHeight; }
            set
            {
                if (value == mViewPortHeight)
                    return;
                mViewPortHeight = value;
                //  To be consistent with Ortho dialog, we have to combine it as one valid property (ViewPortWidthHeight).
                this.NotifyPropertyChanged(ViewPortWidthHeightPropertyName);
            }
        }
        /// <summary>
        /// Read-only text for the viewport size: each side is formatted as a decimal distance with
        /// one digit of precision, width first, and the two are joined with " X ". Changes arrive
        /// through ViewPortWidth and ViewPortHeight, which notify this name.
        /// </summary>
        public string ViewPortWidthHeight
        {
            get
            {
                string width = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(this.ViewPortWidth, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Decimal, 1);
                string height = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(this.ViewPortHeight, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Decimal, 1);
                return width + " X " + height;
            }
        }
        /// <summary>
        /// Stored in radians; it raises no notification itself, so code that sets it directly, as
        /// Initialize does, must announce OffsetRotationTextPropertyName.
        /// </summary>
        public double OffsetRotation {get; set;}
        public string OffsetRotationText
        {
            get
            {
                // Radians to degrees: a rotation of Math.PI / 2 reads as about 90.
                return (this.OffsetRotation * 180.0 / Math.PI).ToString();
            }
            set
            {
                double number;

                // Text that does not parse as a number is ignored: the rotation stays the same and
                // no notification goes out.
                if (double.TryParse(value, out number))
                {
                    // Degrees to radians, e.g. "45" gives about 0.785; an equal value leaves both
                    // the rotation and the change flag alone.
                    double newOffsetRotation = number / 180.0 * Math.PI;
                    if (this.OffsetRotation != newOffsetRotation)
                    {
                        m_bRotationChanged = true;
                        this.OffsetRotation = newOffsetRotation;   // We change the settings which changes the geometry data.
                        this.NotifyPropertyChanged(OrthoCubeTextBoxData.OffsetRotationTextPropertyName);
                    }
                }
            }
        }
        public double OffsetDistanceX { get; set; }
        public string OffsetDistanceXText
        {
            // Shown in the Piping project's unit system, with " mm" added for non-imperial
            // projects by FormatOffset.
            get { return FormatOffset(OffsetDistanceX, ProjectUnitsType); }
            set
            {
                // NaN until the conversion fills it; the offset is assigned only when
                // ConvertSizeFromUserUnitsToDouble returns true, so rejected text keeps the
                // previous offset.
                double number = double.NaN;
                
                if (Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.ConvertSizeFromUserUnitsToDouble(value, ref number, ProjectUnitsType, true))
                {
                    this.OffsetDistanceX = number;
                }
                // Raised whether or not the text converted, so a bound box rereads the getter and
                // shows the stored offset formatted again.
                this.NotifyPropertyChanged(OffsetDistanceXTextPropertyName);
            }
        }
        public double OffsetDistanceY { get; set; }
        /// <summary>
        /// Same pattern as OffsetDistanceXText: converted text replaces the Y offset, and the
        /// notification is raised either way.
        /// </summary>
        public string OffsetDistanceYText
        {
            get { return FormatOffset(OffsetDistanceY, ProjectUnitsType); }
            set
            {
                double number = double.NaN;
                if (Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.ConvertSizeFromUserUnitsToDouble(value, ref number, ProjectUnitsType, true))
                {
                    this.OffsetDistanceY = number;
                }
                this.NotifyPropertyChanged(OffsetDistanceYTextPropertyName);
            }
        }
        public double OffsetDistanceZ { get; set; }
        /// <summary>
        /// Same pattern as OffsetDistanceXText for the Z offset.
        /// </summary>
        public string OffsetDistanceZText
        {
            get { return FormatOffset(OffsetDistanceZ, ProjectUnitsType); }
            set
            {
                double number = double.NaN;
                if (Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.ConvertSizeFromUserUnitsToDouble(value, ref number, ProjectUnitsType, true))
                {
                    this.OffsetDistanceZ = number;
                }
                this.NotifyPropertyChanged(OffsetDistanceZTextPropertyName);
            }
        }
        public double PaperWidth
        {
            get { return this.mPaperWidth; }
            set
            {
                if (value == mPaperWidth)
                    return;
                mPaperWidth = value;
                //  To be consistent with Ortho dialog, we have to combine it as one valid property (PaperWidthHeight).
                this.NotifyPropertyChanged(PaperWidthHeightPropertyName);
            }
        }
        public double PaperHeight
        {
            get { return this.mPaperHeight; }
            set
            {
                if (value == mPaperHeight)
                    return;
                mPaperHeight = value;
                //  To be consistent with Ortho dialog, we have to combine it as one valid property (PaperWidthHeight).
                this.NotifyPropertyChanged(PaperWidthHeightPropertyName);
            }
        }
        /// <summary>
        /// Same format as ViewPortWidthHeight, built from the paper size that PopulateViewportInfo
        /// copies from the ortho view.
        /// </summary>
        public string PaperWidthHeight
        {
            get
            {
                string width = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(this.PaperWidth, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Decimal, 1);
                string height = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(this.PaperHeight, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Decimal, 1);
                return width + " X " + height;
            }
        }

        /// <summary>
        /// Looks up the Piping project part on every read and returns its unit system; FormatOffset
        /// and the offset setters use it to choose between imperial and metric text.
        /// </summary>
        private ProjectUnitsType ProjectUnitsType
        {
            get
            {
                Autodesk.ProcessPower.ProjectManager.Project Proj = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject;
                return Proj.ProjectUnitsType;
            }
        }
        /// <summary>
        /// Loads the current values first, then listens for ORTHOEDITOR changes; the drawing and
        /// Idle handlers are attached only later, when that variable changes to 1 or more.
        /// </summary>
        public OrthoCubeTextBoxData()
        {
            Initialize();
            AcadApp.UIBindings.SystemVariables["ORTHOEDITOR"].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OrthoEditor_PropertyChanged);			
        }

        /// <summary>
        /// Attaches or detaches the drawing and Idle handlers as ORTHOEDITOR switches. At 1 or more
        /// it first reloads every value through Initialize, so a new editing session starts from
        /// the current view, and then hooks the handlers; at 0 it unhooks them.
        /// </summary>
        private void OrthoEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            short orthoEditor = (short)AcadApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value;
            if (orthoEditor >= 1)
            {
                //  ORTHO editor
                if (!m_bIsAdded)
                {
                    Initialize();
                    // Only the database active at this moment is hooked, so modifications in other
                    // drawings are not seen.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.ObjectModified += TempOrthoDatabase_ObjectModified;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
                    m_bIsAdded = true;
                }
                
            }
            else
            {
                if (m_bIsAdded)
                {
                    // Without an active document there is no database to unhook from, so in that
                    // case only the Idle handler is removed.
                    if(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.ObjectModified -= TempOrthoDatabase_ObjectModified;
                    }
                    // A new delegate for the same instance method compares equal, so this removes
                    // the handler added on entry.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new EventHandler(AcadApp_Idle);
                    m_bIsAdded = false;
                }
            }
        }
        /// <summary>
        /// Copies the cube geometry, the viewport and paper sizes, and the rotation and offsets
        /// from the current ortho view. The offset properties do not notify on their own, which is
        /// why the four notifications are raised explicitly. With no ortho view those steps are
        /// skipped and the earlier values stay. CubeChanged is reset last, so later box edits count
        /// from this point.
        /// </summary>
        private void Initialize()
        {
            PopulateGeomInfo();
            PopulateViewportInfo();
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView curOrtho = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
            if (curOrtho != null)
            {
                this.OffsetRotation = curOrtho.Rotation;
                this.OffsetDistanceX = curOrtho.Offset.X;
                this.OffsetDistanceY = curOrtho.Offset.Y;
                this.OffsetDistanceZ = curOrtho.Offset.Z;
                this.NotifyPropertyChanged(OrthoCubeTextBoxData.OffsetRotationTextPropertyName);
                this.NotifyPropertyChanged(OrthoCubeTextBoxData.OffsetDistanceXTextPropertyName);
                this.NotifyPropertyChanged(OrthoCubeTextBoxData.OffsetDistanceYTextPropertyName);
                this.NotifyPropertyChanged(OrthoCubeTextBoxData.OffsetDistanceZTextPropertyName);
            }
            CubeChanged = false;
        }

        /// <summary>
        /// Runs each time the application goes idle while the editor handlers are attached; it does
        /// work only when a flag has been raised since the last pass.
        /// </summary>
        private void AcadApp_Idle(object sender, EventArgs e)
        {
            if (m_bRotationChanged)
            {
                UpdateXrefRotations();
            }
            if (m_bUpdateOrthoCubeData)
            {
                UpdateOrthoCubeData();
            }
        }

        /// <summary>
        /// Copies the cube's position and size from the current ortho view into the bound
        /// properties, then refreshes viewport data through OrthoUtils. The pending flag is cleared
        /// first, so an early return for a missing view or cube still drops the request.
        /// </summary>
        public void UpdateOrthoCubeData()
        {
            m_bUpdateOrthoCubeData = false;
            var curOrtho = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
            if (curOrtho == null)
            {
                return;
            }
            var cube = curOrtho.OrthoCube;
            if (cube == null)
            {
                return;
            }

            Point3d position = Point3d.Origin;
            double cubeLength = 0.0;
            double cubeHeight = 0.0;
            double cubeWidth = 0.0;
            position = cube.Position;
            cubeLength = cube.Length;
            cubeWidth = cube.Width;
            cubeHeight = cube.Height;
            
            LowerX = position.X;
            LowerY = position.Y;
            LowerZ = position.Z;
            CubeLength = cubeLength;
            CubeWidth = cubeWidth;
            CubeHeight = cubeHeight;

            // We need to update the viewport width/height data because it may be affect by the changes.
            OrthoUtils.UpdateViewPortData();
        }

        /// <summary>
        /// Filters every object modification in the hooked database down to the ortho cube's box,
        /// compared by ObjectId. A match only marks the cube as changed and schedules the refresh
        /// for the next Idle pass.
        /// </summary>
        public void TempOrthoDatabase_ObjectModified(object sender, Autodesk.AutoCAD.DatabaseServices.ObjectEventArgs e)
        {
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView curOrtho = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
            if (curOrtho == null)
            {
                return;
            }

            //  Is it the box within the ORTHO command?
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube cube = curOrtho.OrthoCube;
            if (cube == null) { return; }
            if (e.DBObject.ObjectId != cube.BoxId) { return; }  // Not the ortho cube
            CubeChanged = true;
            m_bUpdateOrthoCubeData = true;
        }

        /// <summary>
        /// Asks UIUtils for viewport data at the scale named in settings.OrthoScale and keeps only
        /// the width and height, discarding the other outputs. If the scale name yields NaN, the
        /// viewport sizes keep their previous values, while the paper size is still copied from the
        /// view.
        /// </summary>
        private void PopulateViewportInfo()
        {
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView curOrtho = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
            if (curOrtho == null)
            {
                return;
            }

            double dScale = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.GetScaleFromName(settings.OrthoScale);
            double dWidth = default, dHeight = default, dMaximumModelExtent = default;
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.ViewType vType = default;
            string strUpVector = default;
            Vector3d vWicsMinor = default, vWicsIsoMajor = default;

            if (!double.IsNaN(dScale))
            {
                //  Get the viewport width and height
                Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.GetViewportDataForRibbon(dScale, out dWidth, out dHeight, out dMaximumModelExtent,
                    out vType, out strUpVector, out vWicsMinor, out vWicsIsoMajor);

                this.ViewPortWidth = dWidth;
                this.ViewPortHeight = dHeight;
            }
            //populate paper width and height here
            this.PaperWidth = curOrtho.PaperWidth;
            this.PaperHeight = curOrtho.PaperHeight;
        }

        /// <summary>
        /// Does the same copy as UpdateOrthoCubeData but neither clears the pending flag nor
        /// refreshes viewport data; Initialize calls it before PopulateViewportInfo.
        /// </summary>
        private void PopulateGeomInfo()
        {
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView curOrtho = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
            if (curOrtho == null)
            {
                return;
            }

            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube cube = curOrtho.OrthoCube;
            if (cube == null)
            {
                return;
            }

            Point3d position = Point3d.Origin;
            double cubeLength = 0.0;
            double cubeHeight = 0.0;
            double cubeWidth = 0.0;
            position = cube.Position;
            cubeLength = cube.Length;
            cubeWidth = cube.Width;
            cubeHeight = cube.Height;

            LowerX = position.X;
            LowerY = position.Y;
            LowerZ = position.Z;
            CubeLength = cubeLength;
            CubeHeight = cubeHeight;
            CubeWidth = cubeWidth;
        }

        /// <summary>
        /// Converts through Ortho.Util for the given unit system and appends " mm" for any system
        /// other than Imperial; imperial text is used as returned.
        /// </summary>
        private String FormatOffset(double InputValue, ProjectUnitsType ProjectType)
        {
            string OutputString;

            OutputString = Autodesk.ProcessPower.Ortho.Util.ConvertSizeFromDoubleToUserUnits(InputValue, ProjectType);
            if (!ProjectType.Equals(ProjectUnitsType.Imperial))
            {
                OutputString = OutputString + " mm";
            }

            return OutputString;
        }
    }
}
