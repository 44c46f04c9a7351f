using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	public class OrthoProject : Project
	{

		static string[] tabs = new string[1] 
	{
		"PnPDwg2d_ViewConf",
	};

		static string TAGREGISTRYNAME = "PnPTagRegistry";

		public const string ORTHOCONFIGXML = "OrthoConfig.xml";
		public const string ORTHOBOMCONFIGXML = "OrthoBOMConfig.xml";
		public const string ORTHOBOMCONFIGMETRICXML = "OrthoBOMConfigMetric.xml";

		public const string ORTHOPROJECTTEMPLATESDIR = "OrthoProjectTemplates";

		public const string IMPERIAL = "Imperial";
		public const string METRIC = "Metric";

		public static readonly string[] CommonConfigFiles = new string[] { "OrthoSymbolStyles.dwg", "orthoTemp.dwt" };

#if !PARTS_AS_UTILITY
		public static OrthoProject CreateProject(CreateProjectSettings settings)
		{
			string projectName = settings.Name;
			string projectDescription = settings.Description;
			string projectFolder = settings.ProjectFolder;
			string drawingsFolder = settings.DrawingFolder;
			PnPDatabaseLink databaseLink = settings.DatabaseLink;
			OrthoProject template = (OrthoProject)settings.Template;
			string templateFileName = template.ProjectXmlFile;

			string dataCacheFile = Path.Combine(projectFolder, "Ortho.dcf");

			try
			{
				if (File.Exists(dataCacheFile) && ( (settings.Owner == null) || ( !settings.Owner.DataLinksManagers.Contains(dataCacheFile) ) ))
				{
					File.Delete(dataCacheFile);
				}

				//First, copy the project xml file from the template folder
				string fileName = Path.GetFileName(templateFileName);
				string projectFilePath = Path.Combine(projectFolder, fileName);
				File.Copy(templateFileName, projectFilePath, true);

				//We need to save this as a .dcfx for drawing selection
				string projectDCFXFilePath = projectFilePath;
				fileName = "Ortho.dcfx";
				projectFilePath = Path.Combine(projectFolder, fileName);

				OrthoProject prj = new OrthoProject();
				prj.OwnerPlantProject = settings.Owner;
				try
				{
					if (!prj.InitializeNewContent(projectDCFXFilePath))
						return null;
				}
				catch (Exception)
				{
					return null;
				}

				prj.ProjectDirectory = projectFolder;
				prj.ProjectDwgDirectory = drawingsFolder;
				prj.DataCacheFile = dataCacheFile;
				Project.CreateCommonProject(
					projectFolder,
					prj,
					databaseLink,
					template);

				prj.ProjectName = projectName;
				prj.ProjectDescription = projectDescription;
				prj.LoadDefaultColumnOrder();

				prj.CreateOrthoSchema();

				//Copy Sheet Definitions from template
				try
				{
					IDwgSheetDefs sheetDefs = prj.DwgSheetDefinitions;
					IDwgSheetDefs templateSheetDefs = template.DwgSheetDefinitions;
					if (sheetDefs != null && templateSheetDefs != null)
					{
						foreach (IDwgViewConfiguration templateViewConfig in templateSheetDefs.ViewConfigurations)
						{
						
							IDwgViewConfiguration viewConfig = Dwg2dDef.NewViewConfiguration(sheetDefs, templateViewConfig.ViewConfigurationName);

							viewConfig.Height              = templateViewConfig.Height;
							viewConfig.Width               = templateViewConfig.Width;
							viewConfig.Length              = templateViewConfig.Length;
							viewConfig.LowerLeft           = templateViewConfig.LowerLeft;
							viewConfig.Scale               = templateViewConfig.Scale;
							viewConfig.OrthoView           = templateViewConfig.OrthoView;
						}

						sheetDefs.AcceptChanges();
					}
				}
				catch
				{ }

				if (prj.Save())
				{
					return prj;
				}
			}
			catch (Exception)
			{
				throw;
			}
			return null;
		}

#endif

		public override string GetFingerprintGuid(string sFile, string sTitle, ref bool bSameFileAlreadyExists, ref PnPSyncConflicts conflicts)
		{
			return base.GetFingerprintGuid(sFile, sTitle, "Ortho", ref bSameFileAlreadyExists, ref conflicts);
		}


		public override CompressAuditError Audit(bool bAutoCheckin, bool bShowProgress)
		{
			int nRepairOcurred = 0;
			bool bCancel = false;

			if (DataLinksManager == null)
				return CompressAuditError.NULL;

			PnPDatabase db = DataLinksManager.GetPnPDatabase();
			if (db.HasChanges())
				return CompressAuditError.DatabaseChanges;

			PnPDatabaseMode oldMode = Mode;

			//At least 1 step will be executed so we can set this to success to begin
			CompressAuditError enumResult = CompressAuditError.NULL;
			try
			{
				enumResult = CompressAuditError.Failed;

				//We need to make the database read-write for this work otherwise we will hit errors while saving.
				Mode = PnPDatabaseMode.ReadWrite;

				enumResult = CompressAuditError.DuplicateRelationships;

				List<string> lstRelTables = new List<string>()
				{
					"PnPDwg2d_SheetDefToViewDefs",
					"PnPDwg2d_ViewDefToQuery",
					"PnPDwg2d_QueryTo3dDrawing",
					"PnPDwg2d_SheetDefToSettings"
				};
				
				List<string> lstEnsureCachedTbls = new List<string>(); 
				lstEnsureCachedTbls.Add("PnPDrawings");
				lstEnsureCachedTbls.Add("PnPDwg2d_ViewDef");
				lstEnsureCachedTbls.Add("PnPDwg2d_QueryByBox");
				lstEnsureCachedTbls.Add("PnPDwg2d_Moniker");
				lstEnsureCachedTbls.Add("PnPDwg2d_ViewConf");

				foreach (string strTblName in lstEnsureCachedTbls)
				{
					if (db.Tables.Contains(strTblName))
						db.Tables[strTblName].EnsureCached();
				}

				PnPRowIdArray idsToAccept = new PnPRowIdArray();

				//First repair valid relationships
				foreach (string str in lstRelTables)
				{
					try
					{
						bCancel = ValidateRelationshipTable(db, str, idsToAccept);
					}
					catch
					{
						//Something wrong happened with the relationship
						nRepairOcurred++;
					}

					if (bCancel)
						break;
				}

				if (idsToAccept.Count > 0)
					db.AcceptChanges();

				if (bCancel)
					return CompressAuditError.Cancelled;

				//Finally correct Sheetdefs (Drawings and ViewDefinitions)
				foreach (IDwgSheetDef sheet in DwgSheetDefinitions)
				{
					foreach (IDwgViewDef view in sheet.DwgViewDefs)
					{
						//Bizarrely, IDwgquery can be null here....
						IDwgQuery query = null;
						try
						{
							query = view.DwgQuery;
						}
						catch
						{
							//This will throw "Query Instance is Null"
						}

						if (query == null)
						{
							nRepairOcurred++;
							bCancel = InvalidViewAuditError(view.ViewName, sheet.DwgName);
						}
						else
						{
							ModelFile[] modelFiles = null;
							try
							{
								modelFiles = query.ModelFiles;
							}
							catch
							{
								//This will throw DUPLICATECOLUMN error
							}

							//There should be at least one actual drawing where to fetch entities
							if (modelFiles == null || modelFiles.Length == 0)
							{
								nRepairOcurred++;
								bCancel = InvalidViewAuditError(view.ViewName, sheet.DwgName);
							}
						}
					}

					if (bCancel)
						return CompressAuditError.Cancelled;
				}

				enumResult = CompressAuditError.NULL;

			}
            catch (System.Exception ex)
            {
                ProjectErrorOccurredEventArgs e = new ProjectErrorOccurredEventArgs(this, ex.Message, ex);
				FireErrorOccurred(e);
            }
            finally
			{
				Mode = oldMode;
			}

			if (nRepairOcurred != 0)
				return CompressAuditError.DuplicateRelationships;

			return enumResult;
		}

		protected bool ValidateRelationshipTable(PnPDatabase db, string name, PnPRowIdArray idsToAccept)
		{
			PnPRelationshipType type = db.RelationshipTypes[name];
			if (type == null)
				return false;

			if (type.RoleTypes.Count != 2)
				return false;

			PnPRelationship[] rels = type.Select();

			Dictionary<Tuple<int, int>, List<PnPRelationship>> groups = new Dictionary<Tuple<int, int>, List<PnPRelationship>>();
			foreach (PnPRelationship rel in rels)
			{
				int nRole1 = rel[type.RoleTypes[0]];
				int nRole2 = rel[type.RoleTypes[1]];

				Tuple<int, int> ids = new Tuple<int, int>(nRole1, nRole2);
				List<PnPRelationship> groupList = null;
				if (!groups.TryGetValue(ids, out groupList))
				{
					groupList = new List<PnPRelationship>();
					groups.Add(ids, groupList);
				}

				groupList.Add(rel);
			}

			if (groups.Count > 0)
			{
				int nRowsAffected = 0;
				try
				{
					type.NoticationsEnabled = false;
					foreach (KeyValuePair<Tuple<int, int>, List<PnPRelationship>> kvp in groups)
					{
						if (kvp.Key.Item1 <= 0 || kvp.Key.Item2 <= 0)
						{
							foreach (PnPRelationship rel in kvp.Value)
							{
								idsToAccept.AddLast(rel.RelationshipId);
								rel.Delete();
							}
							nRowsAffected += kvp.Value.Count;
						}
						else if (kvp.Value.Count > 1)
						{
							for (int i = 1; i < kvp.Value.Count; i++)
							{
								idsToAccept.AddLast(kvp.Value[i].RelationshipId);
								kvp.Value[i].Delete();
							}
							nRowsAffected += kvp.Value.Count - 1;
						}
					}
				}
				finally
				{
					type.NoticationsEnabled = true;
				}

				//Only fire if we actually fixed something
				if (nRowsAffected > 0)
				{
					PnPProjectAuditionEventArgs e = new PnPProjectAuditionEventArgs();
					e.State = PnPAuditState.Fix;
					e.Name = name;
					e.ObjectType = PnPAuditObjectType.Customized;
					e.RowsCount = nRowsAffected;

					e.CustomObjectValue = string.Format(LocalResources.IDS_AUDIT_DUPLICATED_RELATIONSHIPS, nRowsAffected, name);

					FireAuditEvent(e);

					return e.Cancel;
				}
			}

			return false;
		}

		protected bool InvalidViewAuditError(string viewName, string dwgName)
		{
			string strError = string.Format(LocalResources.IDS_AUDIT_INVALID_VIEW, viewName, dwgName);
			PnPProjectAuditionEventArgs e =  new PnPProjectAuditionEventArgs();
			e.ObjectType = PnPAuditObjectType.Customized;
			e.Name = viewName;
			e.CustomObjectValue = strError;
			e.State = PnPAuditState.Erase;

			FireAuditEvent(e);
			return e.Cancel;
		}


        

        public override void InitializeWithDataLinksManager(DataLinksManager dlm)
		{
			base.InitializeWithDataLinksManager(dlm);
            DataLinksManager.DrawingEventOccurred += DataLinksManager_DrawingEventOccurred;
		}

		protected override bool LoadContent(bool bFullload)
		{
			if (base.LoadContent(bFullload))
			{
				if (bFullload)
				{
                    DataLinksManager.DrawingEventOccurred += DataLinksManager_DrawingEventOccurred;	
				}
				
				return true;
			}
			return false;
		}
		
		public override void Close()
		{
			if (m_dataLinkManager != null)
				DataLinksManager.DrawingEventOccurred -= DataLinksManager_DrawingEventOccurred;

			base.Close();
		}

        private void DataLinksManager_DrawingEventOccurred(object sender, DrawingEventArgs e)
        {
            DwgSheetDefinitions.DrawingEventOccurred(sender, e);
        }

		public override string[] TablesForSyncFile
		{
			get
			{
				List<string> strtables = new List<string>();
				strtables.AddRange(base.TablesForSyncFile);
				strtables.AddRange(tabs);

				return strtables.ToArray();
			}
		}

		public override string[] MetadataTables
		{
			get
			{
				List<string> strtables = new List<string>();
				strtables.AddRange(base.MetadataTables);
				strtables.AddRange(tabs);

				return strtables.ToArray();
			}
		}

		IDwgSheetDefs m_sheetDefs;
		private void CreateOrthoSchema()
		{
			m_sheetDefs = Dwg2dDef.CreateDatabaseSchema(DataLinksManager);
		}

		public IDwgSheetDefs DwgSheetDefinitions
		{
			get
			{
				if (m_sheetDefs == null)
					m_sheetDefs = Dwg2dDef.CreateSheetDefsInstance(DataLinksManager);
				return m_sheetDefs;
			}
		}

		public override string GetTagRegistryName(string tabname, string colname)
		{
			return TAGREGISTRYNAME;
		}

		public override string TagColumnNameForTable(string tabname)
		{
			return string.Empty;
		}

		protected override void TagRegistryEventHandler(object sender, TagRegistryEventArgs e) { }

		public void GetAllViewNamesInOrthoDwgByGuid(string strDwgGuid, out Dictionary<string, string> viewsInfo)
		{
			viewsInfo = new Dictionary<string, string>();
			IDwgSheetDef sheetDef = null;

			try
			{
				if (DwgSheetDefinitions == null)
				{
					return;
				}

				// first find the dwg
				if (m_sheetDefs == null)
				{
					return;
				}

				foreach (IDwgSheetDef def in m_sheetDefs)
				{
					if (String.Compare(def.DwgGuid, strDwgGuid, StringComparison.OrdinalIgnoreCase) == 0)
					{
						sheetDef = def;
						break;
					}
				}

				if (sheetDef != null)
				{
					foreach (IDwgViewDef view in sheetDef.DwgViewDefs)
					{
						if (view != null)
						{
							string strViewName = view.ViewName;
							if (!String.IsNullOrEmpty(strViewName) && !viewsInfo.ContainsKey(strViewName))
							{
								string strViewTypeToAdd = string.Empty;
								if (!String.IsNullOrEmpty(view.ViewType))
								{
									strViewTypeToAdd = view.ViewType;
								}
								viewsInfo.Add(strViewName, strViewTypeToAdd);
							}
						}
					}
				}
			}
            catch (System.Exception ex)
            {
                ProjectErrorOccurredEventArgs e = new ProjectErrorOccurredEventArgs(this, ex.Message, ex);
				FireErrorOccurred(e);
            }
		}

		public string GetDwgSheetDefResolvedPath(string dwgPath, string dwgGuid)
		{
			PnPProjectDrawing dwg = GetDwgFile(dwgGuid);
			if (dwg != null)
			{
				return GetLocalResolvedFilePath(dwg);
			}

			string resolvedPath = string.Empty;

			//Couldnt find it based on the DwgGuid so lets check all PnPProjectDrawings based on dwgPath
			List<PnPProjectDrawing> pnpDrawings = GetPnPDrawingFiles();
			foreach (PnPProjectDrawing projDwg in pnpDrawings)
			{
				string absFilePath = projDwg.AbsoluteFileName;
				if (String.Compare(dwgPath, absFilePath, StringComparison.OrdinalIgnoreCase) == 0)
				{
					resolvedPath = GetLocalResolvedFilePath(projDwg);
					break;
				}
			}

			return resolvedPath;
		}

		public void SetOrthoDwgVersion(string strDwgGuid, int version)
		{
			foreach (IDwgSheetDef def in DwgSheetDefinitions)
			{
				if (String.Compare(def.DwgGuid, strDwgGuid, StringComparison.OrdinalIgnoreCase) == 0)
				{
					SetOrthoDwgVersion(def, version);
					break;
				}
			}
		}

		public void SetOrthoDwgVersion(IDwgSheetDef dwgSheetDef, int version)
		{
			if (dwgSheetDef != null)
			{
				dwgSheetDef.DwgVersion = version;
			}
		}

		public bool IsLatestDwgVersionByGuid(string strDwgGuid)
		{
			IDwgSheetDef dwgSheetDef = null;
			foreach (IDwgSheetDef def in DwgSheetDefinitions)
			{
				if (String.Compare(def.DwgGuid, strDwgGuid, StringComparison.OrdinalIgnoreCase) == 0)
				{
					dwgSheetDef = def;
					break;
				}
			}

			return IsLatestDwgSheetVersion(dwgSheetDef);
		}

		public bool IsLatestDwgSheetVersion(IDwgSheetDef dwgSheetDef)
		{
			const int latestVersion = 1;
			return (dwgSheetDef != null && dwgSheetDef.DwgVersion == latestVersion);
		}

		public const string OrthosFolderName   = "Orthos";    
		public const string OrthoSytlesFolderName = "Styles";    
		public const string OrthoCubeFolderName = "Orthocube Library";
		//Ortho Styles

		public static string DefaultStyleName { get { return "Default"; } }

		//Retrieves the folder of the named ortho style within the plant project folder tree
		public string GetOrthoStylePath(string StyleName)
		{
			string path = string.Format("{0}\\{1}", GetOrthoStylesPath(), StyleName);
			if (Directory.Exists(path))
			{
				return path;
			}

			return string.Empty;
		}

		//Gets the project's Ortho Config of the named style
		public string GetOrthoStyleConfigFile(string StyleName)
		{
			string stylesPath = GetOrthoStylesPath();
			if (string.IsNullOrEmpty(stylesPath))
				return string.Empty;

			string styleFolder = Path.Combine(stylesPath, StyleName);
			if (Directory.Exists(styleFolder))
			{
				string path = Path.Combine(styleFolder, ORTHOCONFIGXML);
				if (File.Exists(path))
				{
					return path;
				}
			}

			return string.Empty;
		}

		//Gets the project's OrthoBOM Config of the named style
		public string GetOrthoBOMConfigFile(string StyleName)
		{
			string stylesPath = GetOrthoStylesPath();
			if (string.IsNullOrEmpty(stylesPath))
				return string.Empty;

			string styleFolder = Path.Combine(stylesPath, StyleName);
			if (Directory.Exists(styleFolder))
			{
				return Path.Combine(styleFolder, ORTHOBOMCONFIGXML);
			}

			return string.Empty;
		}

		//Gets the local (machine) version of the OrthoBOM Config based on the current CF Culture
		public static string GetMachineOrthoBOMConfigFile(ProjectUnitsType projectUnits)
		{
			//first find the local machine env path
			string strUserProvidedLocPlantPath = RegUtils.GetLocalMachineVerticalEnvPath();

			//now look in the folder from there
			//There should be a subfolder <\\Local_Env.v600\\en-US\\OrthoProjectTemplates\\Imperial or Metric\\Default> For each culture supported

			//first figure out what the CF is
			CultureInfo cfCulture = CultureInfo.CurrentUICulture;
			string cf = cfCulture.Name;

			string xmlFilePath = Path.Combine(strUserProvidedLocPlantPath, cf);

			string strVertimapType = projectUnits == ProjectUnitsType.Metric ? METRIC : IMPERIAL;
			string strConfigFileName = projectUnits == ProjectUnitsType.Metric ? ORTHOBOMCONFIGMETRICXML : ORTHOBOMCONFIGXML;

			return Path.Combine(strUserProvidedLocPlantPath, cf, ORTHOPROJECTTEMPLATESDIR, strVertimapType, DefaultStyleName, strConfigFileName);
		}

		//Retrieves the overall project ortho folder within the plant project folder tree
		public string GetOrthoPath()
		{
			PlantProject plantPrj = OwnerPlantProject;
			if (plantPrj == null)
				return null;

			string path = Path.Combine(plantPrj.ProjectFolderPath, OrthosFolderName); ;
			if (!Directory.Exists(path))
				return null;

			return path;
		}

		//Retrieves the Ortho Styles folder within the plant project folder tree
		public string GetOrthoStylesPath()
		{
			PlantProject plantPrj = OwnerPlantProject;
			if (plantPrj == null)
				return null;

			string path = Path.Combine(Path.GetDirectoryName(plantPrj.FileName), OrthosFolderName, OrthoSytlesFolderName);
			if (!Directory.Exists(path))
				return null;

			return path;
		}

		public static string GetRelativeOrthoStylesPath()
		{
			return "Orthos\\Styles";
		}

		public static string GetRelativeOrthoStylePath(string StyleName)
		{
			return string.Format("{0}\\{1}", GetRelativeOrthoStylesPath(), StyleName); ;
		}

		//Retrieve an array of all styles
		public string[] GetOrthoStyles()
		{
			List<string> lstStyleDirs = new List<string>();

			string stylesPath = GetOrthoStylesPath();
			if (string.IsNullOrEmpty(stylesPath))
				return new string[] { };

			//Each ortho style should be in its own directory
			string[] priDirs = Directory.GetDirectories(stylesPath);
			foreach (string priDir in priDirs)
			{
				string[] files = Directory.GetFiles(priDir, ORTHOCONFIGXML);
				if (files.Length != 0)
				{
					lstStyleDirs.Add(priDir);
				}
			}

			int iCnt = lstStyleDirs.Count;
			string[] styleNames = new string[iCnt];
			for (int i = 0; i < iCnt; i++)
			{
				styleNames[i] = Path.GetFileName(lstStyleDirs[i]);
			}

			return styleNames;
		}

		public string GetOrthoCubeLibraryPath()
		{
			if (OwnerPlantProject == null)
				return null;

			return Path.Combine(ProjectDirectory, "Orthos\\Orthocube Library");
		}

		/// <summary>
		/// Moves the project into document management.
		/// </summary>
		/// <param name="srv">The DocumentServer to invoke. </param>
		/// <param name="prjfolder">Project folder inside document server. </param>
		public override void EnableDocumentManagement(DocumentServer srv, DocFolder prjfolder)
		{
			base.EnableDocumentManagement(srv, prjfolder);

			string plantPrjFolderPath = OwnerPlantProject.ProjectFolderPath;
			string orthosFolder = Path.Combine(plantPrjFolderPath, OrthosFolderName);
			if (Directory.Exists(orthosFolder))
			{
				//Orthos folder
				DocFolder orthosPrjFolder = CreateFolderCheck(srv, prjfolder, OrthosFolderName);
				if (orthosPrjFolder == null)
					return;

				string stylesFolder = Path.Combine(orthosFolder, OrthoSytlesFolderName);
				if (Directory.Exists(stylesFolder))
				{
					// Styles folder
					DocFolder stylesPrjFolder = CreateFolderCheck(srv, orthosPrjFolder, OrthoSytlesFolderName);
					if (stylesPrjFolder == null)
						return;

					// OrthoSymbolStyles.dwg
					UploadOrthoSymbolFiles(srv, stylesPrjFolder, stylesFolder);

					// the Ortho Style named folders
					string[] styles = GetOrthoStyles();
					foreach (string styleName in styles)
					{
						string fullStylePath = Path.Combine(stylesFolder, styleName);
						if (!String.IsNullOrEmpty(fullStylePath) || !Directory.Exists(fullStylePath))
						{
							DocFolder sytleNamePrjFolder = CreateFolderCheck(srv, stylesPrjFolder, styleName);
							if (sytleNamePrjFolder == null)
								continue;

							// copy OrthoConfig.xml, OrthoBOMConfig.xml, and all dwt files in this folder
							UploadOrthoTypeConfigAndDwtFiles(srv, sytleNamePrjFolder, fullStylePath);
						}
					}

					// upload all Orthos qry file to Orthos root folder in document manager
					UploadOrthoViewConfigQryFiles(srv, prjfolder, orthosFolder);
				}
			}
		}

		/// <summary>
		/// Collect all files inside the projectfolder, which
		/// needs to be transfered via document management. 
		/// Note: this function doesn't check if the files are really changed.
		/// Warning: this interface function is intended to be used
		///          internally by plant application only. Please do not use it!
		/// </summary>
		/// <returns>List of file names or null if the collect fails</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override List<string> CollectProjectFilesForDocUpload()
		{
			List<string> lstResults = base.CollectProjectFilesForDocUpload();
			             
			string strPlantPrjFolderPath  = OwnerPlantProject.ProjectFolderPath;
			string strOrthosFolder        = Path.Combine(strPlantPrjFolderPath, OrthosFolderName);
			if (Directory.Exists(strOrthosFolder))
			{
				//Orthos folder
				string strStylesFolder = Path.Combine(strOrthosFolder, OrthoSytlesFolderName);
				if (Directory.Exists(strStylesFolder))
				{
					//Styles folder
					//orthoSymbols.dwg
					lstResults.AddRange(CollectOrthoSymbolFiles(strStylesFolder)); 

					//The Ortho Style named folders
					string[] arrStyles = GetOrthoStyles();
					foreach (string strStyleName in arrStyles)
					{
						string strFullStylePath = Path.Combine(strStylesFolder, strStyleName);
						if (!String.IsNullOrEmpty(strFullStylePath) || !Directory.Exists(strFullStylePath))
						{
							//Copy orthoConfig.xml and ortho dwts
							lstResults.AddRange(CollectOrthoTypeConfigAndDwtFiles(strFullStylePath));
						}
					}

					//Orthos root folder
					lstResults.AddRange(CollectOrthoViewConfigQryFiles());
				}
			}

			return lstResults;
		}

		public void UploadOrthoViewConfigQryFile(string sOrthosQryFile)
		{
			PlantProject plantPrj = OwnerPlantProject;
			if (plantPrj == null)
				return;

			DocumentServer docSrv = plantPrj.DocumentService;
			if (docSrv != null && docSrv.SignedIn )
			{
				string qryFolderPath    = GetOrthoCubeLibraryPath();
				if (!string.IsNullOrEmpty(qryFolderPath) && Directory.Exists(qryFolderPath))
				{	
					string orthocubePrjFolderPath = Path.Combine(OrthosFolderName, OrthoCubeFolderName);
					DocFolder orthocubeprojFolder = docSrv.GetDocFolder(orthocubePrjFolderPath);
					if (orthocubeprojFolder != null)
					{ 
						string fileName = Path.GetFileName(sOrthosQryFile);
						try
						{
							docSrv.AddFile(orthocubeprojFolder, fileName, sOrthosQryFile, string.Empty);
						}
						catch (Exception)
						{ }
					}
				}
			}
		}

		public void UploadOrthoViewConfigQryFiles(DocumentServer srv, DocFolder prjfolder, string sOrthosFolder)	
		{ 
			string qryFolderPath = GetOrthoCubeLibraryPath();
			if (!string.IsNullOrEmpty(qryFolderPath) && Directory.Exists(qryFolderPath))
			{	
				string orthocubePrjFolderPath = Path.Combine(OrthosFolderName, OrthoCubeFolderName);
				DocFolder orthocubeprojFolder = CreateFolderCheck(srv, prjfolder, orthocubePrjFolderPath);
				if (orthocubeprojFolder != null)
				{
					string[] qryFiles = Directory.GetFiles(qryFolderPath, "*.qry");
					foreach (string qryFilePath in qryFiles)
					{
						string fileName = Path.GetFileName(qryFilePath);
						try
						{
							srv.AddFile(orthocubeprojFolder, fileName, qryFilePath, string.Empty);
						}
						catch (Exception)
						{ }
					}
				}
			}
		}

		internal List<string> CollectOrthoViewConfigQryFiles()
		{
			List<string> lstResults = new List<string>();
			//Orthos root folder
			//\<ProjectFolder>\Orthos\Orthocube Library\* //*.qry
			//sOrthoQryFiles has full path
			string orthosQryFolder = GetOrthoCubeLibraryPath();
			if (!string.IsNullOrEmpty(orthosQryFolder) && Directory.Exists(orthosQryFolder))
			{
				string[] sOrthosQryFiles = Directory.GetFiles(orthosQryFolder, "*.qry");
				foreach (string sFile in sOrthosQryFiles)
				{
					lstResults.Add(sFile);
				}
			}

			return lstResults;
		}
		
		public void UploadOrthoSymbolFiles(DocumentServer srv, DocFolder styleFolder, string sOrthoStylesFolder)
		{
			//Styles folder
			//orthosymbolstyles.dwg
			foreach (string sSymbolStyleFile in CommonConfigFiles)
			{
				try
				{
					string sFile = Path.Combine(sOrthoStylesFolder, sSymbolStyleFile);
					if (File.Exists(sFile)) //must have
					{
						srv.AddFile(styleFolder, sSymbolStyleFile, sFile, string.Empty);
					}
				}
				catch (Exception)
				{ }
			}
		}

		internal List<string> CollectOrthoSymbolFiles(string sOrthoStylesFolder)
		{
			List<string> lstResults = new List<string>();
			//The Ortho Styles folder
			foreach (string sSymbolStyleFile in CommonConfigFiles)
			{
				string sFile = Path.Combine(sOrthoStylesFolder, sSymbolStyleFile);
				lstResults.Add(sFile);
			}

			return lstResults;
		}
		
		public static readonly string[] OrthoStyleConfigFiles = new string[2]
		{
			ORTHOCONFIGXML,
			ORTHOBOMCONFIGXML
		};

		private FileInfo[] CollectDwtFilesInOrthoStylesDir(string sOrthoTypeDir)
		{
			//The Ortho Style named folders 
			//all ortho dwt file <\<ProjectFolder>\Orthos\Styles\<StyleName>\*.dwt>
			//dwt, ortho config xml
			try
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(sOrthoTypeDir);
				return directoryInfo.GetFiles("*.dwt");
			}
			catch
			{ }

			return new FileInfo[0];
		}
		
		public void UploadOrthoTypeConfigAndDwtFiles(DocumentServer srv, DocFolder OrthoStyleNameDocFolder, string sOrthoTypeDir)
		{
			foreach (string sOthFile in OrthoStyleConfigFiles)
			{
				try
				{
					string sFile = Path.Combine(sOrthoTypeDir, sOthFile);
					if (File.Exists(sFile)) //must have
					{
						srv.AddFile(OrthoStyleNameDocFolder, sOthFile, sFile, string.Empty);
					}
				}
				catch (Exception)
				{ }
			}

			FileInfo[] dwtFiles = CollectDwtFilesInOrthoStylesDir(sOrthoTypeDir);
			foreach (var item in dwtFiles)
			{
				if (File.Exists(item.FullName))
				{
					try
					{
						srv.AddFile(OrthoStyleNameDocFolder, item.Name, item.FullName, string.Empty);
					}
					catch (Exception)
					{ }
				}
			}
		}

		internal List<string> CollectOrthoTypeConfigAndDwtFiles(string sOrthoTypeDir)
		{
			List<string> lstResults = new List<string>();
			foreach (string sOthFile in OrthoStyleConfigFiles)
			{
				if (File.Exists(Path.Combine(sOrthoTypeDir, sOthFile)))
				{
					lstResults.Add(Path.Combine(sOrthoTypeDir, sOthFile));
				}
			}

			FileInfo[] dwtFiles = CollectDwtFilesInOrthoStylesDir(sOrthoTypeDir);
			foreach (var item in dwtFiles)
			{
				lstResults.Add(item.FullName);
			}

			return lstResults;
		}
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void DownloadFromDocumentServer(DocumentServer srv, bool bDownloadFiles)
        {
            base.DownloadFromDocumentServer(srv, bDownloadFiles);
            DownloadAssociatedFilesFromDocumentServer(srv);
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override void DownloadAssociatedFilesFromDocumentServer(DocumentServer srv)
		{
			string plantPrjFolderPath = OwnerPlantProject.ProjectFolderPath;
			CreateLocalFolder(plantPrjFolderPath, OrthosFolderName);

			if (srv.GetDocFolder(OrthosFolderName) != null)
			{
				string projsOrthoFolder = GetOrthoPath();
				//docServer : SourceFolder, styles
				CreateLocalFolder(projsOrthoFolder, OrthoSytlesFolderName);
				//orthosymbolstyles.dwg
				DocFolder orthoSytlesDocFolder = srv.GetDocFolder(Path.Combine(OrthosFolderName, OrthoSytlesFolderName));
				if (orthoSytlesDocFolder != null)
				{
					foreach (DocItem item in srv.GetDocItems(orthoSytlesDocFolder))
					{
						DocFile docFile = item as DocFile;
						if (docFile != null)
						{
							string sSyleFilePath = Path.Combine(plantPrjFolderPath, OrthosFolderName, OrthoSytlesFolderName, item.Name);
							DocVersion docFileVersion = srv.GetLatestDocumentVersion(docFile);
							srv.DownloadDocVersion(docFile, docFileVersion, sSyleFilePath);
						}
					}

					//The Ortho Style named folders
					DocFolder[] orthoStylesDocFolders = srv.GetDocFolders(orthoSytlesDocFolder);
					foreach (DocFolder orthoStyleFolder in orthoStylesDocFolders)
					{
						string orthoStylesFolderName = orthoStyleFolder.Name;
						if (!string.IsNullOrEmpty(orthoStylesFolderName))
						{
							//orthoConfig.xml, orthoBOMConfig.xml
							string projStyleFolder = GetOrthoStylesPath();
							CreateLocalFolder(projStyleFolder, orthoStylesFolderName);
							DocFolder orthoStyleNameDocFolder = srv.GetDocFolder(Path.Combine(OrthosFolderName, OrthoSytlesFolderName, orthoStylesFolderName));
							if (orthoStyleNameDocFolder != null)
							{
								foreach (DocItem styleItem in srv.GetDocItems(orthoStyleNameDocFolder))
								{
									DocFile docFile = styleItem as DocFile;
									if (docFile != null)
									{
										string styleNameFile = Path.Combine(projStyleFolder, orthoStylesFolderName, styleItem.Name);
										DocVersion tempVersion = srv.GetLatestDocumentVersion(docFile);
										srv.DownloadDocVersion(docFile, tempVersion, styleNameFile);
									}
								}
							}
						}
					}
				}

				CreateLocalFolder(projsOrthoFolder, OrthoCubeFolderName);

				// Orthos root folder
				DocFolder orthosQryDocFolder = srv.GetDocFolder(Path.Combine(OrthosFolderName, OrthoCubeFolderName));
				if (orthosQryDocFolder == null)
					return;

				DocItem[] qryDocItems = srv.GetDocItems(orthosQryDocFolder);
				string qryFilePath = GetOrthoCubeLibraryPath();
				foreach (DocItem item in qryDocItems)
				{
					DocFile docFile = item as DocFile;
					if (docFile != null && String.Compare(Path.GetExtension(item.Name).ToLower(), ".qry", StringComparison.Ordinal) == 0)
					{
						string strQry = Path.Combine(qryFilePath, item.Name);
						DocVersion docFileVersion = srv.GetLatestDocumentVersion(docFile);
						srv.DownloadDocVersion(docFile, docFileVersion, strQry);
					}
				}
			}

		}

		#region GetReferencedFiles    

		//To find out which ortho type style folder have which ortho drawing files associate with its config file
		public StringCollection GetReferencedFiles(string dirPath, string fileExtension)
		{
			StringCollection rFiles = new StringCollection();
			try
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(dirPath);
				FileInfo[] files = directoryInfo.GetFiles(fileExtension);
				foreach (FileInfo fi in files)
				{
					if (File.Exists(fi.FullName))
					{
						//! add file name only
						rFiles.Add(fi.Name);
					}
				}
			}
			catch
			{ }

			return rFiles;
		}

		#endregion

		private void CollectChangedFiles(DocumentServer server, DocFolder serverFolder, string relativeFolder, 
			StringCollection files, ChangedFiles changes, CollectChangedSettingFilesSetting settings)
		{
			StringCollection localFiles = new StringCollection();
			List<DocFile> docFiles = new List<DocFile>();

			for (int i = 0; i < files.Count; i++)
            {
				if (File.Exists(Path.Combine(OwnerPlantProject.ProjectFolderPath, relativeFolder, files[i])))
					localFiles.Add(files[i]);
			}

			// Ooops, the destination folder does not exist in the document manager ...
			DocFolder dFolder = server.GetDocFolder(relativeFolder);
			if (dFolder != null)
			{
				foreach (DocItem item in server.GetDocItems(dFolder))
				{
					if (item is DocFile)
					{
						DocFile di = item as DocFile;
						docFiles.Add(di);
					}
				}
			}

			if((settings & CollectChangedSettingFilesSetting.CheckDeleted)>0)
            {
				//Remove the local files that are not on the document server so they wont be considered
				StringCollection deletedLocalFiles = new StringCollection();
				StringCollection docFileNames = new StringCollection();
				foreach (DocFile di in docFiles)
				{
					docFileNames.Add(di.Name);
				}

                foreach (string file in localFiles)
                {
                    if (!docFileNames.Contains(file))
                        deletedLocalFiles.Add(file);
                }

                foreach (string file in deletedLocalFiles)
                {
                    localFiles.Remove(file);
                }			
			}

			OwnerPlantProject.CollectChangedFiles(serverFolder, docFiles.ToArray(), relativeFolder, localFiles, changes);
		}

		public override void CollectChangedSettingFiles(ChangedFiles changes, CollectChangedSettingFilesSetting setting)
		{
			DocumentServer server = OwnerPlantProject.DocumentService;
			if (server == null)
				return;

			base.CollectChangedSettingFiles(changes, setting);

			DocFolder prj = server.GetProjectFolder();
			string plantPrjFolderPath = Path.Combine(OwnerPlantProject.ProjectFolderPath, OrthosFolderName);

			DocFolder orthosPrjFolder = CreateFolderCheck(server, prj, OrthosFolderName);
			if (orthosPrjFolder == null)
				return;

			// Styles folder
			string stylesFolder = Path.Combine(plantPrjFolderPath, OrthoSytlesFolderName);
			DocFolder stylesPrjFolder = CreateFolderCheck(server, orthosPrjFolder, OrthoSytlesFolderName);
			if (stylesPrjFolder == null)
				return;

			// OrthoSymbolStyles.dwg
			string strPrjStylesFolder = Path.Combine(OrthosFolderName, OrthoSytlesFolderName); ;
			StringCollection symolsAndSupport = new StringCollection(); //include orthoSymbols.dwg & orthotemp.dwt
			symolsAndSupport.AddRange(CommonConfigFiles);
			CollectChangedFiles(server, stylesPrjFolder, strPrjStylesFolder, symolsAndSupport, changes, setting);

			string[] styles = GetOrthoStyles();
			foreach (string styleName in styles)
			{
				string fullStylePath = Path.Combine(stylesFolder, styleName);
				if (!String.IsNullOrEmpty(fullStylePath))
				{
					DocFolder sytleNamePrjFolder = CreateFolderCheck(server, stylesPrjFolder, styleName);
					if (sytleNamePrjFolder == null)
						continue;

					// copy OrthoConfig.xml, OrthoBOMConfig.xml, and all dwt files in this folder
					string strPrjFullStylePath = Path.Combine(strPrjStylesFolder, styleName);
					StringCollection filesToRetrieve = GetReferencedFiles(fullStylePath, "*.dwt");
					filesToRetrieve.AddRange(OrthoStyleConfigFiles);
					CollectChangedFiles(server, sytleNamePrjFolder, strPrjFullStylePath, filesToRetrieve, changes, setting);
				}
			}

			// Orthos qry file
			string qryPath = GetOrthoCubeLibraryPath();
			if (!string.IsNullOrEmpty(qryPath))
			{
				DocFolder qryPrjFolder = CreateFolderCheck(server, orthosPrjFolder, OrthoCubeFolderName);
				if (qryPrjFolder != null)
				{
					StringCollection filesToRetrieve = GetReferencedFiles(qryPath, "*.qry");
					string strPrjQryPath = Path.Combine(OrthosFolderName, OrthoCubeFolderName);
					CollectChangedFiles(server, qryPrjFolder, strPrjQryPath, filesToRetrieve, changes, setting);
				}
			}
		}

		#region//ortho symbols and style functions
		//method 1
		public bool HasSymbolBlockInPss(string blockName)
		{
			Database dwg = SymbolAndStyleDwg;
			return HasSymbolBlock(dwg, blockName);
		}

		public static bool HasSymbolBlock(Database dwg, string blockName)
		{
			ObjectId id = FindSymbolBlock(dwg, blockName);
			return !id.IsNull;
		}

		/// <summary>
		/// Find the specified symbol block in the specified database.  Pass in the specialized Ortho symbol/style database ("pss")
		/// to check inside the database.  Otherwise pass in a normal drawing database
		/// </summary>
		/// <param name="dwg"></param>
		/// <param name="blockName"></param>
		/// <returns></returns>
		public static ObjectId FindSymbolBlock(Database dwg, string blockName)
		{
			ObjectId blockId = ObjectId.Null;
			if (dwg == null)
				return blockId;

			try
			{
				using (Transaction tr = dwg.TransactionManager.StartOpenCloseTransaction())
				{
					BlockTable table = tr.GetObject(dwg.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as BlockTable;
					if (table.Has(blockName))
					{
						blockId = table[blockName];
					}
					tr.Commit();
				}
			}
			catch
			{ }

			return blockId;
		}

		/// <summary>
		/// Copies the blockname symbol indicated frm the pss dwg into the passed in dwg database - if found.
		/// </summary>
		/// <param name="dwg"></param>
		/// <param name="blockName"></param>
		/// <returns>The ObjectId if the symbol was successfully copied</returns>
		public ObjectId CopySymbolBlockFromPss(Database dwg, string blockName)
		{
			return CopySymbolBlock(SymbolAndStyleDwg, dwg, blockName);
		}

		/// <summary>
		/// Copies the blockname symbol indicated from the source dwg into the target dwg database - if found.
		/// </summary>
		/// <param name="dwg"></param>
		/// <param name="blockName"></param>
		/// <returns>The ObjectId if the symbol was successfully copied</returns>
		public static ObjectId CopySymbolBlock(Database sourceDwg, Database targetDwg, string blockName)
		{
			return CopySymbolBlock (targetDwg, FindSymbolBlock(sourceDwg, blockName));
		}

		/// <summary>
		/// Copies the objectId passed in from the PSS into the target dwg.
		/// </summary>
		/// <param name="dwg"></param>
		/// <param name="sourceBlockId">ObjectId from the PSS database</param>
		/// <returns>The ObjectId of the newly copied block if successful</returns>
		public static ObjectId CopySymbolBlock(Database dwg, ObjectId sourceBlockId)
		{
			ObjectId blockId = ObjectId.Null;
			if (dwg == null || sourceBlockId.IsNull)
				return blockId;

			//Copy the block from the Blocks Table of the "pss"
			//to the blocktable of the targeted database 
			try
			{
				ObjectIdCollection blocks = new ObjectIdCollection();
				blocks.Add(sourceBlockId);
				IdMapping iMap = new IdMapping();

				//Copy block from pss to outdb
				dwg.WblockCloneObjects(blocks, dwg.BlockTableId, iMap, DuplicateRecordCloning.Ignore, false);
				IdPair pair = iMap.Lookup(sourceBlockId);
				if (ObjectId.Null != pair.Value)
				{
					blockId = pair.Value;
				}
			}
			catch
			{ }

			return blockId;
		}

		/// <summary>
		/// Copies the specified blockname from the install - OrthoSymbolStyles.dwg
		/// </summary>
		/// <param name="dwg">Database to copy into</param>
		/// <param name="blockName">Name of symbol block</param>
		/// <returns></returns>
		public static ObjectId CopySymbolBlockFromInstall(Database dwg, string blockName)
		{
			ObjectId blockId = ObjectId.Null;
			if (dwg == null)
				return blockId;

			try
			{
				// First find the local machine env path
				string localMachineEnvPath = RegUtils.GetLocalMachineVerticalEnvPath();

				// Now look in the folder from there
				// There should be a subfolder <\\Local Env......\\en-US\\OrthoProjectTemplates> For each culture supported

				// First figure out what the CF is
				CultureInfo cfCulture = CultureInfo.CurrentUICulture;
				string cf = cfCulture.Name;

				string FILENAME = "OrthoSymbolStyles.dwg";
				string symbolBlockFilePath = Path.Combine(Path.Combine(localMachineEnvPath, cf), ORTHOPROJECTTEMPLATESDIR, FILENAME);
				using (Database orthoStyleDB = new Database(false, true))
				{
					orthoStyleDB.ReadDwgFile(symbolBlockFilePath, FileShare.Read, true, null);
					orthoStyleDB.CloseInput(true);
					ObjectId sourceBlockId = FindSymbolBlock(orthoStyleDB, blockName);
					if (!sourceBlockId.IsNull)
					{
						blockId = CopySymbolBlock(dwg, sourceBlockId);
					}
				}
			}
			catch
			{ }

			return blockId;
		}
		#endregion

		# region - compare & merge ortho project

		public override void Compare(Project tempPrj, ProjectDiffs diffs)
		{
			base.Compare(tempPrj, diffs);

			OrthoProject orthoTempPrj = tempPrj as OrthoProject;
			if (orthoTempPrj == null)
				return;

			// ortho configs
			CompareStyles(orthoTempPrj, diffs);
			// ortho symbol blocks
			//use orthotemp.dwt, orthosymbols.dwg
			base.CompareBlocks(orthoTempPrj, diffs);
			// qrys
			CompareOrthocubes(orthoTempPrj, diffs);
			// support files
			CompareSupportFiles(orthoTempPrj, diffs);
		}

		public override void Merge(Project tempPrj, ProjectDiffs diffs, bool bCommit)
		{
			base.Merge(tempPrj, diffs, false);

			OrthoProject orthoTempPrj = tempPrj as OrthoProject;
			if (orthoTempPrj != null)
			{
				// ortho configs
				MergeStyles(orthoTempPrj, diffs);
				// ortho symbol blocks
				//.use orthoTemp.dwt, OrthosSymbols.dwg
				base.MergeBlocks(orthoTempPrj, diffs);
				// qrys
				MergeOrthocubes(orthoTempPrj, diffs);
				// support files
				MergeSupportFiles(orthoTempPrj, diffs);
			}

			if (bCommit)
				CommitMerge(diffs);
		}


		/// <summary>
		/// Collect orthoStyle files
		/// - ortho tables
		/// <project_folder>\Orthos\Styles
		///    \Default\
		///          orthconfig.xml, orthoBOMconfig.xml
		///          xx.dwt 
		///    \Custom\
		///	
		/// </summary>
		/// <param name="tempPrj"></param>
		/// <param name="diffs"></param>
		public virtual void CompareStyles(OrthoProject tempPrj, ProjectDiffs diffs)
		{
			Dictionary<string, Conflict> childConflicts = new Dictionary<string, Conflict>();

			//use orthotemp.dwt
			Conflict cfTempDwtConflict = base.CompareDwt(tempPrj);
			if (cfTempDwtConflict != null)
			{
				childConflicts.Add(cfTempDwtConflict.Name, cfTempDwtConflict);
			}

			// Find all the ortho style files from the Default style - we don't support custom styles yet
            foreach (string strDwt in OrthoStyleConfigFiles)
			{
				string srcOrthoStyleFile = Path.Combine(tempPrj.ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, DefaultStyleName, strDwt);
				string dstOrthoStyleFile = Path.Combine(ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, DefaultStyleName, strDwt);
				
				//h a v e 
				if (File.Exists(srcOrthoStyleFile))
				{
					//h a v e and not t a v e
					if (!File.Exists(dstOrthoStyleFile))
					{
						childConflicts.Add(strDwt, new FileConflict()
						{
							Name = strDwt,
							Type = ConflictType.Added,
							SourceName = srcOrthoStyleFile,
							Category = ConflictCategory.OrthoStyle,
						});
					}
					//h a v e and t a v e not equel
					else if (!Project.CompareFiles(srcOrthoStyleFile, dstOrthoStyleFile))
					{
						childConflicts.Add(strDwt, new FileConflict()
						{
							Name = strDwt,
							Type = ConflictType.Modified,
							SourceName = srcOrthoStyleFile,
							TargetName = dstOrthoStyleFile,
							Category = ConflictCategory.OrthoStyle,
						});
					}

				}
				//h a v e n o t and t a v e
				else if (!diffs.IgnoreDeleted && File.Exists(dstOrthoStyleFile))
				{
					childConflicts.Add(strDwt, new FileConflict()
					{
						Name = strDwt,
						Type = ConflictType.Deleted,
						TargetName = dstOrthoStyleFile,
						Category = ConflictCategory.OrthoStyle,
					});
				}
			}

			if (childConflicts.Count > 0)
			{
				string strName = LocalResources.IDS_ORTHO_DEFAULT_STYLE;
				diffs.StyleConflicts.Add(strName, new Conflict()
				{
					Name = strName,
					Type = ConflictType.Modified,
					Category = ConflictCategory.OrthoStyle,
					ChildConflicts = childConflicts,
				});
			}
		}

		public virtual void MergeStyles(OrthoProject tempPrj, ProjectDiffs diffs)
		{
			if (!SomethingSelected(diffs.StyleConflicts.Values))
				return;

			diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_ORTHOSTYLE, ProjectDiffsLogLevel.Debug);
			foreach (Conflict c in diffs.StyleConflicts.Values)
			{
				if (!c.Fixed && c.Selected)
				{
					//orthotemp.dwt
					MergeDwt(tempPrj, diffs, c.ChildConflicts.Values);

					foreach (Conflict cc in c.ChildConflicts.Values)
					{
						if (!cc.Fixed && cc.Selected)
						{
							using (ProjectDiffs.Logger log = diffs.NewLogger(cc, ProjectDiffsLogLevel.Debug1))
							{
								string srcOrthoStyleFile = null;
								string dstOrthoStyleFile = null;

								if (OrthoStyleConfigFiles.Contains(cc.Name))
								{
									srcOrthoStyleFile = Path.Combine(tempPrj.ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, DefaultStyleName, cc.Name);
									dstOrthoStyleFile = Path.Combine(ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, DefaultStyleName, cc.Name);
								}
								else
								{
									continue;
								}

								switch (cc.Type)
								{
									case ConflictType.Added:
									case ConflictType.Modified:
									{
										//Copy model space
										if (Project.CopyFile(srcOrthoStyleFile, dstOrthoStyleFile))
										{
											cc.Fixed = true;
										}
									}
									break;                            
								}
							}                        
						}
					}
					c.Fixed = c.ChildConflicts.Values.All(x => x.Fixed);        
				}
			}
		}
		/// <summary>
		/// Orthocubes are referenced files
		/// - qry
		///   <project_folder>\<Orthos>\<Orthocube Library>    
		///                          \<name>.qry			
		/// - ortho symbol blocks (done in part comparison)
		///   <project_folder>\<Orthos>\Styles\Default\ 
		///                         \ortho_bracesb.dwg
		///                         \OrthoSymbolStyles.dwg
		/// </summary>
		/// <param name="tempPrj"></param>
		/// <param name="diffs"></param>
		public virtual void CompareOrthocubes(OrthoProject tempPrj, ProjectDiffs diffs)
		{
			//qry
			List<string> tmpFiles = tempPrj.CollectOrthoViewConfigQryFiles();
			List<string> myFiles  = CollectOrthoViewConfigQryFiles();

			foreach (string item in tmpFiles)
			{
				string name = Path.GetFileName(item);
				string matchingPath = myFiles.FirstOrDefault(x => Path.GetFileName(x) == name);
				if (matchingPath == null)
				{
					diffs.OrthocubeConflicts.Add(name, new FileConflict()
					{
						Name = name,
						Type = ConflictType.Added,
						Category = ConflictCategory.OrthoStyle,
						SourceName = item,
					});
				}
				else if (!Project.CompareFiles(item, matchingPath))
				{
					diffs.OrthocubeConflicts.Add(name, new FileConflict()
					{
						Name = name,
						Type = ConflictType.Modified,
						Category = ConflictCategory.OrthoStyle,
						SourceName = item,
						TargetName = matchingPath,
					});
				}
			}

			if (!diffs.IgnoreDeleted)
			{
				foreach (string item in myFiles)
				{
					string name = Path.GetFileName(item);
					string matchingPath = tmpFiles.FirstOrDefault(x => Path.GetFileName(x) == name);
					if (matchingPath == null)
					{
						diffs.OrthocubeConflicts.Add(name, new FileConflict()
						{
							Name = name,
							Type = ConflictType.Deleted,
							Category = ConflictCategory.OrthoStyle,
							TargetName = item
						});
					}
				}
			}
		}

		public virtual void MergeOrthocubes(OrthoProject tempPrj, ProjectDiffs diffs)
		{
			if (!SomethingSelected(diffs.OrthocubeConflicts.Values))
				return;

			diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_ORTHOCUBELIB, ProjectDiffsLogLevel.Debug);

			string srcProjDirectory = tempPrj.GetOrthoCubeLibraryPath();
			string dstProjDirectory = GetOrthoCubeLibraryPath();

			IDwgSheetDefs srcSheetDefs = tempPrj.DwgSheetDefinitions;
			IDwgSheetDefs dstSheetDefs = DwgSheetDefinitions;

			if(srcSheetDefs == null || dstSheetDefs == null)
				return;

			foreach (Conflict c in diffs.OrthocubeConflicts.Values)
			{
				if (!c.Fixed && c.Selected)
				{
					using (ProjectDiffs.Logger log = diffs.NewLogger(c, ProjectDiffsLogLevel.Debug1))
					{
						//name is view config name
						string name = Path.GetFileNameWithoutExtension(c.Name);

						string srcQryFile = Path.Combine(srcProjDirectory, c.Name);
						string dstQryFile = Path.Combine(dstProjDirectory, c.Name);
						switch (c.Type)
						{
							case ConflictType.Added:
							case ConflictType.Modified:
							if (File.Exists(srcQryFile))
							{
								IDwgViewConfiguration srcConf = srcSheetDefs.ViewConfigurations.FirstOrDefault(x => x.ViewConfigurationName == name);
								if (srcConf == null)
									break;

								IDwgViewConfiguration dstConf = dstSheetDefs.ViewConfigurations.FirstOrDefault(x => x.ViewConfigurationName == name);
								if (Project.CopyFile(srcQryFile, dstQryFile))
								{
									try
									{
										if (dstConf == null)
										{
											dstConf = Dwg2dDef.NewViewConfiguration(dstSheetDefs, name);
										}    

										dstConf.Height = srcConf.Height;
										dstConf.Length = srcConf.Length;
										dstConf.Width = srcConf.Width;
										dstConf.LowerLeft = srcConf.LowerLeft;
										dstConf.Scale = srcConf.Scale;
										dstConf.OrthoView = srcConf.OrthoView;

										c.Fixed = true;
									}
									catch
									{ }
								}
							}
							break;

							case ConflictType.Deleted:
							if (Project.DeleteFile(dstQryFile))
							{
								try
								{
									if (dstSheetDefs.ViewConfigurations.Contains(name))
									{
										dstSheetDefs.ViewConfigurations.Remove(name);
									}
                                
									c.Fixed = true;
								}
								catch
								{ }
							}
							break;
						}
					}
				}
			}
		}



		/// <summary>
		///  - support files: orthoTemp.dwt
		///   \<project_folder>\Orthos\Styles\Default\orthoTemp.dwt
		/// </summary>
		/// <param name="tempPrj"></param>
		/// <param name="diffs"></param>
		public virtual void CompareSupportFiles(OrthoProject tempPrj, ProjectDiffs diffs)
		{
			//use orthoTemp.dwt
			const string strOrthoMainTemp = "orthoTemp.dwt";

			string tmpOrthoTempFile = Path.Combine(tempPrj.ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, strOrthoMainTemp);
			string myOrthoTempFile  = Path.Combine(ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, strOrthoMainTemp);
			
			if (File.Exists(tmpOrthoTempFile))
			{
				if (!File.Exists(myOrthoTempFile))
				{
					diffs.SupportFileConflicts.Add(strOrthoMainTemp, new FileConflict()
					{
						Name = strOrthoMainTemp,
						Type = ConflictType.Added,
						Category = ConflictCategory.OrthoStyle,
						SourceName = tmpOrthoTempFile
					});
				}
				else if (!Project.CompareFiles(tmpOrthoTempFile, myOrthoTempFile))
				{
					diffs.SupportFileConflicts.Add(strOrthoMainTemp, new FileConflict()
					{
						Name = strOrthoMainTemp,
						Type = ConflictType.Modified,
						Category = ConflictCategory.OrthoStyle,
						SourceName = tmpOrthoTempFile,
						TargetName = myOrthoTempFile
					});
				}
			}
			else if (!diffs.IgnoreDeleted && File.Exists(myOrthoTempFile))
			{
				diffs.SupportFileConflicts.Add(strOrthoMainTemp, new FileConflict()
				{
					Name = strOrthoMainTemp,
					Type = ConflictType.Deleted,
					Category = ConflictCategory.OrthoStyle,
					TargetName = myOrthoTempFile
				});
			}
		}

		public virtual void MergeSupportFiles(OrthoProject tempPrj, ProjectDiffs diffs)
		{
			if (!SomethingSelected(diffs.SupportFileConflicts.Values))
				return;

			diffs.WriteToLog(LocalResources.IDS_PROJECT_MERGE_CATEGORY_SUPPORTFILES, ProjectDiffsLogLevel.Debug);

			//use orthoTemp.dwt
			const string strOrthoMainTemp = "orthoTemp.dwt";

			foreach (Conflict c in diffs.SupportFileConflicts.Values)
			{
				if (!c.Fixed && c.Selected)
				{
					using (ProjectDiffs.Logger log = diffs.NewLogger(c, ProjectDiffsLogLevel.Debug1))
					{
						string srcOrthoStyleSupportFile = null;
						string dstOrthoStyleSupportFile = null;

						if (c.Name == strOrthoMainTemp)
						{
							srcOrthoStyleSupportFile = Path.Combine(tempPrj.ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, c.Name);
							dstOrthoStyleSupportFile = Path.Combine(ProjectDirectory, OrthosFolderName, OrthoSytlesFolderName, c.Name);
						}
						else
						{
							continue;
						}

						switch (c.Type)
						{
							case ConflictType.Added:
							case ConflictType.Modified:
							if (File.Exists(srcOrthoStyleSupportFile))
							{
								//Copy model space
								if (Project.CopyFile(srcOrthoStyleSupportFile, dstOrthoStyleSupportFile))
								{
									c.Fixed = true;
								}
							}
							break;

							case ConflictType.Deleted:
								if (Project.DeleteFile(dstOrthoStyleSupportFile))
								{
									c.Fixed = true;
								}
								break;
							}
						}
					}
				}
			}
		#endregion   
    }
}
