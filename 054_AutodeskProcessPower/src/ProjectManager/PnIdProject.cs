/*
 * Extends the base project with P&ID behavior: CreateProject builds a new project from a template
 * by copying the template's settings XML, symbol-and-style drawing, substitution palettes and
 * images into the new folder, then initializing and saving it. Drawing options such as gap, gap
 * width, standoff distance, inline connection and vertex grips are stored as attributes on a
 * GeneralSettings element of the project XML. Four of them are cached in nullable fields, and
 * ResetCachedValues clears those caches on initialization, load, discard and save, so the next
 * read goes back to the XML. Tag formats are read from and written to a dictionary inside the
 * symbol-and-style drawing, and last-used class names are kept per user in the registry. Override
 * hooks tie the project into data links events, acquisition audits, metadata collection and
 * setting-file sync.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Data;
using System.Xml;
using System.ComponentModel;
using AcAp=Autodesk.AutoCAD.ApplicationServices.Application ;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ObjectProperties;
using Autodesk.ProcessPower.TagFormats;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManager
{
	public partial class PnIdProject: Project
	{
		/// <summary>
		/// Raised by NotifyCurrentStyleChanged; PainterStyleModified below is raised by
		/// NotifyPainterStyleModified.
		/// </summary>
		public event CurrentPainterStyleChangedEventHandler CurrentPainterStyleChanged;
		public event PainterStyleModifiedEventHandler PainterStyleModified;

         /// <summary>
         /// Name of the painter color settings table and its column names; rows of this table are
         /// added to the metadata gathered in CollectCustomMetadataRowIds.
         /// </summary>
         public const string ColorSettingsTable = "PnPPainterColorSettings";
         public const string StyleNameColumn = "StyleName";
         public const string ColorByColumn = "ColorBy";
         public const string DescriptionColumn = "StyleDecription";
         public const string PropertyTableNameColumn = "PropertyTableName";

		/// <summary>
		/// notify PipeSpecs modified and send the operation type.
		/// </summary>
		/// <param name="operation">the type of operation</param>
		public void NotifyPipeSpecsModified (PipeSpecsOperation operation)
		{
			PipeSpecsEventArgs pipeSpecsEventArgs = new PipeSpecsEventArgs(operation);
			this.RaisePipeSpecsModifiedEvent(pipeSpecsEventArgs);
		}

		/// <summary>
		/// notify painter style selection is changed and send the new current style.
		/// </summary>
		/// <param name="strCurrentStyle">the new current Style</param>
		public void NotifyCurrentStyleChanged (string strCurrentStyle)
		{
			// The event is raised even when strCurrentStyle is null or empty; the only case that
			// skips it is having no subscribers.
			PainterStyleEventArgs painterStyleEventArgs = new PainterStyleEventArgs(strCurrentStyle);
			if (this.CurrentPainterStyleChanged != null)
			{
				this.CurrentPainterStyleChanged.Invoke(this, painterStyleEventArgs);
			}
		}

		/// <summary>
		/// Notify painter style table is modified and send the operation type.
		/// </summary>
		/// <param name="operation">the type of operation</param>
		public void NotifyPainterStyleModified(PainterStyleOperation operation, string strStyleName)
		{
			// A None operation or an empty style name is dropped silently, so subscribers never
			// receive a modification event without a style name.
			if (operation == PainterStyleOperation.None || String.IsNullOrEmpty(strStyleName))
				return;

			PainterStyleEventArgs painterStyleEventArgs = new PainterStyleEventArgs(operation, strStyleName);
			if (this.PainterStyleModified != null)
			{
				this.PainterStyleModified.Invoke(this, painterStyleEventArgs);
			}
		}

		/// <summary>
		/// Notifies project SpecDriven state has been changed.
		/// </summary>
		/// <param name="bIsSpecDrivenOn">true if Spec Drivencheck mark is turned on.</param>
		public void NotifySpecDrivenPnIdProjectTypeChanged(bool bIsSpecDrivenOn)
		{
			SpecDrivenPnIdProjectTypeEventArgs args = new SpecDrivenPnIdProjectTypeEventArgs(bIsSpecDrivenOn);
			this.RaiseSpecDrivenPnIdProjectTypeChangedEvent(args);
		}

		

		/// <summary>
		/// Builds a new project from settings.Template, which is cast to PnIdProject. It returns
		/// the project only when InitializeNewContent and the final Save both succeed. A null
		/// return can still leave copied files in the new folder, and exceptions not caught inside
		/// are rethrown to the caller.
		/// </summary>
		public static PnIdProject CreateProject(CreateProjectSettings settings)
		{
			string name     = settings.Name;
			string descr    = settings.Description;
			string projFolder = settings.ProjectFolder;
			string dwgFolder  = settings.DrawingFolder;
			PnPDatabaseLink dl = settings.DatabaseLink;
			PnIdProject template = settings.Template as PnIdProject;

            // All source paths come from the template; the tool palette directory is only
            // referenced by the new project, not copied.
            string symbolFile = template.SymbolAndStyleCacheFile;
            string projSettingFile = template.ProjectXmlFile;
            string toolCatalog = template.ToolPaletteDirectory + "\\" + "AcPpAssetToolCatalog.atc";
            // The data cache file always sits in the new project folder under a fixed name,
            // whatever the template uses.
            string dataCacheFile = System.IO.Path.Combine(projFolder, "ProcessPower.dcf");
			string substitutionPaletteFile = template.SubstitutionPalettesFile;

			try
			{
				// An existing cache file is deleted unless the owning plant project already lists
				// a data links manager for that exact path; with no owner it is always deleted.
				if (System.IO.File.Exists(dataCacheFile))
				{
					if ((settings.Owner == null) || (!settings.Owner.DataLinksManagers.Contains(dataCacheFile)))
						System.IO.File.Delete(dataCacheFile);
				}

				string sFile = System.IO.Path.GetFileName(projSettingFile);
				string projSetting = System.IO.Path.Combine(projFolder, sFile);
				// Overwrites any settings file with the same name that is already in the new
				// folder.
				System.IO.File.Copy(projSettingFile, projSetting, true);

                string projSettingDestination = projSetting; // Added so that projFolder/ProcessPower.xml doesn't end up with corrupt data written to it when prior exception is thrown

                sFile = "projSymbolStyle.dwg";  //hard code here instead of using the file name in the new style project
				projSetting = System.IO.Path.Combine(projFolder, sFile);
				// From here on symbolFile names the copy, so the new project points at its own
				// drawing rather than the template's.
				System.IO.File.Copy(symbolFile, projSetting, true);
                symbolFile = projSetting;

				PnIdProject projData = new PnIdProject();
                projData.OwnerPlantProject = settings.Owner;
                // A false result or any exception while reading the copied XML makes CreateProject
                // return null; the files already copied stay where they are.
                try
                {
                    if (!projData.InitializeNewContent(projSettingDestination))
                    {
                        return null;
                    }
                }
                catch (System.Exception)
                {
                    return null;
                }

				projData.ProjectDirectory = projFolder;
				projData.SymbolAndStyleCacheFile = symbolFile;
				projData.ProjectDwgDirectory = dwgFolder;
				projData.ToolPaletteDirectory = template.ToolPaletteDirectory;
                projData.DataCacheFile = dataCacheFile; 

                // Runs only after the directories and cache file are set, so the common setup
                // works against the new locations.
                Project.CreateCommonProject(projFolder, projData, dl, template);

                projData.ProjectName = name;
                projData.ProjectDescription = descr;
                projData.PnidStandard = template.PnidStandard;

                // Palette and image copying is best effort: any exception ends it quietly, and the
                // project may be created without palettes or with only some of the images.
                if (System.IO.File.Exists(substitutionPaletteFile))
                {
                    try
                    {
                        string substitutionPaletteDestinationFile = projData.ProjectDirectory + "\\" + "SubstitutionPalettes.xml";
						System.IO.File.Copy(substitutionPaletteFile, substitutionPaletteDestinationFile, true);
						projData.SubstitutionPalettesFile = substitutionPaletteDestinationFile;

						// now also copy the Images folder to the new project, all images should reside in the same directory
						// as the substitutionpalette file
						string imageFolder = template.ProjectDirectory + "\\" + "Images";
						if(System.IO.Directory.Exists(imageFolder))
						{
							string imageDestinationFolder = projData.ProjectDirectory + "\\" + "Images";
							if(!System.IO.Directory.Exists(imageDestinationFolder))
								System.IO.Directory.CreateDirectory(imageDestinationFolder);

																
							DirectoryInfo src = new DirectoryInfo(imageFolder);
							DirectoryInfo dest = new DirectoryInfo(imageDestinationFolder);
							// Only files directly inside Images are copied, not subfolders, and
							// files of the same name in the destination are overwritten.
							foreach (FileInfo fi in src.GetFiles())
							{
								fi.CopyTo(System.IO.Path.Combine(dest.ToString(), fi.Name), true);
							}
						}

                    }
                    catch (System.Exception)
                    {
					}
                }
				// load the defaults so as to have a list to display in pid manager
				// load PID column order once
				projData.LoadDefaultColumnOrder();
				// Applies only to a mixed-metric owner whose standard is neither ePIP_Imperial nor
				// eISA_Imperial. In that case, size picklists set to PIPE_SIZES (compared ignoring
				// case) are switched to PIPE_SIZES_IMPERIAL. A column whose picklist names any
				// other list is left unchanged.
				if (settings.Owner != null && settings.Owner.MixedMetric)
				{
					if (projData.PnidStandard != PnidStandard.ePIP_Imperial)
					{
						if (projData.PnidStandard != PnidStandard.eISA_Imperial)
						{
							// CQ 1031016: For metric projects, set the picklist attribute on size columns to PipeSizesImperial
							try
							{
								PnPDatabase database = projData.DataLinksManager.GetPnPDatabase();
								// Every table that has Size or Size2 is checked, and then
								// NominalSize on PipeLineGroup; the first failure stops the rest
								// and is ignored.
								foreach (PnPTable table in database.Tables)
								{
									if (table.Columns.Contains(Size_Column) && string.Compare(table.GetColumnAttribute(Size_Column, colAtt_PICKLISTNAME),PIPE_SIZES,StringComparison.OrdinalIgnoreCase) == 0)
										table.SetColumnAttribute(Size_Column, colAtt_PICKLISTNAME, PIPE_SIZES_IMPERIAL);
									if (table.Columns.Contains(Size2_Column) && string.Compare(table.GetColumnAttribute(Size2_Column, colAtt_PICKLISTNAME),PIPE_SIZES,StringComparison.OrdinalIgnoreCase) == 0)
										table.SetColumnAttribute(Size2_Column, colAtt_PICKLISTNAME, PIPE_SIZES_IMPERIAL);
								}
								if (database.Tables.Contains(PipeLineGroup))
								{
									PnPTable tableGroup = database.Tables[PipeLineGroup];
									if (tableGroup.Columns.Contains(NominalSize_Column) && string.Compare(tableGroup.GetColumnAttribute(NominalSize_Column, colAtt_PICKLISTNAME),PIPE_SIZES,StringComparison.OrdinalIgnoreCase) == 0)
										tableGroup.SetColumnAttribute(NominalSize_Column, colAtt_PICKLISTNAME, PIPE_SIZES_IMPERIAL);
								}
							}
							catch
							{
							}
						}
					}
				}
						

				// Painter style data is copied last, right before Save, which also clears the
				// cached settings.
				projData.CopyPainterStyleSchemeData(template);

				return projData.Save() ? projData : null;
			}
			catch (System.Exception)
			{
				throw;
			}

		}


		/// <summary>
		/// Lazily filled caches of GeneralSettings attributes, where null means read the XML on
		/// next access. The new modifier hides same-named base members, so base class code works
		/// with its own fields, not these.
		/// </summary>
		new private bool?      m_nbGapLoop = null;
		new private double?    m_ndblGapWidth = null ;
		new private double? m_ndblStandOffDistance =null ;
		new private bool? m_nbMaintainInline  =null ;
   
		new private bool?      isSpecDrivenProject;
        private bool m_picklistColorEventsSubscribed = false;
        

        /// <summary>
        /// Clears only the four nullable caches; the vertex grip cache and isSpecDrivenProject are
        /// left as they are.
        /// </summary>
        private void ResetCachedValues()
		{
			m_nbGapLoop = null;
			m_ndblGapWidth = null;
			m_ndblStandOffDistance = null;
			m_nbMaintainInline = null;
		}


        public const string DICTIONARY_TAGFORMAT = "PNP_TAGFORMAT"; // Named Object Dictionary under "PNP_TAGFORMAT" dictionary holds tag format
        public const string DICTIONARY_GRAPHICALSTYLES = "PNP_STYLES"; // Named Object Dictionary under "PNP_STYLES" dictionary holds graphical style
        public const string DICTIONARY_ANNOTATIONSTYLES = "PNP_ANNOTATIONSTYLES"; // Named Object Dictionary under "PNP_ANNOTATIONSTYLES" dictionary holds annotation style


		/// <summary>
		/// Attribute names on the GeneralSettings element of the project XML, used by the setting
		/// properties below.
		/// </summary>
		public const string sGeneralSettingGap = "gap";
		public const string sGeneralSettingGapWidth = "gapWidth";
		public const string sGeneralSettingGapSymbolName = "gapSymbolName";
		public const string sGeneralSettingStandOffDistance = "standoffDistance";
		public const string sGeneralSettingMaintainInlineConnection = "maintainInline";
		public const string sGeneralSettingVGripsIndex = "vertexGrip";
		public const string sGeneralSettingWorkHistoryPromptType = "workHistory";
		public const string sGeneralSettingAnnotationOffsetDistance = "annotationOffsetDistance";

        /// <summary>
        /// Static names and texts for the built-in off-spec and color-by styles. The display names
        /// and descriptions come from localized resources, while the style name and the in-spec and
        /// off-spec values come from other members.
        /// </summary>
        public static String OffSpecPipingStyleName
        {
            get
            {
                return EN_OffSpecPipingStyleName;
            }
        }

		public static String OffSpecPipingStyleDisplayName
		{
			get
			{
				return Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_OFF_SPEC_PIPING_STYLE_NAME;
			}
		}

		public static String OffSpecPipingStyleDespription
		{
			get
			{
				return Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_OFF_SPEC_PIPING_STYLE_DESCRIPTION;
			}
		}

        public static String ColorBySizeStyleDescription
        {
            get
            {
                return Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_DEFAULTSTYLEDESCRIPTIONSIZE;
            }
        }

        public static String ColorByServiceStyleDescription
        {
            get
            {
                return Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_DEFAULTSTYLEDESCRIPTIONSERVICE;
            }
        }

        public static String OffSpecPipingStyleInSpec
        {
            get
            {
                return In_Spec;
            }
        }

        public static String OffSpecPipingStyleOffSpec
        {
            get
            {
                return Off_Spec;
            }
        }

        public static String OffSpecPipingStyleColorBy
        {
            get
            {
                return Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_OFF_SPEC_PIPING_COLOR_BY;
            }
        }

		/// <summary>
		/// Stored inverted: the setter writes "false" for true and "true" for false, and the getter
		/// returns true for any stored text other than "true" (ignoring case). So setting true
		/// writes "false", which reads back as true, and an unexpected value such as "0" also reads
		/// as true. A missing element or attribute gives false without filling the cache.
		/// </summary>
		public bool GapLoop
		{
			get
			{  
   				// Before the project is loaded the getter ignores the cache and returns false.
   				if(!Isloaded()) return false ;
				bool bRet = false;
				if (m_nbGapLoop != null)
				{
					bRet = (bool)m_nbGapLoop;
				}
				else
				{
					// The // XPath finds the first GeneralSettings element anywhere in the
					// document, not only a direct child of the root.
					XmlNode nodeApp = DocumentElement.SelectSingleNode("//GeneralSettings");
					if (nodeApp == null||nodeApp.Attributes == null)
						return false;
					
					XmlNode  node=nodeApp.Attributes.GetNamedItem(sGeneralSettingGap);
					if (node != null)
					{
						if (string.Compare(node.Value.ToLower(), "true", StringComparison.Ordinal) !=0)
						{
							bRet=true;
						}
						else
						{
							bRet=false;
						}
						m_nbGapLoop=bRet;
					}
				}            

				return bRet;
			}
			set
			{
				// The cache takes the new value even when the project is not loaded, in which case
				// nothing reaches the XML; a later load clears that cache again.
				m_nbGapLoop= value;
				if(!Isloaded()) return   ;
                XmlElement docElement = DocumentElement;
                XmlElement eleXML = (XmlElement)docElement.SelectSingleNode("//GeneralSettings");

                // A missing GeneralSettings element is created and appended to the root, so a
                // loaded setter always leaves the attribute in the XML.
                if (eleXML == null)
                {
                    eleXML = CreateElement("GeneralSettings");

                    docElement.AppendChild(eleXML);
                }

                if (eleXML != null)
                    (eleXML as XmlElement).SetAttribute(sGeneralSettingGap, value ? "false" : "true");
			}
		}
		/// <summary>
		/// A stored value that fails to parse reads as 0, and that 0 is cached. A missing attribute
		/// also reads as 0 but is not cached, so the XML is searched again on the next read.
		/// </summary>
		public double GapWidth
		{
			get
			{
				if(!Isloaded()) return 0;

				double dRet=0.0;
				if(m_ndblGapWidth!=null)
				{
					dRet=(double)m_ndblGapWidth;
				}
				else
				{
					XmlNode nodeApp = DocumentElement.SelectSingleNode("//GeneralSettings");
					if (nodeApp == null||nodeApp.Attributes == null)
						return 0;
					XmlNode  node=nodeApp.Attributes.GetNamedItem(sGeneralSettingGapWidth);
					if (node != null)
					{
						double.TryParse(node.Value, out dRet);
						m_ndblGapWidth=dRet;
					}
				}    
			
				return dRet;
			}
			set
			{
				m_ndblGapWidth=value;
				if(!Isloaded()) return   ;
                
                XmlElement docElement = DocumentElement;
                XmlElement eleXML=(XmlElement)docElement.SelectSingleNode("//GeneralSettings");

				if( eleXML == null ) 
				{
 				    eleXML = CreateElement("GeneralSettings");
 
					docElement.AppendChild ( eleXML  ) ;

				}

				if(eleXML!=null) 
					(eleXML as XmlElement).SetAttribute(sGeneralSettingGapWidth,value.ToString());			
			
			}
		}
		/// <summary>
		/// Unlike the other settings this one is not cached: every read searches the XML, returning
		/// an empty string when unloaded or when the attribute is absent.
		/// </summary>
		public string GapSymbolName
		{
			get
			{
				string strRet=string.Empty;
				if(!Isloaded()) return strRet;
				

				XmlNode nodeApp = DocumentElement.SelectSingleNode("//GeneralSettings");
				if (nodeApp == null||nodeApp.Attributes == null)
					return strRet;
				XmlNode  node=nodeApp.Attributes.GetNamedItem(sGeneralSettingGapSymbolName);
				if (node != null)
				{
					strRet=node.Value;
				}
				
				return strRet;
			}
			set
			{
				if(!Isloaded()) return   ;
				
                XmlElement docElement = DocumentElement;
                XmlElement eleXML=(XmlElement)docElement.SelectSingleNode("//GeneralSettings");

				if( eleXML == null ) 
				{
					eleXML = CreateElement("GeneralSettings");

					docElement.AppendChild ( eleXML  ) ;

				}

				if(eleXML!=null) 
					(eleXML as XmlElement).SetAttribute(sGeneralSettingGapSymbolName,value.ToString());			
			
			}
		}

		/// <summary>
		/// Same pattern as GapWidth: the setter caches the value and writes it as text, and the
		/// getter parses it back, giving 0 for a missing or unreadable value.
		/// </summary>
		public double StandOffDistance
		{
			get
			{
				if(!Isloaded()) return 0;

				double dRet=0.0;
				if(m_ndblStandOffDistance!=null)
				{
					dRet=(double)m_ndblStandOffDistance;
				}
				else
				{
					XmlNode nodeApp = DocumentElement.SelectSingleNode("//GeneralSettings");
					if (nodeApp == null||nodeApp.Attributes == null)
						return 0;
					XmlNode  node=nodeApp.Attributes.GetNamedItem(sGeneralSettingStandOffDistance);
					if (node != null)
					{
						double.TryParse(node.Value, out dRet);
						m_ndblStandOffDistance=dRet;
					}
				}    
			
				return dRet;
			}
			set
			{
				m_ndblStandOffDistance=value;
				if(!Isloaded()) return ;

                XmlElement docElement = DocumentElement;
                XmlElement eleXML = (XmlElement)docElement.SelectSingleNode("//GeneralSettings");
				
				if( eleXML == null ) 
				{

 				    eleXML = CreateElement("GeneralSettings");

					docElement.AppendChild ( eleXML  ) ;

				}

				if(eleXML!=null) 
				  (eleXML as XmlElement).SetAttribute( sGeneralSettingStandOffDistance,value.ToString());
			}
		}
		/// <summary>
		/// Stored with value.ToString(), so true is written as "True". The getter lowercases before
		/// comparing, so "True" reads back as true, and any text other than true in some casing
		/// reads as false.
		/// </summary>
		public bool MaintainInlineConnection
		{
			get
			{
				if(!Isloaded()) return  false ;
				bool bRet=false;
				if(m_nbMaintainInline!=null)
				{
					bRet=(bool)m_nbMaintainInline;
				}
				else
				{
					XmlNode nodeApp = DocumentElement.SelectSingleNode("//GeneralSettings");
					if (nodeApp == null||nodeApp.Attributes == null)
						return false;
					XmlNode  node=nodeApp.Attributes.GetNamedItem(sGeneralSettingMaintainInlineConnection);
					if (node != null)
					{
						if (string.Compare(node.Value.ToLower(), "true", StringComparison.Ordinal) == 0)
						{
							bRet=true;
						}
						else
						{
							bRet=false;
						}
						m_nbMaintainInline=bRet;
					}
				}    
			
				return bRet;
			}
			set
			{
				m_nbMaintainInline=value;
				if(!Isloaded()) return   ;

                XmlElement docElement = DocumentElement;
                XmlElement eleXML = (XmlElement)docElement.SelectSingleNode("//GeneralSettings");
				if( eleXML == null ) 
				{

 				    eleXML = CreateElement("GeneralSettings");

					docElement.AppendChild ( eleXML  ) ;

				}

				if(eleXML!=null) 
					(eleXML as XmlElement).SetAttribute(sGeneralSettingMaintainInlineConnection,value.ToString());			
			
			}
		}
		/// <summary>
		/// The getter maps stored "1" to 1 and "2" to 2, and anything else, including an empty
		/// value, to 0; that result is cached in m_nVGripsIndex. A missing attribute returns 0
		/// without caching.
		/// </summary>
		public int VGripsIndex
		{
			get
			{
				if(!Isloaded()) return 0;

				int nRet=0;

				if (m_nVGripsIndex >= 0)  //-1 means read db for cached value
				{
					return m_nVGripsIndex;
				}

				XmlNode nodeApp = DocumentElement.SelectSingleNode("//GeneralSettings");
				if (nodeApp == null||nodeApp.Attributes == null)
					return 0;
			
				if(nodeApp==null ||nodeApp.Attributes==null) return 0;
				XmlNode  node=nodeApp.Attributes.GetNamedItem(sGeneralSettingVGripsIndex);
				if(node==null) return 0;

				string strValue=node.Value;

				if(!string.IsNullOrEmpty(strValue))
				{
					if (string.Compare(strValue.ToLower(), "1", StringComparison.Ordinal) == 0)
					{
						nRet=1;
					}
					else if(string.Compare(strValue.ToLower(), "2", StringComparison.Ordinal) == 0)
					{
						nRet=2;
					}
				}
				
				m_nVGripsIndex=nRet;

				return nRet;
			}
			set
			{
				// Values outside 0 to 2 are ignored completely: neither the cache nor the XML
				// changes.
				if(value>=0&&value<=2)
				{
					m_nVGripsIndex=value;
				}   
				else
				{
					return   ;
				}


				if(!Isloaded()) return   ;

                XmlElement docElement = DocumentElement;
                XmlElement eleXML = (XmlElement)docElement.SelectSingleNode("//GeneralSettings");
				if( eleXML == null ) 
				{
 					eleXML = CreateElement("GeneralSettings");

					docElement.AppendChild ( eleXML  ) ;

				}

				if(eleXML!=null) 
					(eleXML as XmlElement).SetAttribute(sGeneralSettingVGripsIndex,value.ToString());			
			
			}
		}


		#region cached values 

		/// <summary>
		/// Reads the class name last chosen for a class type from a per-user registry location
		/// named by sRegUserFixedProfile. Content and classification fall back to "Primary" when
		/// the value is missing, and the other known types fall back to empty. Unknown types and
		/// registry exceptions give an empty string. Registry.GetValue returns null when the key
		/// itself does not exist, and that null is passed through.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false) ]
		public static string GetLastUsedClassName(ClassType type) 
		{
            string strRegName = string.Empty;
            string strDefaultClass = string.Empty;
            if (type == ClassType.eContent)
            {
                strRegName = "LineLastUsedClassName";
                strDefaultClass = "Primary";
            }
            else if (type == ClassType.eAsset)
            {
                strRegName = "AssetLastUsedClassName";
            }
            else if (type == ClassType.eClassification)
            {
                strRegName = "ClassificationLastUsedClassName";
                strDefaultClass = "Primary";
            }
            else if (type == ClassType.eHandValve)
            {
                strRegName = "HandValveLastUsedClassName";
            }
            else if (type == ClassType.eActuator)
            {
                strRegName = "ActuatorLastUsedClassName";
            }
            else
            {
                return string.Empty;
            }

            try
            {
                return (string)Microsoft.Win32.Registry.GetValue(sRegUserFixedProfile, strRegName, strDefaultClass);
            }
            catch
            {
            }
			
			return string.Empty;
		}

		/// <summary>
		/// Writes the registry values that GetLastUsedClassName reads; returns false for an
		/// unrecognized type or when the registry write throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false) ]
		public static bool SetLastUsedClassName(ClassType type,string sClassName) 
		{
			string strRegName=string.Empty ;
			if (type == ClassType.eContent)
		
				strRegName="LineLastUsedClassName";
				else if(type==ClassType.eAsset)
				strRegName="AssetLastUsedClassName";
				else if(type==ClassType.eClassification)
				strRegName="ClassificationLastUsedClassName";
				else if(type==ClassType.eHandValve)
				strRegName="HandValveLastUsedClassName";
				else if(type==ClassType.eActuator)
				strRegName="ActuatorLastUsedClassName";
				else
				{
					return false;
				}
			try
			{
			
				Microsoft.Win32.Registry.SetValue(sRegUserFixedProfile, strRegName, sClassName);
				return true;
			}
			catch(System.Exception )
			{
				return false;
			}
		
		}

		//-----------------------------------------------------------
        public override String ProjectStandardAsString
        {
            get
            {
                // Gives the enum member name, such as ePIP_Imperial, rather than the string kept
                // in the project property.
                return PnidStandard.ToString();
            }
        }
		/// <summary>
		/// Property to retrieve or set the Project standard.
		/// This is the underlying Project Standard and is uneffected by the Project SpecDriven flag.
		/// </summary>
		public virtual PnidStandard PnidStandard
		{
			get
			{
				if (!Isloaded())
				{
					return PnidStandard.eUnknown;
				}

				// Read from the project property under GENERALCATEGORY and PROJECTSTANDARDCOLUMN
				// and converted to the enum by GetStandardTypeEnumFromString.
				ProjectProperty pp = new ProjectProperty(GENERALCATEGORY, PROJECTSTANDARDCOLUMN);
                string strValue = GetProjectPropertyValue(pp);
                    
                return GetStandardTypeEnumFromString(strValue);

			}
			set
			{
				// Writes are skipped without error when the project is not loaded or
				// ValidateStandardType rejects the value.
				if ((Isloaded() && ValidateStandardType(value)))
				{
					string strValue = GetStandardTypeStringFromEnum(value);
					ProjectProperty pp = new ProjectProperty(GENERALCATEGORY, PROJECTSTANDARDCOLUMN);
					SetProjectPropertyValue(pp, strValue);
				}
			}
		}



		/// <summary>
		/// Always returns null in this class; tag formats are read through GetAllTagFormats and
		/// GetTagFormat instead.
		/// </summary>
		public override System.Collections.Specialized.StringCollection GetTagFormats(string strClassName, bool bIncludeInherited)
		{
			return null;
		}

		/// <summary>
		/// Collects every tag format in the symbol-and-style drawing into a case-insensitive
		/// dictionary keyed by entry name, each value holding the class name and the format string.
		/// With no drawing it returns an empty dictionary. An AutoCAD runtime exception while
		/// walking the dictionaries ends the scan and returns whatever was gathered before it.
		/// </summary>
		public override Dictionary<string, Tuple<string, string>> GetAllTagFormats()
		{
			Dictionary<string, Tuple<string, string>> tagFormats = new Dictionary<string, Tuple<string, string>>(StringComparer.CurrentCultureIgnoreCase);

			Database database = this.SymbolAndStyleDwg;
			if (database == null)
				return tagFormats;

			try
			{
				using (Transaction trans = database.TransactionManager.StartOpenCloseTransaction())
				{
					// The lookup path is the named objects dictionary, then Autodesk_PNP, then the
					// PNP_TAGFORMAT dictionary.
					DBDictionary nod = (DBDictionary)trans.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);

					DBDictionary pnpNod = (DBDictionary)trans.GetObject(nod.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary tagFormatDict = (DBDictionary)trans.GetObject(pnpNod.GetAt(DICTIONARY_TAGFORMAT), OpenMode.ForRead);

					// Iterate through each tag format in the tag format dictionary
					// and save the tag data
					foreach (DBDictionaryEntry entry in tagFormatDict)
					{
						string strKey = entry.Key;
						ObjectId id = entry.Value;
						// Null entries and entries that are not TagFormat objects are skipped
						// rather than added.
						if (id != ObjectId.Null)
						{
							TagFormat tagFormat = trans.GetObject(id, OpenMode.ForRead) as TagFormat;
							if (tagFormat != null)
							{
								tagFormats[strKey] = new Tuple<string, string>(tagFormat.ClassName, tagFormat.FormatString);
							}
						}
					}
					trans.Commit();
				}
			}
			catch (Autodesk.AutoCAD.Runtime.Exception)
			{
			}
			return tagFormats;
		}


		/// <summary>
		/// Retrieves the value assiciated with the specified tag format from the 
		/// decimal tag format dictionary within the drawing.
		/// The boolean return value indicates whether a tag format for the specified
		/// decimal object type exists.
		/// An empty string is returned if no format has been specified for the object type.
		///
		/// This is a case insensitive operation
		/// </summary>
		public override bool GetTagFormat (string strName, out string strValue, out string strBaseClass)
		{
			// Outputs start as empty strings, so callers see empty values on every false return.
			strValue = "";
			strBaseClass = "";
			Database db = this.SymbolAndStyleDwg;
			if (db == null)
				return false;

			try
			{
				bool bHasFormat = false;
				using (Transaction trans = db.TransactionManager.StartOpenCloseTransaction())
				{
					DBDictionary nod =
						(DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);

					DBDictionary pnpNod = (DBDictionary)trans.GetObject(nod.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary tagFormatDict = (DBDictionary)trans.GetObject(pnpNod.GetAt(DICTIONARY_TAGFORMAT), OpenMode.ForRead);

					ObjectId id = tagFormatDict.GetAt(strName); ;

					if (id != ObjectId.Null)
					{
						TagFormat tagFormat = trans.GetObject(id, OpenMode.ForRead) as TagFormat;
						if (tagFormat != null)
						{
							strValue = tagFormat.FormatString;
							strBaseClass = tagFormat.ClassName;
							bHasFormat = true;
						}
					}
					trans.Commit();
				}
				return bHasFormat;
			}
			catch (Autodesk.AutoCAD.Runtime.Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Posts a tag format under strName into the symbol-and-style drawing. The working database
		/// is switched to that drawing while the TagFormat is posted and restored in finally on
		/// every path. With bCommit the drawing is saved over its own file in the current DWG
		/// format, and any exception, including one from the save, returns false.
		/// </summary>
		public override bool SetTagFormat(string strName, string strValue, string strClassName, bool bCommit)
		{
			Database dbSymbolAndStyleDwg = this.SymbolAndStyleDwg;
			if (dbSymbolAndStyleDwg == null)
				return false;

			Database oldDb = HostApplicationServices.WorkingDatabase;

			try
			{
				HostApplicationServices.WorkingDatabase = dbSymbolAndStyleDwg;
				using (TagFormat tagFormat = new TagFormat())
				{
					tagFormat.FormatString = strValue;
					tagFormat.ClassName = strClassName;
					tagFormat.PostTagFormatToDb(strName);
				}

				if (bCommit)
				{
					dbSymbolAndStyleDwg.SaveAs(dbSymbolAndStyleDwg.Filename, DwgVersion.Current);
				}
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				HostApplicationServices.WorkingDatabase = oldDb;
			}
		}

		#endregion cached values 


        #region Event handers for project
        public override void InitializeWithDataLinksManager(DataLinksManager dlm)
        {
            // Picklist color handlers are removed and caches cleared before the base attaches the
            // new manager; drawing events and the P&ID conflict resolver are then set on that
            // manager.
            RemovePicklistColorEventsHandler();
            ResetCachedValues();
            base.InitializeWithDataLinksManager(dlm);
            base.DataLinksManager.DrawingEventOccurred += new DrawingEventHandler(this.DataLinksManager_DrawingEventOccurred);
            base.DataLinksManager.ConflictResolver = new PnIdDrawingMergeConflictResolver(this);
        }

        protected override bool LoadContent(bool bFullload)
		{
            // Caches are cleared first so values read from earlier content are not reused after
            // the load.
            ResetCachedValues();
			if ( base.LoadContent      ( bFullload ) )
			{

                using (new ProjectTimestampScope(this))
                {
                    // Drawing events, the conflict resolver and picklist color handlers are
                    // attached only on a full load and inside a ProjectTimestampScope; a failed
                    // base load returns false with nothing attached.
                    if (bFullload)
                    {
                        base.DataLinksManager.DrawingEventOccurred += new DrawingEventHandler(this.DataLinksManager_DrawingEventOccurred);
                        base.DataLinksManager.ConflictResolver = new PnIdDrawingMergeConflictResolver(this);

                         AddPicklistColorEventsHandler();
                    }
                }

				return true;
			}
			return false;
		}

        public override void DiscardChanges()
        {
            // Cached settings are dropped so the next read goes back to the XML.
            ResetCachedValues();
            base.DiscardChanges();
        }

		public override bool Save()
		{
            // Clearing the caches loses nothing, because every setter that ran while loaded has
            // already written its value to the XML.
            ResetCachedValues();
			return base.Save();
		}

        public override string GetFingerprintGuid(string sFile, string sTitle, ref bool bSameFileAlreadyExists, ref PnPSyncConflicts conflicts)
        {
            // Forwards to the overload with PnIdDataTitle as the data title.
            return GetFingerprintGuid(sFile, sTitle, PnIdDataTitle, ref bSameFileAlreadyExists, ref conflicts);
        }

     
        /// <summary>
        /// Runs the base audit first and returns its error if there is one; only then checks the
        /// acquisition mode column in the four P&amp;ID tables.
        /// </summary>
        protected override Project.CompressAuditError AuditAcquisition()
		{
			string[] tables = new string[]
			{
				"EngineeringItems",
				"NonEngineeringItems",
				"PipeLineGroup",
                "SignalLineGroup"
			};

			Project.CompressAuditError auditResult = base.AuditAcquisition();
			if (auditResult != Project.CompressAuditError.NoError)
				return auditResult;

			return base.AuditAcquisitionModeColumn(tables);
		}

        /// <summary>
        /// PnIdProject override so tables can add their own metadata at acq/sync/commit time
        /// NOTE: this function only works DURING acq/sync/commit
        /// </summary>
        /// <param name="rowid"></param>
        protected override void CollectCustomMetadataRowIds(PnPRowIdArray rowid)
        {
            // Base row ids are collected first, then rows from the file name format, painter
            // style, global style and color settings tables are appended to the same array.
            base.CollectCustomMetadataRowIds(rowid);

            this.CollectMetadataRowIds(FILENAMEFORMATTABLE, rowid);
            this.CollectMetadataRowIds(PainterStylesTable, rowid);
            this.CollectMetadataRowIds(GlobalStyleTable, rowid);
			this.CollectMetadataRowIds(ColorSettingsTable, rowid);
        }

        public override bool SupportRevisionClouds
        {
            get { return true; }
        }

	

		protected override void LoadDefaultColumnOrder()
		{
			// Parses the default column order from an embedded resource string; a parse failure
			// leaves ProjectClassPropertyOrder as it was, and the reader is closed either way.
			System.IO.TextReader reader = new System.IO.StringReader(Autodesk.ProcessPower.PnIdProjectParts.LocalResources.PnIdDefaultProjectColumnOrder);
			try
			{
				ProjectClassPropertyOrder = PnPDataGridColumnPersist.FromXmlTextReader(reader);
			}
			catch (System.Exception)
			{
			}
			finally
			{
				reader.Close();
			}
		}
        #endregion Event handers for project

		public override DataGridPersistNode GetDefaultPropertyOrder(string modeId, string node)
		{
			return base.GetDefaultPropertyOrder( modeId,  node);
		}

       
		/// <summary>
		/// P&amp;ID projects always report both an import/export section and a report section.
		/// </summary>
		public override bool ContainsImportExportSection()
		{
			return true;
		}

        public override bool ContainsReportSection()
        {
            return true;
        }

		public override void CollectChangedSettingFiles(ChangedFiles changes, CollectChangedSettingFilesSetting setting)
		{
			base.CollectChangedSettingFiles(changes, setting);

			try
			{
                // Report folders are added only when the PlantSyncReports system variable is
                // nonzero. Every file under ReportFiles and Reports is collected recursively with
                // the * pattern. Any exception, including one from reading the variable, is
                // swallowed, keeping what was collected before it.
                if (Convert.ToInt32(AcAp.GetSystemVariable("PlantSyncReports")) != 0)
                {
                    Dictionary<string, String> subdirectoryList = new Dictionary<string, string>();
                    subdirectoryList.Add("ReportFiles", "*");
                    subdirectoryList.Add("Reports", "*");

                    // Collect all files recursively
                    foreach (KeyValuePair<string, string> item in subdirectoryList)
                    {
                        CollectFilesRecursive(item.Key, item.Value, changes, setting);
                    }
                }
			}
			catch
			{
			}
		}

	}
}
