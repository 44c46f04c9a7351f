/*
 * Holds the serializable settings that say how a catalog family's graphics are produced, plus a
 * size range model. Three concrete modes share a base: parameters with a built-in script, a block
 * from a dwg file, or a custom script file. The base carries the port count and two preview paths.
 * Each mode offers a copy constructor, a field-by-field BeEqualCompare and an IsValid check.
 * FamilySizeRange validates its unit and its from/to sizes through the NominalDiameter parser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Xml.Serialization;

namespace CatalogBuilderUI.Models
{
    /// <summary>
    /// The XmlInclude attributes let XmlSerializer write and read any of the three subclasses
    /// wherever a member is typed as this abstract base.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(P3DParamMode))]
    [XmlInclude(typeof(ACADBlockMode))]
    [XmlInclude(typeof(CustomScriptMode))]
    public abstract class FamilyGraphicMode
    {
        public int PortNum
        {
            get;
            set;
        }

        public string PreviewPath
        {
            get;
            set;
        }

        public string DimPreviewPath
        {
            get;
            set;
        }

        /// <summary>
        /// Strings start empty rather than null, so the ordinal comparisons and File.Exists checks
        /// below never see null on a freshly built object.
        /// </summary>
        public FamilyGraphicMode()
        {
            PortNum = 0;
            PreviewPath = string.Empty;
            DimPreviewPath = string.Empty;
        }

        /// <summary>
        /// The base accepts everything; subclasses override this to add their own requirements.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }
    }

    /// <summary>
    /// graphic dedined by params with built-in script, may have a preview
    /// </summary>
    [Serializable]
    public class P3DParamMode : FamilyGraphicMode
    {
        public string ScriptName
        {
            get;
            set;
        }

        /// <summary>
        /// ParameterName=ParameterValue
        /// </summary>
        public List<string> ScriptParams
        {
            get;
            set;
        }

        public bool  BeSpecifiedScript
        {
            get;
            set;
        }

        public P3DParamMode()
        {
            ScriptName = string.Empty;
            ScriptParams = new List<string>();
            BeSpecifiedScript = false;
        }

        /// <summary>
        /// The list is rebuilt item by item, so editing the copy's parameters leaves the reference
        /// untouched. Unlike the block copy below, ScriptParams is not checked for null, so the
        /// reference must hold a list.
        /// </summary>
        public P3DParamMode(P3DParamMode reference)
        {
            PortNum = reference.PortNum;
            PreviewPath = reference.PreviewPath;
            DimPreviewPath = reference.DimPreviewPath;
            ScriptName = reference.ScriptName;
            ScriptParams = new List<string>();
            BeSpecifiedScript = reference.BeSpecifiedScript;
            foreach (string item in reference.ScriptParams)
            {
                ScriptParams.Add(item);
            }
        }

        /// <summary>
        /// Compares the port count, both preview paths and ScriptName only. ScriptParams and
        /// BeSpecifiedScript are not looked at, so two modes that differ only there compare equal.
        /// other must not be null.
        /// </summary>
        public bool BeEqualCompare(P3DParamMode other)
        {
            if (PortNum != other.PortNum)
            {
                return false;
            }

            // Ordinal comparison is case-sensitive: "a.png" and "A.png" count as different. Two
            // null paths compare as equal.
            if (string.Compare(PreviewPath, other.PreviewPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(DimPreviewPath, other.DimPreviewPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(ScriptName, other.ScriptName, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This mode has no extra requirement, so it is always valid.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }
    }

    /// <summary>
    /// graphic defined by dwg block, may have a preview
    /// </summary>
    [Serializable]
    public class ACADBlockMode : FamilyGraphicMode
    {
        /// <summary>
        /// the source dwg file path of the block
        /// </summary>
        public string DwgPath
        {
            get;
            set;
        }

        /// <summary>
        /// block names within the dwg file
        /// </summary>
        public List<string> Blocks
        {
            get;
            set;
        }

        public ACADBlockMode()
        {
            DwgPath = string.Empty;
            Blocks = new List<string>();
        }

        /// <summary>
        /// A null Blocks list on the reference gives the copy an empty list instead of failing.
        /// </summary>
        public ACADBlockMode(ACADBlockMode reference)
        {
            PortNum = reference.PortNum;
            PreviewPath = reference.PreviewPath;
            DimPreviewPath = reference.DimPreviewPath;
            DwgPath = reference.DwgPath;
            Blocks = new List<string>();

            if (null != reference.Blocks)
            {
                foreach (string item in reference.Blocks)
                {
                    Blocks.Add(item);
                }
            }
        }

        /// <summary>
        /// Blocks are compared by count only, so ["A"] and ["B"] are treated as equal while ["A"]
        /// and ["A","B"] are not.
        /// </summary>
        public bool BeEqualCompare(ACADBlockMode other)
        {
            if (PortNum != other.PortNum)
            {
                return false;
            }

            if (string.Compare(PreviewPath, other.PreviewPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(DimPreviewPath, other.DimPreviewPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(DwgPath, other.DwgPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            // Both Blocks lists must be non-null here. The constructors shown always assign one.
            if (Blocks.Count != other.Blocks.Count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs a dwg path to an existing file and at least one block name. File.Exists returns
        /// false for a null or empty path, so an untouched default instance is invalid.
        /// </summary>
        public override bool IsValid()
        {
            if (!File.Exists(DwgPath))
            {
                return false;
            }

            if (0 == Blocks.Count)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// graphic defined by custom scripting file(.net .dll), may have a preview if needed
    /// </summary>
    [Serializable]
    public class CustomScriptMode : FamilyGraphicMode
    {
        /// <summary>
        /// the dependent script source path
        /// </summary>
        public string ScriptPath
        {
            get;
            set;
        }

        /// <summary>
        /// Script_Dll_Name:Script_Class_Name
        /// </summary>
        public string ScriptName
        {
            get;
            set;
        }

        /// <summary>
        /// ParameterName=Sample_ParameterValue
        /// </summary>
        public List<string> ScriptParams
        {
            get;
            set;
        }

        public CustomScriptMode()
        {
            ScriptPath = string.Empty;
            ScriptName = string.Empty;
            ScriptParams = new List<string>();
        }

        /// <summary>
        /// As with the other copies, the parameter list is duplicated so later edits stay separate.
        /// reference.ScriptParams must not be null.
        /// </summary>
        public CustomScriptMode(CustomScriptMode reference)
        {
            PortNum = reference.PortNum;
            PreviewPath = reference.PreviewPath;
            DimPreviewPath = reference.DimPreviewPath;
            ScriptPath = reference.ScriptPath;
            ScriptName = reference.ScriptName;
            ScriptParams = new List<string>();
            foreach (string item in reference.ScriptParams)
            {
                ScriptParams.Add(item);
            }
        }

        /// <summary>
        /// Checks ScriptPath and ScriptName after the shared base fields. ScriptParams does not
        /// take part in the comparison.
        /// </summary>
        public bool BeEqualCompare(CustomScriptMode other)
        {
            if (PortNum != other.PortNum)
            {
                return false;
            }

            if (string.Compare(PreviewPath, other.PreviewPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(DimPreviewPath, other.DimPreviewPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(ScriptPath, other.ScriptPath, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            if (string.Compare(ScriptName, other.ScriptName, StringComparison.Ordinal) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The script file must exist and a script name must be set. An empty name such as a new
        /// instance's default fails.
        /// </summary>
        public override bool IsValid()
        {
            if (!File.Exists(ScriptPath))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ScriptName))
            {
                return false;
            }

            return true;
        }
    }

    #region FamilySizeRange Model
    /// <summary>
    /// the model defines a size range of a family.
    /// </summary>
    [Serializable]
    public class FamilySizeRange
    {
        /// <summary>
        /// the unit
        /// </summary>
        public string Unit
        {
            get;
            set;
        }

        /// <summary>
        /// low range value
        /// </summary>
        public string DisplaySizeFrom
        {
            get;
            set;
        }

        /// <summary>
        /// high range value
        /// </summary>
        public string DisplaySizeTo
        {
            get;
            set;
        }

        /// <summary>
        /// whether to allow custom size
        /// </summary>
        public bool BUseCustomSize
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults are empty strings and false. IsValid rejects this state because the unit is
        /// neither "mm" nor "in".
        /// </summary>
        public FamilySizeRange()
        {
            Unit = string.Empty;
            DisplaySizeFrom = string.Empty;
            DisplaySizeTo = string.Empty;
            BUseCustomSize = false;
        }

        /// <summary>
        /// All four members are strings or a bool, so assigning them is enough to give the copy its
        /// own values.
        /// </summary>
        public FamilySizeRange(FamilySizeRange reference)
        {
            Unit = reference.Unit;
            DisplaySizeFrom = reference.DisplaySizeFrom;
            DisplaySizeTo = reference.DisplaySizeTo;
            BUseCustomSize = reference.BUseCustomSize;
        }

        /// <summary>
        /// Parameters share the property names, so this. is needed to tell the members apart from
        /// the arguments.
        /// </summary>
        public FamilySizeRange(string Unit, string DisplaySizeFrom, string DisplaySizeTo, bool UseCustomSize)
        {
            this.Unit = Unit;
            this.DisplaySizeFrom = DisplaySizeFrom;
            this.DisplaySizeTo = DisplaySizeTo;
            this.BUseCustomSize = UseCustomSize;
        }

        /// <summary>
        /// Returns false unless the unit is exactly "mm" or "in", using a case-sensitive match.
        /// Both display sizes must also parse to non-null diameters, and the lower bound must not
        /// exceed the upper.
        /// </summary>
        public bool IsValid()
        {
            if ((Unit != "mm") && (Unit != "in"))
            {
                return false;
            }

            Autodesk.ProcessPower.PartsRepository.NominalDiameter sizeFrom, sizeTo;
            sizeFrom = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, DisplaySizeFrom);
            sizeTo = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, DisplaySizeTo);
            // A display string that FromDisplayString cannot turn into a diameter comes back
            // IsNull, so a blank field fails validation here.
            if (sizeFrom.IsNull || sizeTo.IsNull)
            {
                return false;
            }

            // Equal bounds are allowed. If From parses to a Value of 2 and To to 1, the range is
            // rejected.
            if (sizeFrom.Value > sizeTo.Value)
            {
                return false;
            }

            return true;
        }
    }
    #endregion
}
