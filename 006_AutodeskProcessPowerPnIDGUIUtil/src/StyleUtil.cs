using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;

using System;
using System.Reflection;
using System.Collections.Specialized;
using System.Collections.Generic;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDServices;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.TagFormats;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnPCommonDbxUtilMgd;
using Autodesk.ProcessPower.PnIDMgd;

using Autodesk.ProcessPower.PnPCommonUiUtil;
using Autodesk.ProcessPower.PnPCommonMgd;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;


namespace Autodesk.ProcessPower.PnIDGUIUtil
{
	/// <summary>
	/// This utility class provides all style related functions.
	/// PnP style is an object having graphical,annotation and tagFormat style.
	/// tagformat style is defined by a format string and a class.
	/// class defines the scope of  style (graphical,tagformat or annotation)
	/// </summary>
	public class StyleUtil
	{
		/// <summary>
		/// This is the top-level key in the named objects dictionary. Several methods here use the
		/// same text as a literal instead of this field.
		/// </summary>
		public static string PnPDictionaryName = "Autodesk_PNP";

		// PnP Styles are stored in the dictionaries given below
        public const string DICTIONARY_GRAPHICALSTYLES          = "PNP_STYLES";
		public const string DICTIONARY_TAGFORMAT			    = "PNP_TAGFORMAT";
		public const string DICTIONARY_ANNOTATIONSTYLES		    = "PNP_ANNOTATIONSTYLES";
		public const string DICTIONARY_3DANNOTATIONSTYLES	    = "PNP_3DANNOTATIONSTYLES";

		/// <summary>
		/// Validates the style type enum
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool ValidateStyleType(StyleType type)
		{
			// Only these five types are accepted. For any other value,
			// getDictionaryNameForStyeType would yield an empty name.
			if (type == StyleType.eGraphical || type == StyleType.eTagFormat || 
				type == StyleType.e3dAnnotation || type == StyleType.eAnnotation ||
				type == StyleType.eSegmentBreaker)
				return true;
			else
				return false;
		}

