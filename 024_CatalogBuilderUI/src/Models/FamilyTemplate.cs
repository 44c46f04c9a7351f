/*
 * Describes one part family in the catalog: its class, category, description, end type, size
 * range, graphic mode and optional port and material properties. Many public properties are
 * [XmlIgnore] wrappers that read and write into the SizeRange and OptionalProperties objects,
 * which are the serialized holders of that data, and raise PropertyChanged to notify listeners.
 * DuplicateCopy and TotalCopy copy another family's data into this one, and BeEqualCompare checks
 * field by field whether two families differ. Computed properties build display strings such as
 * FamilyID, PartFamilyName and SizeRangeString, and ConvertUnit switches the size range to another
 * unit through NominalDiameter conversions.
 */
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Drawing;

namespace CatalogBuilderUI.Models
{
	[Serializable]
	public class FamilyTemplate : INotifyPropertyChanged, IComparable<FamilyTemplate>
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; the setters below call it after
		/// storing the new value.
		/// </summary>
		public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// With false, Guid stays null until something assigns it, such as TotalCopy.
		/// </summary>
		public FamilyTemplate(bool bNewGuid)
		{
			if (bNewGuid)
				Guid = System.Guid.NewGuid().ToString();
			else
				Guid = null;
		}
		/// <summary>
		/// XmlSerializer also uses this constructor, so a loaded family first gets a fresh Guid,
		/// which the serialized Guid element then replaces when present.
		/// </summary>
		public FamilyTemplate()
		{
			Guid = System.Guid.NewGuid().ToString();
		}

		private string m_Guid;
		private string m_className;
		private string m_category;
		private string m_shortDescription;
		private string m_primaryEndType;
		/// <summary>
		/// SizeRange and OptionalProperties hold most of the family's data; several wrapper
		/// properties below read and write through them.
		/// </summary>
		private FamilySizeRange	m_sizeRange;
		private FamilyGraphicMode m_graphicMode;
		private FamilyOptionalProperties m_optionalProps;
		private string m_PartFamilyName;

		/// <summary>
		/// Orders families by ClassName with an ordinal, case-sensitive comparison; Guid and other
		/// fields play no part.
		/// </summary>
		public int CompareTo(FamilyTemplate other)
		{
			return string.Compare(m_className, other.m_className, StringComparison.Ordinal);
		}

		/// <summary>
		/// Copies everything except Guid. Order matters: SizeRange and OptionalProperties must be
		/// new objects before the wrapper setters that follow them run, because those setters do
		/// nothing while their backing object is null. Graphic mode is rebuilt through the copy
		/// constructor of its kind, and an unrecognised mode kind becomes null.
		/// </summary>
		public void DuplicateCopy(FamilyTemplate other)
		{
			Category = other.Category;
			ClassName = other.ClassName;
			ShortDescription = other.ShortDescription;
			PrimaryEndType = other.PrimaryEndType;
			// A new empty range receives the source's unit, display sizes and custom-size flag
			// through the wrapper setters on the next lines.
			SizeRange = new FamilySizeRange();
			Unit = other.Unit;
			DisplaySizeFrom = other.DisplaySizeFrom;
			DisplaySizeTo = other.DisplaySizeTo;
			BUseCustomSize = other.BUseCustomSize;
			if (other.GraphicMode != null)
			{
				if (other.GraphicMode is P3DParamMode)
				{
					P3DParamMode one = other.GraphicMode as P3DParamMode;
					GraphicMode = new P3DParamMode(one);
				}
				else if (other.GraphicMode is ACADBlockMode)
				{
					ACADBlockMode one = other.GraphicMode as ACADBlockMode;
					GraphicMode = new ACADBlockMode(one);
				}
				else if (other.GraphicMode is CustomScriptMode)
				{
					CustomScriptMode one = other.GraphicMode as CustomScriptMode;
					GraphicMode = new CustomScriptMode(one);
				}
				else
					GraphicMode = null;
			}
			else
				GraphicMode = null;
			// Built before the BSetAllPortSame, Material, MaterialCode and FamilyLongDesc setters,
			// which write into it; those lines then set values the copy constructor already took.
			OptionalProperties = new FamilyOptionalProperties(other.OptionalProperties);
			BSetAllPortSame = other.BSetAllPortSame;
			Material = other.Material;
			MaterialCode = other.MaterialCode;
			FamilyLongDesc = other.FamilyLongDesc;
			PartFamilyName = other.PartFamilyName;
		}

