/*
 * Defines the XML shape of the isometric configurator file and loads and saves it through one
 * shared XmlSerializer. The tree nests Configurator, then a ConfiguratorType per config type, an
 * IsoUnitType per unit system, and InterviewOption entries, each of which may carry title block,
 * text, annotation, ribbon plane and dimension type details. Collections are created in
 * constructors and exposed without setters, so deserialization adds into them rather than
 * replacing them. Constructors set defaults that stay in place for any attribute or element a
 * loaded file omits.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.IsoConfigurator
{
	/// <summary>
	/// Root object; the file name it was read from or will be written to is kept beside the data
	/// but not serialized.
	/// </summary>
	[XmlRoot("Configurator")]
	public class Configurator
	{
		public Configurator()
		{
			m_xmlFileName = string.Empty;
			m_Types = new Collection<ConfiguratorType>();
		}

		/// <summary>
		/// Serializes as a ConfiguratorTypes wrapper element holding one ConfiguratorType element
		/// per entry.
		/// </summary>
		[XmlArrayItem("ConfiguratorType")]
		public Collection<ConfiguratorType> ConfiguratorTypes
		{
			get { return m_Types; }
		}

		/// <summary>
		/// Ignored by the serializer, so an object returned by FromXmlFile has an empty name until
		/// a caller sets it.
		/// </summary>
		[XmlIgnore]
		public string XmlFileName
		{
			get { return m_xmlFileName; }
			set { m_xmlFileName = value; }
		}

		/// <summary>
		/// Writes to the stored name; with the empty default, StreamWriter rejects the path and
		/// throws.
		/// </summary>
		public void ToXmlFile()
		{
			ToXmlFile(m_xmlFileName);
		}

		public void ToXmlFile(string filename)
		{
			// The catch rethrows the same exception, so failures from opening or serializing reach
			// the caller unchanged.
			try 
			{ 
				StreamWriter sw = new StreamWriter(filename); 

				ToXmlStreamWriter(sw);

				sw.Close(); 
			} 
			catch (SystemException) 
			{
				throw;
			}
		}

		public void ToXmlStream(Stream stream)
		{
			// The writer is left open here, so this method does not close the caller's stream.
			StreamWriter sw = new StreamWriter(stream);

			ToXmlStreamWriter(sw);
		}

		public void ToXmlStreamWriter(StreamWriter writer)
		{
			s_serializer.Serialize(writer, this);
		}

		/// <summary>
		/// Unlike FromXmlStream, a file that fails to deserialize yields null instead of an
		/// exception; a missing or unreadable file still throws from the StreamReader constructor,
		/// which sits outside the try.
		/// </summary>
		public static Configurator FromXmlFile(string filename)
		{
			
			StreamReader sr= new StreamReader(filename);
			Configurator configuration = null;

			try
			{
				configuration = FromXmlStreamReader(sr);
			}
			catch (Exception)
			{
				sr.Close();
			}

			sr.Close();

			return configuration;
		}

		public static Configurator FromXmlStream(Stream stream)
		{
			StreamReader sr = new StreamReader(stream);
			Configurator configuration = null;

			try
			{
				configuration = FromXmlStreamReader(sr);
			}
			catch (Exception)
			{
				// Closing the reader also closes the caller's stream, on success as well as on
				// failure.
				sr.Close();
				throw;
			}

			sr.Close();
			return configuration;
		}

		public static Configurator FromXmlStreamReader(StreamReader reader)
		{
			 return (Configurator) s_serializer.Deserialize(reader);
		}

		/// <summary>
		/// Built once for the type and shared by every load and save, since constructing an
		/// XmlSerializer generates serialization code and is costly.
		/// </summary>
		private static System.Xml.Serialization.XmlSerializer s_serializer = new System.Xml.Serialization.XmlSerializer(typeof(Configurator));
		private string m_xmlFileName;
		private Collection<ConfiguratorType> m_Types;
	}


	/// <summary>
	/// One configuration type with its display text and the unit systems it offers.
	/// </summary>
	public class ConfiguratorType
	{
		public ConfiguratorType()
		{
			Type = ConfigType.None;
			Description = string.Empty;
			m_unitTypes = new Collection<IsoUnitType>();
		}

		[XmlAttribute()]
		public ConfigType Type
		{
			get;
			set;
		}

		[XmlAttribute()]
		public string Name
		{
			get;
			set;
		}

		[XmlAttribute()]
		public string Description
		{
			get;
			set;
		}

		[XmlArrayItem("IsoUnitType")]
		public Collection<IsoUnitType> UnitTypes
		{
			get
			{
				return m_unitTypes;
			}
		}

		private Collection<IsoUnitType> m_unitTypes;
	}

	/// <summary>
	/// One selectable answer in the interview; the info elements stay null unless set or present in
	/// the file, and a null element is left out when written.
	/// </summary>
	public class InterviewOption
	{
		public InterviewOption()
		{
			Option = Option.None;
			Description = string.Empty;
			ImageFile = string.Empty;
			ToolTipImageFile = string.Empty;
			GroupType = SettingGroupType.None;
			IsDefault = false;
			DWTInfo = null;
			RibbonPlaneInfo = null;

			m_dimensionTypes = new Collection<IsoDimensionTypeInfo>();
		}

		[XmlAttribute()]
		public Option Option
		{
			get;
			set;
		}

		[XmlAttribute()]
		public string Description
		{
			get;
			set;
		}

		[XmlAttribute()]
		public string ImageFile
		{
			get;
			set;
		}

		[XmlAttribute()]
		public string ToolTipImageFile
		{
			get;
			set;
		}

		[XmlAttribute()]
		public SettingGroupType GroupType
		{
			get;
			set;
		}

		[XmlAttribute()]
		public bool IsDefault
		{
			get;
			set;
		}

		[XmlElement()]
		public IsoDWTInfo DWTInfo
		{
			get;
			set;
		}

		[XmlElement()]
		public IsoTextInfo TextInfo
		{
			get;
			set;
		}

		[XmlElement()]
		public IsoAnnotationInfo AnnoInfo
		{
			get;
			set;
		}

		[XmlElement()]
		public IsoRibbonPlaneInfo RibbonPlaneInfo
		{
			get;
			set;
		}

		[XmlArrayItem("DimensionType")]
		public Collection<IsoDimensionTypeInfo> DimensionTypes
		{
			get
			{
				return m_dimensionTypes;
			}
		}

		private Collection<IsoDimensionTypeInfo> m_dimensionTypes;
	}

	public class IsoUnitType
	{
		public IsoUnitType()
		{
			// Imperial is the default, so an IsoUnitType element without a UnitType attribute
			// loads as imperial.
			UnitType = UnitType.Imperial;
			m_options = new Collection<InterviewOption>();
		}

		[XmlAttribute()]
		public UnitType UnitType
		{
			get;
			set;
		}

		[XmlArrayItem("InterviewOption")]
		public Collection<InterviewOption> InterviewOptions
		{
			get 
			{ 
				return m_options; 
			}
		}

		private Collection<InterviewOption> m_options;
	}

	/// <summary>
	/// Title block layout: a name, drawing and table areas written as DrawingArea and TableArea
	/// items, and an optional north arrow and table template.
	/// </summary>
	public class IsoDWTInfo
	{
		public IsoDWTInfo()
		{
			m_drawAreas = new Collection<IsoTitleBlockArea>();
			m_tableAreas = new Collection<IsoTitleBlockArea>();

			TitleBlockName = string.Empty;
			NorthArrowInfo = null;
			TableTemplateInfo = null;
		}

		[XmlAttribute()]
		public string TitleBlockName
		{
			get;
			set;
		}

		[XmlArrayItem("DrawingArea")]
		public Collection<IsoTitleBlockArea> DrawingAreas
		{
			get
			{
				return m_drawAreas;
			}
		}

		[XmlArrayItem("TableArea")]
		public Collection<IsoTitleBlockArea> TableAreas
		{
			get
			{
				return m_tableAreas;
			}
		}

		[XmlElement()]
		public IsoNorthArrowInfo NorthArrowInfo
		{
			get;
			set;
		}

		[XmlElement()]
		public IsoTableTemplateInfo TableTemplateInfo
		{
			get;
			set;
		}

		private Collection<IsoTitleBlockArea> m_drawAreas;
		private Collection<IsoTitleBlockArea> m_tableAreas;
	}

	public class IsoNorthArrowInfo
	{
		public IsoNorthArrowInfo()
		{
			Direction = NorthArrowDirection.Left;
			// Two coordinates by default; as an attribute the array is written as space-separated
			// values, for example Position="0 0", and a file may supply any count.
			Position = new double[2];
		}

		[XmlAttribute()]
		public NorthArrowDirection Direction
		{
			get;
			set;
		}

		[XmlAttribute()]
		public double[] Position
		{
			get;
			set;
		}
	}

	public class IsoTableTemplateInfo
	{
		public IsoTableTemplateInfo()
		{
			TemplateName = string.Empty;
		}

		[XmlAttribute()]
		public string TemplateName
		{
			get;
			set;
		}
	}

	public class IsoTextInfo
	{
		public IsoTextInfo()
		{
			// Both sizes start at zero, which an attribute missing from the file leaves unchanged.
			SymbolScale = 0.0;
			DimensionTextHeight = 0.0;
		}

		[XmlAttribute()]
		public double DimensionTextHeight
		{
			get;
			set;
		}

		[XmlAttribute()]
		public double SymbolScale
		{
			get;
			set;
		}
	}

	public class IsoRibbonPlaneInfo
	{
		public IsoRibbonPlaneInfo()
		{
			OffsetDistance = 0.0;
			StackingDistance = 0.0;
		}

		[XmlAttribute()]
		public double OffsetDistance
		{
			get;
			set;
		}

		[XmlAttribute()]
		public double StackingDistance
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Every member starts at -1, so any element missing from a loaded file reads as -1 rather than
	/// 0, including the Enabled and UseIsoPlane members.
	/// </summary>
	public class IsoAnnotationInfo
	{
		public IsoAnnotationInfo()
		{
			BOMNumberingIndex = -1;
			BOMEnclosureIndex = -1;
			BOMLeaderIndex = -1;

			SpoolEnclosureIndex = -1;
			SpoolLeaderIndex = -1;

			CutPiecesNumberingIndex = -1;
			CutPiecesEnclosureIndex = -1;
			CutPiecesLeaderIndex = -1;

			WeldsNumberingIndex = -1;
			WeldsShopEnclosureIndex = -1;
			WeldsFieldEnclosureIndex = -1;
			WeldsLeaderIndex = -1;

			ControlValveIndex = -1;
			NoncontrolValveIndex = -1;

			BOMUseIsoPlane = -1;
			SpoolUseIsoPlane = -1;
			CutPiecesUseIsoPlane = -1;
			WeldsUseIsoPlane = -1;
			ControlValveUseIsoPlane = -1;
			NoncontrolValveUseIsoPlane = -1;
			BOMEnabled = -1;
			SpoolEnabled = -1;
			CutPiecesEnabled = -1;
			WeldsEnabled = -1;

		}

		/// <summary>
		/// Elements are written in declaration order, BOMEnabled first, not in the order the
		/// constructor assigns them.
		/// </summary>
		[XmlElement()]
		public int BOMEnabled
		{
			get;
			set;
		}

		[XmlElement()]
		public int BOMUseIsoPlane
		{
			get;
			set;
		}

		[XmlElement()]
		public int BOMNumberingIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int BOMEnclosureIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int BOMLeaderIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int SpoolEnabled
		{
			get;
			set;
		}

		[XmlElement()]
		public int SpoolUseIsoPlane
		{
			get;
			set;
		}

		[XmlElement()]
		public int SpoolEnclosureIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int SpoolLeaderIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int CutPiecesEnabled
		{
			get;
			set;
		}

		[XmlElement()]
		public int CutPiecesUseIsoPlane
		{
			get;
			set;
		}

		[XmlElement()]
		public int CutPiecesNumberingIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int CutPiecesEnclosureIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int CutPiecesLeaderIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int WeldsEnabled
		{
			get;
			set;
		}

		[XmlElement()]
		public int WeldsUseIsoPlane
		{
			get;
			set;
		}

		[XmlElement()]
		public int WeldsNumberingIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int WeldsShopEnclosureIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int WeldsFieldEnclosureIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int WeldsLeaderIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int ControlValveUseIsoPlane
		{
			get;
			set;
		}

		[XmlElement()]
		public int ControlValveIndex
		{
			get;
			set;
		}

		[XmlElement()]
		public int NoncontrolValveUseIsoPlane
		{
			get;
			set;
		}

		[XmlElement()]
		public int NoncontrolValveIndex
		{
			get;
			set;
		}


	}

	/// <summary>
	/// One dimension type with its anchor points listed under it as AnchorPoint items.
	/// </summary>
	public class IsoDimensionTypeInfo
	{
		public IsoDimensionTypeInfo()
		{
			m_anchorPoints = new Collection<IsoAnchorPointInfo>();
		}

		/// <summary>
		/// Not set in the constructor, so it starts at the enum's zero value.
		/// </summary>
		[XmlAttribute()]
		public IsoSettingsInteractor.DimensionTypeUI Type
		{
			get;
			set;
		}

		[XmlArrayItem("AnchorPoint")]
		public Collection<IsoAnchorPointInfo> AnchorPoints
		{
			get
			{
				return m_anchorPoints;
			}
		}

		private Collection<IsoAnchorPointInfo> m_anchorPoints;
	}

	public class IsoAnchorPointInfo
	{
		public IsoAnchorPointInfo()
		{
			// These defaults apply to any AnchorPoint missing either attribute; enum values are
			// written by member name.
			ComponentType = IsoSettingsInteractor.DimensionComponentsUI.BOM;
			EndPointType = IsoSettingsInteractor.DimensionOptionsUI.CenterLine;
		}

		[XmlAttribute()]
		public IsoSettingsInteractor.DimensionComponentsUI ComponentType
		{
			get;
			set;
		}

		[XmlAttribute()]
		public IsoSettingsInteractor.DimensionOptionsUI EndPointType
		{
			get;
			set;
		}
	}
}