		/// <summary>
		/// A utility function to get to any document of the current session.
		/// based on the input that function returns either database of an open document in current session
		/// or the project's document for symbol and styles
		/// </summary>
		/// <param name="db"></param>
		/// <param name="bUseCurrentDoc"></param>
		/// <returns></returns>
		private static bool GetDocDataBase(out Autodesk.AutoCAD.DatabaseServices.Database db, bool bUseCurrentDoc)
		{
			db = null;
			if (bUseCurrentDoc == true)
			{
				Document doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				if(doc == null)
					return false;
				db = doc.Database;
			}
			else 
			{
				// When the services object or its cache file is absent, db stays null and false is
				// returned.
				Services serv = Services.GetServices(); 
				if (serv != null)
				{
					db =  serv.GetSymbolAndStyleCacheFile();
				}
				if(db == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// This function takes a collection of classnames and type of style, and returns the names of PnP styles having the classname passed
		/// This functions works on the "current" document and while using this function the active document must not be changed
		/// It's different from the function of same name(overloaded) where an additional parameter bUseCurrentDoc
		/// bUseCurrentDoc= true implies graphical and annotation styles will be extracted from the active (current) project
		/// bUseCurrentDoc= false implies graphical and annotation styles will be extracted from a "standard" cache project designated at start of the user session
		/// </summary>
		/// <param name="StringCol"></param>
		/// <param name="sInputClassNames"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool GetStylesForClassName(out StringCollection StringCol, StringCollection sInputClassNames, StyleType type)
		{
			return GetStylesForClassName(out StringCol, sInputClassNames, type, true);
		}

		/// <summary>
		/// This function takes a collection of classnames and type of style, and returns the names of PnP styles having the classname passed
		/// This functions works on the "current" document and while using this function the active document must not be changed
		/// It's different from the function of same name(overloaded) where an additional parameter bUseCurrentDoc
		/// bUseCurrentDoc= true implies graphical and annotation styles will be extracted from the active (current) project
		/// bUseCurrentDoc= false implies graphical and annotation styles will be extracted from a "standard" cache project designated at start of the user session
		/// </summary>
		/// <param name="StringCol"></param>
		/// <param name="sInputClassNames"></param>
		/// <param name="enumStyleType"></param>
		/// <param name="bUseCurrentDoc"></param>
		/// <returns></returns>
		public static bool GetStylesForClassName(out StringCollection StringCol, StringCollection sInputClassNames, StyleType enumStyleType, bool bUseCurrentDoc)
		{
			// StringCol is created first, so callers always get a non-null collection, even when
			// false is returned.
			StringCol = new StringCollection();

			if(ValidateStyleType(enumStyleType)==false)
				return false;

			if(sInputClassNames == null)
				return false;
			if(sInputClassNames.Count < 1)
				return false;

			Database db=null;
			// bRet is reused as the result and only becomes false again on an exception. A
			// successful run with no matches returns true with an empty collection.
			bool bRet = GetDocDataBase(out db, bUseCurrentDoc);
			if(!bRet || db == null)
				return false;
			
			// eSegmentBreaker shares the annotation dictionary, as mapped in
			// getDictionaryNameForStyeType.
			string strDictionaryName = getDictionaryNameForStyeType(enumStyleType);

			try
			{
				using (Transaction xAc =db.TransactionManager.StartOpenCloseTransaction())
				{
					// Open NOD, PnP dictionary and corresponding sub dictionary for reading
					DBDictionary NOD = (DBDictionary)xAc.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					// GetAt throws when a dictionary is missing. The catch below then turns this
					// into a false result while StringCol stays empty.
					DBDictionary PnPDic = (DBDictionary)xAc.GetObject(NOD.GetAt("Autodesk_PNP"), OpenMode.ForRead);
					DBDictionary StyleDic = (DBDictionary)xAc.GetObject(PnPDic.GetAt(strDictionaryName), 
						OpenMode.ForRead);

					// declare iteration variables
					Style style=null;
					TagFormat tagFormat=null;
					string sStyleClassName=string.Empty, sStyleName=string.Empty;

					// iterate through all styles
					foreach (DBDictionaryEntry dbEntry in StyleDic)
					{
						// Tag format entries are TagFormat objects, while every other type is read
						// as Style. The cast depends on the type, and both expose ClassName.
						if(enumStyleType != StyleType.eTagFormat)
						{
							// actually get the style
							style = (Style)xAc.GetObject(StyleDic.GetAt(dbEntry.Key), OpenMode.ForRead, false);
							if(style == null)
								continue;
							sStyleName = dbEntry.Key;
							sStyleClassName = style.ClassName;
						}
						else
						{
							// actually get the Tag Format
							tagFormat = (TagFormat)xAc.GetObject(StyleDic.GetAt(dbEntry.Key), OpenMode.ForRead, false);
							if(tagFormat == null)
								continue;
							sStyleName = dbEntry.Key;
							sStyleClassName = tagFormat.ClassName;

						}
						// do processing on style
						if (!string.IsNullOrEmpty(sStyleClassName))
						{
							for (int i=0; i<sInputClassNames.Count;i++)
							{
								// The match ignores case. If the same class name appears more than
								// once in the input, the style name is added once per occurrence,
								// so the output can hold duplicates.
								if (string.Compare(sInputClassNames[i], sStyleClassName, StringComparison.OrdinalIgnoreCase) == 0)
								{
									if (!string.IsNullOrEmpty(sStyleName))
										StringCol.Add(sStyleName);
								}
							}
						}
					}
					xAc.Commit();
				}
			}
			catch
			{
				bRet = false;
			}
			return bRet;
		}

		/// <summary>
		/// Given a style type (Graphical , Annotation) and the name of the style, this function return the ObjectId of that style from the PnP Cache file
		/// </summary>
		/// <param name="strStyleName"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static ObjectId GetStyleIdFromName(string strStyleName, StyleType type)
		{
			ObjectId objId = ObjectId.Null;

			switch (type)
			{
				case StyleType.eAnnotation:
				case StyleType.e3dAnnotation:
					try
					{
						// The second argument is true for both annotation types and false for
						// graphical. eTagFormat and eSegmentBreaker fall through and return
						// ObjectId.Null.
						objId = StyleUtils.GetStyleIdFromName(strStyleName, true, false);
					}
					catch (Autodesk.AutoCAD.Runtime.Exception e)
					{
						// AutoCAD runtime errors are reported to the caller only as ObjectId.Null.
						Autodesk.AutoCAD.Runtime.ErrorStatus err = e.ErrorStatus;
						objId = ObjectId.Null;
					}
					break;

				case StyleType.eGraphical:
					try
					{
						objId = StyleUtils.GetStyleIdFromName(strStyleName, false, false);
					}
					catch (Autodesk.AutoCAD.Runtime.Exception e)
					{
						Autodesk.AutoCAD.Runtime.ErrorStatus err = e.ErrorStatus;
						objId = ObjectId.Null;
					}
					break;
			}
			return objId;
		}

		/// <summary>
		/// Given the a block definition name , this function returns its ObjectId
		/// This function looks for the block definition in active document first
		/// next it looks for the block definition in the PROJECT cache file (accessilble through symbol and style cache ddf file accessible from PnID services)
		/// and copies it into the active document
		/// </summary>
		/// <param name="sBlockdefName"></param>
		/// <returns></returns>
		public static ObjectId GetObjectIdFromBlockdefName(string sBlockdefName)
		{
			ObjectId objId = ObjectId.Null;
			Database dbUsed2 = null;
			if(!GetDocDataBase(out dbUsed2, true) || dbUsed2==null)
				return objId;
		
			try
			{
				ObjectId objIdDb =ObjectId.Null;
				using (Transaction xAc = dbUsed2.TransactionManager.StartOpenCloseTransaction())
				{
					objIdDb = dbUsed2.BlockTableId;
					BlockTable bt = xAc.GetObject(dbUsed2.BlockTableId, OpenMode.ForRead) as BlockTable;

					foreach(ObjectId bObjId in bt)
					{
						BlockTableRecord btr = xAc.GetObject(bObjId, OpenMode.ForRead) as BlockTableRecord;
						// Names are compared ignoring case, and the first matching record wins.
						if(string.Compare(btr.Name, sBlockdefName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							objId = btr.Id;
							break;
						}
					}
					xAc.Commit();
				}
				// When the block already exists in the drawing, its id is returned and the cache
				// is never opened.
				if (!objId.IsNull)
				{
					return objId;
				}
				// else look in the project and insert into drawing and return its id
				Database dbProj = null;
				if(!GetDocDataBase(out dbProj, false) || dbProj==null)
					return objId;

				// This is reached only when the name was not found in the active drawing. The
				// symbol and style cache is then searched with the same case-insensitive rule.
				using (Transaction xAc = dbProj.TransactionManager.StartOpenCloseTransaction())
				{
					BlockTable bt = xAc.GetObject(dbProj.BlockTableId, OpenMode.ForRead) as BlockTable;

					ObjectId bObjIdInProj =ObjectId.Null;
					foreach(ObjectId bObjId in bt)
					{
						BlockTableRecord btr = xAc.GetObject(bObjId, OpenMode.ForRead) as BlockTableRecord;
						if(string.Compare(btr.Name, sBlockdefName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							bObjIdInProj = btr.Id;
							break;
						}
					}
					if (!bObjIdInProj.IsNull)
					{
						// COPY THE BLOCK DEFINIITON FROM PROJECT DATABASE TO THE DOCUMENT DATABASE
						ObjectIdCollection bObjIds = new ObjectIdCollection();
						bObjIds.Add(bObjIdInProj);
						IdMapping idMap = new IdMapping();

					// The clone writes into the active document's database, so that document is
					// locked for the duration of the write.
					using (ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
					{
						// Undo recording is switched off only around the clone, so the copied
						// definition is not recorded as an undoable change in the drawing.
						dbUsed2.DisableUndoRecording(true);
						// Clones the cache block definition into the drawing's block table
						// (objIdDb). With DuplicateRecordCloning.Ignore, a record of the same name
						// already in the drawing is kept. idMap then maps the cache id to the id
						// in the drawing, which is read on the next lines.
						dbProj.WblockCloneObjects(bObjIds, objIdDb, idMap,DuplicateRecordCloning.Ignore,false);
						dbUsed2.DisableUndoRecording(false);
						objId = idMap[bObjIdInProj].Value;

						using (OpenCloseTransaction xAcMod = dbUsed2.TransactionManager.StartOpenCloseTransaction())
						{
							BlockTableRecord pBTR = xAcMod.GetObject(objId, OpenMode.ForWrite) as BlockTableRecord;
							xAcMod.Commit();
						}
					}
				  }
					xAc.Commit();
				}
			}
			catch
			{
				objId = ObjectId.Null;
			}
			return objId;
		}
		
		/// <summary>
		/// Prompts for a position and places the annotation for the given entity
		/// </summary>
		/// <param name="entityId"></param>
		/// <param name="annotationName"></param>
		/// <param name="DLManager"></param>
		public static void placeAnnotation(ObjectId entityId,string annotationName, DataLinksManager DLManager)
		{
			try
			{
				if (string.IsNullOrEmpty(annotationName))
					return;

				ObjectId annotationId = StyleUtil.GetStyleIdFromName(annotationName, StyleType.eAnnotation);
				if (annotationId.IsNull || annotationId.IsValid == false)
					return;

				Database db=null;
				if(!GetDocDataBase(out db, true) || db==null)
					return;

				//Getting the entity and its point for default insertion location
				Extents3d ext = new Extents3d();
				Autodesk.AutoCAD.Geometry.Point3d insertionPoint;
				using (Transaction xAc =db.TransactionManager.StartOpenCloseTransaction())
				{
					Entity ent = (Entity)xAc.GetObject(entityId, OpenMode.ForRead);
					if(ent !=null)
						ext = ent.GeometricExtents;

					// The default point is the centre of the entity's extents with Z set to 0. For
					// example, extents (0,0)-(10,4) give (5,2,0).
					insertionPoint =  new Autodesk.AutoCAD.Geometry.Point3d(        (ext.MinPoint.X+ext.MaxPoint.X)/2,      (ext.MinPoint.Y+ext.MaxPoint.Y)/2,      0.0     );
					// if line, get closest point
					if (ent is LineSegment)
					{
						// For a line segment, the centre is moved onto the line itself so that the
						// prompt starts on the entity.
						insertionPoint = (ent as LineSegment).GetClosestPointTo(insertionPoint, false);
					}
					xAc.Commit();
				}
				// Creating the point option and getting the point
				PromptPointOptions opt = new PromptPointOptions(Resources.IDS_PROGRAM_SELECT_ANNOTATION_POSITION);
				// The default point is used as the base point of the rubber band during the
				// prompt.
				opt.BasePoint = insertionPoint;
				opt.UseBasePoint = true;
				PromptPointResult result = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetPoint(opt);

				// On a cancelled prompt or any other status, no annotation is created.
				if (result.Status == PromptStatus.OK) 
				{
					Autodesk.AutoCAD.Geometry.Point3d point = result.Value;
					PnIDAnnotation pnidAnnotation = new PnIDAnnotation();
					pnidAnnotation.Create(point,
						annotationId,entityId,
						ObjectId.Null,
						true,false);

					// The leader is added only after Create, since it is built from the new
					// annotation's style, object and target ids.
					addUpdateAnnotationLeader(pnidAnnotation);
				}
			}
			catch
			{
			}
		}

		
		/// <summary>
		/// Adds or updates the leader of the annotation.
		/// the function interacts with another dll (PnIDAssetTool.dll) where a wrapper(PnIDToolUtilWrapper in Autodesk.ProcessPower.PnIDToolUtils) to PnIDToolUtils is defined
		/// </summary>
		/// <param name="annot"></param>
		public static void addUpdateAnnotationLeader(PnIDAnnotation annot)
		{
			Type tf = null;
			string path = RegUtils.GetAcadVerticalPath("PnIDAssetTool.dll");
			string className = "Autodesk.ProcessPower.PnIDToolUtils.PnIDToolUtilWrapper";
			string methodName = "addUpdateAnnotaionLeader";
			// The tool assembly is loaded by path and called through reflection. If the type is
			// not found, no leader is added and no error is raised.
			Assembly myasm = Assembly.LoadFrom(path);
			if (myasm != null)
				tf = myasm.GetType(className);

			if (tf != null)
			{
				// The method must be public and static. Its arguments are passed in the order
				// style id, annotation id, target id.
				tf.InvokeMember(methodName,
					BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public,
					null, null, new object[] { annot.StyleId, annot.ObjectId, annot.TargetId });
			}

		}

		/// <summary>
		/// given a style name and type, this function returns the class of that style extracted from current document
		/// </summary>
		/// <param name="strStyleName"></param>
		/// <param name="type"></param>
		/// <param name="b2d"></param>
		/// <returns></returns>
		public static string GetClassFromStyleType(string strStyleName, StyleType type, bool b2d)
		{
			return GetClassFromStyleType(strStyleName, type, true, b2d);
		}
	
		/// <summary>
		/// given a style name and type, this function returns the class of that style
		/// if b2d= false and the style is for tagformat, it's extracted from the piping project
		/// otherwise, if bUseCurrentDoc= true, the information is extracted from current active document and
		/// if bUseCurrentDoc= false, the information is extracted from a global standard project cache
		/// </summary>
		/// <param name="strStyleName"></param>
		/// <param name="enumStyleType"></param>
		/// <param name="bUseCurrentDoc"></param>
		/// <param name="b2d"></param>
		/// <returns></returns>
		public static string GetClassFromStyleType(string strStyleName, StyleType enumStyleType, bool bUseCurrentDoc, bool b2d)
		{
			string strReturnClass = string.Empty;
			if(ValidateStyleType(enumStyleType) == false)
				return strReturnClass;

			Database db=null;
			// Non-2D tag formats are read from the "Piping" project part, not from a drawing
			// database. In that case bUseCurrentDoc is ignored.
			if (!b2d && enumStyleType == StyleType.eTagFormat)
			{
				try
				{
					Project project = PlantApplication.ProjectPart("Piping");
					if (project == null)
						return string.Empty;
					string strFormatString = string.Empty;
					string strClass = string.Empty;
					project.GetTagFormat(strStyleName, out strClass, out strFormatString);
					return strClass;
				}
				catch
				{
					return string.Empty;
				}
			}

			if(!GetDocDataBase(out db, bUseCurrentDoc) || db==null)
				return strReturnClass;

			string strReturn = strReturnClass;
			
			string strDictionaryName = getDictionaryNameForStyeType(enumStyleType);

			try
			{
				using (Transaction xAc =db.TransactionManager.StartOpenCloseTransaction())
				{
					// Open NOD, PnP dictionary and corresponding style dictionary for reading
					DBDictionary NOD = (DBDictionary)xAc.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    DBDictionary PnPDic = (DBDictionary)xAc.GetObject(NOD.GetAt("Autodesk_PNP"), OpenMode.ForRead);
					DBDictionary StyleDic = (DBDictionary)xAc.GetObject(PnPDic.GetAt(strDictionaryName), OpenMode.ForRead);

					// GetAt throws for an unknown name. The empty catch below then returns an
					// empty string.
					ObjectId objId = StyleDic.GetAt(strStyleName);
					if(objId != ObjectId.Null)
					{
						if(enumStyleType == StyleType.eTagFormat)
						{
							strReturn = ((TagFormat)xAc.GetObject(objId, OpenMode.ForRead)).ClassName;
						}
						else
						{
							strReturn = ((Style)xAc.GetObject(objId, OpenMode.ForRead)).ClassName;
						}
					}

					xAc.Commit();
				}
			}
			catch
			{
			}
			return strReturn;
		}

		/// <summary>
		/// Given a tagFormat name, this function return its format string
		/// </summary>
		/// <param name="strStyleName"></param>
		/// <returns></returns>
		public static string getFormatString(string strStyleName)
		{
			return getFormatString(strStyleName, true);
		}
		
		/// <summary>
		/// Given a style type, this function returns the corrsponding PnP Style dictionary name 
		/// </summary>
		/// <param name="enumStyleType"></param>
		/// <returns></returns>
		public static string getDictionaryNameForStyeType(StyleType enumStyleType)
		{
			string strDictionaryName=string.Empty;

			switch (enumStyleType)
			{
				case StyleType.eGraphical:
					strDictionaryName = DICTIONARY_GRAPHICALSTYLES;
					break;
				case StyleType.eTagFormat:
					strDictionaryName = DICTIONARY_TAGFORMAT;
					break;
				case StyleType.eAnnotation:
					strDictionaryName = DICTIONARY_ANNOTATIONSTYLES;
					break;
				case StyleType.e3dAnnotation:
					strDictionaryName = DICTIONARY_3DANNOTATIONSTYLES;
					break;
				case StyleType.eSegmentBreaker:
					strDictionaryName = DICTIONARY_ANNOTATIONSTYLES;	
					break;
			}
			return strDictionaryName;
		}

		/// <summary>
        /// This function looks up the given tag format in the current document and returns its format string.
        /// If the tag format is not found then it will return empty string.
		/// </summary>
		/// <param name="strTagFormatName"></param>
		/// <returns></returns>
		public static string getTagFormatString(string strTagFormatName)
		{
			string strReturn = string.Empty;

			Database db=null;
			if(!GetDocDataBase(out db, true) || db==null)
				return strReturn;

			// The id lookup is done by InternalUtility by name. A null id leaves the result as an
			// empty string.
			ObjectId tagFormatId = InternalUtility.getTagFormatIdByName(strTagFormatName);
			if(tagFormatId != ObjectId.Null)
			{
				using (Transaction xAc =db.TransactionManager.StartOpenCloseTransaction())
				{
					strReturn = ((TagFormat)xAc.GetObject(tagFormatId, OpenMode.ForRead)).FormatString;
					xAc.Commit();
				}
			}
			return strReturn;
		}

		/// <summary>
		/// Given a tagFormat name, this function return its format string
		/// If bUseCurrentDoc = true, the information is extracted from current document
		/// if bUseCurrentDoc = false, the information is extracted from the standard project cache
		/// </summary>
		/// <param name="strStyleName"></param>
		/// <param name="bUseCurrentDoc"></param>
		/// <returns></returns>
		public static string getFormatString(string strStyleName, bool bUseCurrentDoc)
		{
			string strReturn = string.Empty;

			Database db=null;
			if(!GetDocDataBase(out db, bUseCurrentDoc) || db==null)
				return strReturn;

			string strFormatString = strReturn;

			try
			{
				using (Transaction xAc =db.TransactionManager.StartOpenCloseTransaction())
				{
					// Open NOD, PnP dictionary and corresponding style dictionary for reading
					DBDictionary NOD = (DBDictionary)xAc.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    DBDictionary PnPDic = (DBDictionary)xAc.GetObject(NOD.GetAt("Autodesk_PNP"), OpenMode.ForRead);
					DBDictionary TagFormatDic = (DBDictionary)xAc.GetObject(PnPDic.GetAt(DICTIONARY_TAGFORMAT), OpenMode.ForRead);

					ObjectId objId = TagFormatDic.GetAt(strStyleName);
					if(objId != ObjectId.Null)
					{
						strFormatString = ((TagFormat)xAc.GetObject(objId, OpenMode.ForRead)).FormatString;
					}

					xAc.Commit();
				}
			}
			catch (Autodesk.AutoCAD.Runtime.Exception)
			{
				// A missing dictionary or tag format name raises an AutoCAD exception. The user is
				// shown a message, and an empty string is returned.
				System.Windows.Forms.MessageBox.Show(Resources.IDS_PROGRAM_TAG_FORMAT_NOT_FOUND + strStyleName);
			}
			return strFormatString;
		}

		#region Update Styles in the Style Dictionaries

		/// <summary>
		/// This function updates the project styles with old class name to new class name
		/// </summary>
		/// <param name="sOldClassName"></param>
		/// <param name="sNewClassName"></param>
		/// <param name="bUseCurrentDoc"></param>
		/// <returns></returns>
		public static bool UpdateProjectStyles(string sOldClassName, string sNewClassName, bool bUseCurrentDoc)
		{
			if(string.IsNullOrEmpty(sOldClassName) || string.IsNullOrEmpty(sNewClassName))
				return false;

			// The results of the three updates are ignored, so true means only that both names
			// were non-empty. 3D annotation styles are not included.
			UpdateProjectStyles(sOldClassName, sNewClassName, StyleType.eGraphical, bUseCurrentDoc);
			UpdateProjectStyles(sOldClassName, sNewClassName, StyleType.eAnnotation, bUseCurrentDoc);
			UpdateProjectStyles(sOldClassName, sNewClassName, StyleType.eTagFormat, bUseCurrentDoc);
			return true;
		}

		/// <summary>
		/// This function changes the class name of the PnP styles of the given type from the old class name to the new one
		/// if bUseCurrentDoc= true, the styles of the active document are updated
		/// if bUseCurrentDoc= false, the styles of the standard project cache are updated
		/// </summary>
		/// <param name="sOldName"></param>
		/// <param name="sNewName"></param>
		/// <param name="type"></param>
		/// <param name="bUseCurrentDoc"></param>
		/// <returns></returns>
		private static bool UpdateProjectStyles(string sOldName, string sNewName,
										StyleType type, bool bUseCurrentDoc)
		{
			if(ValidateStyleType(type) == false)
				return false;

			if(string.IsNullOrEmpty(sOldName) || string.IsNullOrEmpty(sNewName) )
				return false;

			// Names that differ only in case are rejected, because the match below ignores case.
			if(string.Compare(sNewName, sOldName, StringComparison.OrdinalIgnoreCase) == 0)
				return false;

			Database db=null;
			bool bRet = GetDocDataBase(out db, bUseCurrentDoc);
			if(!bRet || db==null)
				return false;
			
			string strDictionaryName = getDictionaryNameForStyeType(type);

			try
			{
				// A full transaction is used because objects are modified. If an exception occurs
				// before Commit, disposal rolls back every rename made so far.
				using (Transaction xAc = db.TransactionManager.StartTransaction())
				{
					// Open NOD, PnP dictionary and corresponding sub dictionary for reading
					DBDictionary NOD = (DBDictionary)xAc.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary PnPDic = (DBDictionary)xAc.GetObject(NOD.GetAt("Autodesk_PNP"), OpenMode.ForRead);
					DBDictionary StyleDic = (DBDictionary)xAc.GetObject(PnPDic.GetAt(strDictionaryName), OpenMode.ForRead);

					// declare iteration variables
					Style style=null;
					TagFormat tagFormat=null;
					string sClassName=string.Empty;

					// iterate through all styles
					foreach (DBDictionaryEntry dbEntry in StyleDic)
					{
						if(type == StyleType.eAnnotation || type == StyleType.eGraphical || type == StyleType.eSegmentBreaker)
						{
							// actually get the style
							style = (Style)xAc.GetObject(StyleDic.GetAt(dbEntry.Key), OpenMode.ForWrite, false);
							if(style == null)
								continue;
							sClassName = style.ClassName;
							if(!string.IsNullOrEmpty(sClassName) &&
                                string.Compare(sClassName, sOldName, StringComparison.OrdinalIgnoreCase) == 0)
							{
								style.ClassName = sNewName;
							}
						}
						else if(type == StyleType.eTagFormat)
						{
							// actually get the Tag Format
							tagFormat = (TagFormat)xAc.GetObject(StyleDic.GetAt(dbEntry.Key), OpenMode.ForWrite, false);
							if(tagFormat == null)
								continue;
							sClassName = tagFormat.ClassName;
							if(!string.IsNullOrEmpty(sClassName) &&
                                string.Compare(sClassName, sOldName, StringComparison.OrdinalIgnoreCase) ==0)
							{
								tagFormat.ClassName = sNewName;
							}
						}
					}
					xAc.Commit();
				}
			}
			catch
			{
				bRet = false;
			}
			return bRet;
		}
		#endregion

		/// <summary>
		/// Returns null when any dictionary level is missing, but an empty list when the graphical
		/// dictionary exists with no AssetStyle entries.
		/// </summary>
		public static List<AssetStyle> GetAllAssetStyles(Database db)
		{
			if(null == db)
				return null;

			List<AssetStyle> assetStyles = new List<AssetStyle>();

			using (Transaction xAc = db.TransactionManager.StartTransaction())
			{
				DBDictionary namedObjDic = xAc.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
				if(null == namedObjDic)
				{
					return null;
				}

				if(!namedObjDic.Contains(PnPDictionaryName))
				{
					return null;
				}
				DBDictionary pnPDic = xAc.GetObject(namedObjDic.GetAt(PnPDictionaryName),OpenMode.ForRead)as DBDictionary;
				if(null == pnPDic)
				{
					return null;
				}

				if(!pnPDic.Contains(DICTIONARY_GRAPHICALSTYLES))
				{
					return null;
				}
				DBDictionary StyleDic = xAc.GetObject(pnPDic.GetAt(DICTIONARY_GRAPHICALSTYLES), OpenMode.ForRead) as DBDictionary;
				if(null == StyleDic)
				{
					return null;
				}

				// iterate through all styles
				foreach(DBDictionaryEntry dbEntry in StyleDic)
				{
					// Entries in the graphical dictionary that are not AssetStyle objects are
					// skipped.
					AssetStyle assetStyle = xAc.GetObject(dbEntry.Value, OpenMode.ForRead, false) as AssetStyle;
					if(null == assetStyle)
					{
						continue;
					}
					assetStyles.Add(assetStyle);
				}

				xAc.Commit();
			}

			return assetStyles;
		}

		/// <summary>
		/// Unlike GetAllAssetStyles, every key in the graphical dictionary is listed, without
		/// checking the object type.
		/// </summary>
		public static List<string> GetAllAssetStyleNames(Database db)
		{
			if(null == db)
				return null;

			List<string> assetStyleNames = new List<string>();

			using (Transaction xAc = db.TransactionManager.StartTransaction())
			{
				DBDictionary namedObjDic = xAc.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
				if(null == namedObjDic)
				{
					return null;
				}

				if(!namedObjDic.Contains(PnPDictionaryName))
				{
					return null;
				}
				DBDictionary pnPDic = xAc.GetObject(namedObjDic.GetAt(PnPDictionaryName),OpenMode.ForRead)as DBDictionary;
				if(null == pnPDic)
				{
					return null;
				}
        // For Asset Styles the graphical dictionary is required.
				if(!pnPDic.Contains(DICTIONARY_GRAPHICALSTYLES))
				{
					return null;
				}
				DBDictionary StyleDic = xAc.GetObject(pnPDic.GetAt(DICTIONARY_GRAPHICALSTYLES), OpenMode.ForRead) as DBDictionary;
				if(null == StyleDic)
				{
					return null;
				}

				// iterate through all styles
				foreach(DBDictionaryEntry dbEntry in StyleDic)
				{
					assetStyleNames.Add(dbEntry.Key);
				}

				xAc.Commit();
			}

			return assetStyleNames;
		}
	}
}