		/// <summary>
		/// Full copy including Guid, used by CatalogTemplate.ReplaceFamily to overwrite a stored
		/// family in place.
		/// </summary>
		public void TotalCopy(FamilyTemplate other)
		{
			DuplicateCopy(other);
			Guid = other.Guid;
		}

		/// <summary>
		/// Returns false at the first difference. Strings compare ordinally, so case matters and
		/// null equals only null.
		/// </summary>
		public bool BeEqualCompare(FamilyTemplate other)
		{
			if (string.Compare(Category, other.Category, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(ClassName, other.ClassName, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(ShortDescription, other.ShortDescription, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(PrimaryEndType, other.PrimaryEndType, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(Unit, other.Unit, StringComparison.Ordinal) != 0)
				return false;
			if (BUseCustomSize != other.BUseCustomSize)
				return false;
			if (string.Compare(DisplaySizeFrom, other.DisplaySizeFrom, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(DisplaySizeTo, other.DisplaySizeTo, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(GraphicType, other.GraphicType, StringComparison.Ordinal) != 0)
				return false;
			// GraphicType was compared above, so both modes are the same kind here and the
			// as-casts on both sides give non-null objects.
			if (GraphicMode != null && other.GraphicMode != null)
			{
				if (other.GraphicMode is P3DParamMode)
				{
					P3DParamMode mine = GraphicMode as P3DParamMode;
					P3DParamMode yours = other.GraphicMode as P3DParamMode;
					if (!mine.BeEqualCompare(yours))
						return false;					
				}
				else if (other.GraphicMode is ACADBlockMode)
				{
					ACADBlockMode mine = GraphicMode as ACADBlockMode;
					ACADBlockMode yours = other.GraphicMode as ACADBlockMode;
					if (!mine.BeEqualCompare(yours))
						return false;
				}
				else if (other.GraphicMode is CustomScriptMode)
				{
					CustomScriptMode mine = GraphicMode as CustomScriptMode;
					CustomScriptMode yours = other.GraphicMode as CustomScriptMode;
					if (!mine.BeEqualCompare(yours))
						return false;
				}
			}
			if (BSetAllPortSame != other.BSetAllPortSame)
				return false;
			// compare port properties
			if (GraphicMode == null || other.GraphicMode == null)
			{
				if (GraphicMode != other.GraphicMode)
					return false;
			}
			else if (GraphicMode.PortNum == other.GraphicMode.PortNum)
			{
				int iPortNum = GraphicMode.PortNum;
				if (iPortNum > 0)
				{
					for (int i = 0; i < iPortNum; i++)
					{
						// Needs both PortProps lists to hold at least iPortNum entries; a shorter
						// list throws ArgumentOutOfRangeException.
						if (!OptionalProperties.PortProps[i].BeEqualCompare(other.OptionalProperties.PortProps[i]))
							return false;
					}
				}
			}
			else
				return false;
			if (string.Compare(Material, other.Material, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(MaterialCode, other.MaterialCode, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(FamilyLongDesc, other.FamilyLongDesc, StringComparison.Ordinal) != 0)
				return false;

			return true;
		}

		/// <summary>
		/// Identity used by CatalogTemplate.FindFamily, FindFamilyIndex and ReplaceFamily; the
		/// setter notifies only when the value actually changes.
		/// </summary>
		public string Guid
		{
			get
			{
				return m_Guid;
			}
			set
			{
				if (m_Guid == value)
					return;
				m_Guid = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Guid"));
			}
		}

		/// <summary>
		/// Builds ShortDescription,PrimaryEndType and appends the first port's pressure class and
		/// schedule only when there are at least two port entries and the value is non-empty, then
		/// cuts the result to 30 characters. Example: Gate Valve and FL give Gate Valve,FL, 13
		/// characters, kept whole. Needs OptionalProperties to be set.
		/// </summary>
		public string FamilyID
		{
			get
			{
				string rtnstr = ShortDescription + "," + PrimaryEndType;
				string PressureClassStr =
					(OptionalProperties.PortProps.Count > 1) && (OptionalProperties.PortProps[0].PressureClass != string.Empty) ? "," + OptionalProperties.PortProps[0].PressureClass : string.Empty;
				string ScheduleStr =
					(OptionalProperties.PortProps.Count > 1) && (OptionalProperties.PortProps[0].Schedule != string.Empty) ? "," + OptionalProperties.PortProps[0].Schedule : string.Empty;
				rtnstr = rtnstr + PressureClassStr + ScheduleStr;
				if (rtnstr.Length > 30)
					rtnstr = rtnstr.Substring(0, 30);
				return rtnstr;
			}
		}

		/// <summary>
		/// The Class Name
		/// </summary>
		public string ClassName
		{
			get
			{
				return m_className;
			}
			set
			{
				if (m_className == value)
					return;
				m_className = value;
				OnPropertyChanged(new PropertyChangedEventArgs("ClassName"));
			}
		}
		/// <summary>
		/// The Category name
		/// </summary>
		public string Category
		{
			get
			{
				return m_category;
			}
			set
			{
				if (m_category == value)
					return;
				m_category = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Category"));
			}
		}

		/// <summary>
		/// The Short Description
		/// </summary>
		public string ShortDescription
		{
			get
			{
				return m_shortDescription;
			}
			// Unlike most setters here, this one notifies even when the value is unchanged;
			// PartFamilyName is announced too because it is built from this value.
			set
			{
				m_shortDescription = value;
				OnPropertyChanged(new PropertyChangedEventArgs("ShortDescription"));
				OnPropertyChanged(new PropertyChangedEventArgs("PartFamilyName"));
			}
		}

		/// <summary>
		/// Primary end type
		/// </summary>
		public string PrimaryEndType
		{
			get
			{
				return m_primaryEndType;
			}
			set
			{
				if (m_primaryEndType == value)
					return;
				m_primaryEndType = value;
				OnPropertyChanged(new PropertyChangedEventArgs("PrimaryEndType"));
				// PartFamilyName includes the end type, so it is announced as changed as well.
				OnPropertyChanged(new PropertyChangedEventArgs("PartFamilyName"));
			}
		}

		/// <summary>
		/// Size Range
		/// </summary>
		public FamilySizeRange	SizeRange
		{
			get
			{
				return m_sizeRange;
			}
			// Replacing the whole range raises no change notice, unlike the wrapper properties
			// that edit it.
			set
			{
				if (m_sizeRange == value)
					return;
				m_sizeRange = value;
			}
		}

		/// <summary>
		/// The graphic presentation
		/// </summary>
		public FamilyGraphicMode GraphicMode
		{
			get
			{
				return m_graphicMode;
			}
			set
			{
				if (m_graphicMode == value)
					return;

				m_graphicMode = value;
				// GraphicType and GraphicName are derived from the mode, so those are the names
				// announced.
				OnPropertyChanged(new PropertyChangedEventArgs("GraphicType"));
				OnPropertyChanged(new PropertyChangedEventArgs("GraphicName"));
			}
		}

		/// <summary>
		/// Port properties, Material, etc
		/// </summary>
		public FamilyOptionalProperties OptionalProperties
		{
			get
			{
				return m_optionalProps;
			}
			set
			{
				if (m_optionalProps == value)
					return;
				m_optionalProps = value;
			}
		}

		/// <summary>
		/// Readonly Property of the Primary port pressure class
		/// </summary>
		[XmlIgnore]
		public string PrimaryPressureClass
		{
			// The Primary properties read port 0 and fall back to an empty string when the
			// optional properties or port list are missing or empty.
			get
			{
				if (m_optionalProps != null
						&& m_optionalProps.PortProps != null
						&& m_optionalProps.PortProps.Count > 0)
					return m_optionalProps.PortProps[0].PressureClass;
				return string.Empty;
			}
		}
		/// <summary>
		/// Readonly Property of the Primary port schedule
		/// </summary>
		[XmlIgnore]
		public string PrimarySchedule
		{
			get
			{
				if (m_optionalProps != null
						&& m_optionalProps.PortProps != null
						&& m_optionalProps.PortProps.Count > 0)
					return m_optionalProps.PortProps[0].Schedule;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Readonly Property of the flange facing of the Primary port
		/// </summary>
		[XmlIgnore]
		public string PrimaryFacing
		{
			get
			{
				if (m_optionalProps != null
						&& m_optionalProps.PortProps != null
						&& m_optionalProps.PortProps.Count > 0)
					return m_optionalProps.PortProps[0].Facing;
				return string.Empty;
			}
		}
		/// <summary>
		/// Readonly Property of the Primary port flange std
		/// </summary>
		[XmlIgnore]
		public string PrimaryFlangeStd
		{
			get
			{
				if (m_optionalProps != null
						&& m_optionalProps.PortProps != null
						&& m_optionalProps.PortProps.Count > 0)
					return m_optionalProps.PortProps[0].FlangeStd;
				else
					return string.Empty;
			}
		}
		/// <summary>
		/// Readonly Property of the Primary port gasket std
		/// </summary>
		[XmlIgnore]
		public string PrimaryGasketStd
		{
			get
			{
				if (m_optionalProps != null
						&& m_optionalProps.PortProps != null
						&& m_optionalProps.PortProps.Count > 0)
					return m_optionalProps.PortProps[0].GasketStd;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// PartFamily Name
		/// </summary>
		[XmlIgnore]
		public string PartFamilyName
		{
			// Joins parts with a comma and space: ShortDescription, then PrimaryEndType unless the
			// class is BoltSet or the end type is empty, then the first port's pressure class and
			// schedule when non-empty. Example: Tee, end type BW, pressure class 300 and no
			// schedule give Tee, BW, 300. Needs ClassName and OptionalProperties to be non-null.
			get
			{
				string strRtn = string.Empty;
				strRtn = ShortDescription;
				if (!ClassName.Equals("BoltSet") && !string.IsNullOrEmpty(PrimaryEndType))
					strRtn = strRtn + ", " + PrimaryEndType;
				if (OptionalProperties.PortProps.Count > 0)
				{
					string PressureClass = OptionalProperties.PortProps[0].PressureClass;
					if (!string.IsNullOrEmpty(PressureClass))
						strRtn = strRtn + ", " + PressureClass;
					string Schedule = OptionalProperties.PortProps[0].Schedule;
					if (!string.IsNullOrEmpty(Schedule))
						strRtn = strRtn + ", " + Schedule;
				}
				return strRtn;
			}
			set
			{
				if (m_PartFamilyName == value)
					return;
				m_PartFamilyName = value;
				OnPropertyChanged(new PropertyChangedEventArgs("PartFamilyName"));
			}
		}

		/// <summary>
		/// The readonly property to get the size range text
		/// </summary>
		[XmlIgnore]
		public string SizeRangeString
		{
			get
			{
				// With unit mm each size gets a suffix, so from 15 to 300 gives 15mm-300mm; any
				// other unit gives 15-300. Needs SizeRange and its Unit to be non-null.
				if (SizeRange.Unit.Equals("mm"))
					return SizeRange.DisplaySizeFrom + "mm-" + SizeRange.DisplaySizeTo + "mm";
				else
					return SizeRange.DisplaySizeFrom + "-" + SizeRange.DisplaySizeTo;
			}
		}

		/// <summary>
		/// The readonly property to get what kind of graphic it has
		/// </summary>
		[XmlIgnore]
		public string GraphicType
		{
			get
			{
				// These labels are what BeEqualCompare compares to tell graphic mode kinds apart;
				// a missing or unrecognised mode gives null.
				if (GraphicMode != null)
				{
					if (GraphicMode is P3DParamMode)
						return "Plant 3D Shape";
					else if (GraphicMode is ACADBlockMode)
						return "Custom (AutoCAD Block)";
					else if (GraphicMode is CustomScriptMode)
						return "Custom (Script Shape)";
					else
						return null;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// The readonly property to get the name of the graphic it has
		/// </summary>
		[XmlIgnore]
		public string GraphicName
		{
			get
			{
				// Returns the identifying name for each mode kind: the script name, the drawing
				// path or the script path.
				if (GraphicMode != null)
				{
					if (GraphicMode is P3DParamMode)
						return (GraphicMode as P3DParamMode).ScriptName;
					else if (GraphicMode is ACADBlockMode)
						return (GraphicMode as ACADBlockMode).DwgPath;
					else if (GraphicMode is CustomScriptMode)
						return (GraphicMode as CustomScriptMode).ScriptPath;
					else
						return null;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// The preview image
		/// </summary>
		[XmlIgnore]
		public ImageSource PreviewImage
		{
			get
			{
				// Plant 3D shapes get their image from the adapter by script name; block and
				// script modes load the file at PreviewPath, and only that file load is guarded,
				// turning any failure into null.
				if (GraphicMode != null)
				{
					if (GraphicMode is P3DParamMode)
					{
						P3DParamMode p3d = GraphicMode as P3DParamMode;
						if (string.IsNullOrEmpty(p3d.ScriptName))
							return null;
						return HelperUtils.loadBitmap(
							HelperUtils.ACPAdapter.getPreviewImage(p3d.ScriptName));
					}
					else if (GraphicMode is ACADBlockMode || GraphicMode is CustomScriptMode)
					{
						if (string.IsNullOrEmpty(GraphicMode.PreviewPath))
							return null;
						try
						{
							return HelperUtils.loadBitmap(new Bitmap(GraphicMode.PreviewPath));
						}
						catch (Exception)
						{
							return null;
						}
					}
					else
						return null;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// Unit (inch or mm)
		/// </summary>
		[XmlIgnore]
		public string Unit
		{
			// Unit and the size properties below are views onto SizeRange and are not serialized
			// themselves; while SizeRange is null the getters return null or false and the setters
			// neither store nor notify.
			get
			{
				if (m_sizeRange != null)
					return m_sizeRange.Unit;
				return null;
			}
			set
			{
				if (m_sizeRange != null)
				{
					m_sizeRange.Unit = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Unit"));
				}
			}
		}

		/// <summary>
		/// Display size from
		/// </summary>
		[XmlIgnore]
		public string DisplaySizeFrom
		{
			get
			{
				if (m_sizeRange != null)
					return m_sizeRange.DisplaySizeFrom;
				return null;
			}
			set
			{
				if (m_sizeRange != null)
				{
					m_sizeRange.DisplaySizeFrom = value;
					OnPropertyChanged(new PropertyChangedEventArgs("DisplaySizeFrom"));
				}
			}
		}

		/// <summary>
		/// Display size To
		/// </summary>
		[XmlIgnore]
		public string DisplaySizeTo
		{
			get
			{
				if (m_sizeRange != null)
					return m_sizeRange.DisplaySizeTo;
				return null;
			}
			set
			{
				if (m_sizeRange != null)
				{
					m_sizeRange.DisplaySizeTo = value;
					OnPropertyChanged(new PropertyChangedEventArgs("DisplaySizeTo"));
				}
			}
		}

		/// <summary>
		/// Tell whether to use custom size range
		/// </summary>
		[XmlIgnore]
		public bool BUseCustomSize
		{
			get
			{
				return m_sizeRange != null && m_sizeRange.BUseCustomSize;
			}
			set
			{
				if (m_sizeRange != null)
				{
					m_sizeRange.BUseCustomSize = value;
					OnPropertyChanged(new PropertyChangedEventArgs("BUseCustomSize"));
				}
			}
		}

		/// <summary>
		/// Set all ports the same
		/// </summary>
		[XmlIgnore]
		public bool BSetAllPortSame
		{
			// Same pattern over OptionalProperties: reads give null or false when it is missing,
			// and writes are dropped.
			get
			{
				return m_optionalProps != null && m_optionalProps.BSetAllPortSame;
			}
			set
			{
				if (m_optionalProps != null)
				{
					m_optionalProps.BSetAllPortSame = value;
					OnPropertyChanged(new PropertyChangedEventArgs("BSetAllPortSame"));
				}
			}
		}

		/// <summary>
		/// Material
		/// </summary>
		[XmlIgnore]
		public string Material
		{
			get
			{
				if (m_optionalProps != null)
					return m_optionalProps.Material;
				return null;
			}
			set
			{
				if (m_optionalProps != null)
				{
					m_optionalProps.Material = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Material"));
				}
			}
		}

		/// <summary>
		/// Material Code
		/// </summary>
		[XmlIgnore]
		public string MaterialCode
		{
			get
			{
				if (m_optionalProps != null)
					return m_optionalProps.MaterialCode;
				return null;
			}
			set
			{
				if (m_optionalProps != null)
				{
					m_optionalProps.MaterialCode = value;
					OnPropertyChanged(new PropertyChangedEventArgs("MaterialCode"));
				}
			}
		}

		/// <summary>
		/// Family Long Description
		/// </summary>
		[XmlIgnore]
		public string FamilyLongDesc
		{
			get
			{
				if (m_optionalProps != null)
					return m_optionalProps.FamilyLongDes;
				return null;
			}
			set
			{
				if (m_optionalProps != null)
				{
					m_optionalProps.FamilyLongDes = value;
					OnPropertyChanged(new PropertyChangedEventArgs("FamilyLongDesc"));
				}
			}
		}

		/// <summary>
		/// Returns null unless the port list length equals GraphicMode.PortNum and PortIndex is
		/// below that count. Needs GraphicMode and OptionalProperties to be set.
		/// </summary>
		public PortProperty GetPortPropertyByIndex(int PortIndex)
		{
			if (ValidatePortProps() && PortIndex < PortCount)
				return OptionalProperties.PortProps[PortIndex];
			else
				return null;
		}
		/// <summary>
		/// Port number
		/// </summary>
		[XmlIgnore]
		public int PortCount
		{
			// Reads straight from GraphicMode, so it needs a graphic mode to be set.
			get
			{
				return GraphicMode.PortNum;
			}
		}

		/// <summary>
		/// True only when the port list holds exactly GraphicMode.PortNum entries.
		/// </summary>
		private bool ValidatePortProps()
		{
			if (GraphicMode.PortNum != OptionalProperties.PortProps.Count)
				return false;
			return true;
		}

		/// <summary>
		/// Valid needs a valid size range, a non-empty short description and, except for bolt sets
		/// matched case-insensitively, a valid graphic mode.
		/// </summary>
		public bool IsValid()
		{
			if (!SizeRange.IsValid())
				return false;
			if (string.IsNullOrEmpty(ShortDescription))
				return false;
			if (!(ClassName.ToLower().Equals("boltset")) && !GraphicMode.IsValid())
				return false;
			return true;
		}

    /// <summary>
    /// Does nothing when the range is already in AltUnit. Otherwise sets the unit, then converts
    /// each display size through its NominalDiameter alternative; when no alternative exists,
    /// IsNull is true and that size text is kept. Any exception is caught and ignored.
    /// </summary>
    public void ConvertUnit(string AltUnit)
    {
      try
      {
        if (SizeRange.Unit.Equals(AltUnit))
          return;
        // Convert the unit
        SizeRange.Unit = AltUnit;
        // Convert the display sizes 
        NominalDiameter ndFrom = NominalDiameter.FromDisplayString(null, SizeRange.DisplaySizeFrom);
        NominalDiameter ndFromAlt = ndFrom.GetAlternativeND(null);
        if (!ndFromAlt.IsNull)
          SizeRange.DisplaySizeFrom = ndFromAlt.ToDisplayString(null);
        NominalDiameter ndTo = NominalDiameter.FromDisplayString(null, SizeRange.DisplaySizeTo);
        NominalDiameter ndToAlt = ndTo.GetAlternativeND(null);
        if (!ndToAlt.IsNull)
          SizeRange.DisplaySizeTo = ndToAlt.ToDisplayString(null);
      }
      catch (Exception)
      {
      }
    }
  }
}
