/*
 * Keeps the ISO attribute (ATR) settings and the isometric style's drawing content in step with
 * AutoCAD drawings. In one direction, attributes are read from a drawing into a cache and merged
 * into the ATR table. The ATR file and the style are saved, and then the attributes are written to
 * the ISO configuration. In the other direction, the settings are reloaded from the ISO engine.
 * Model space is cleared, except for preserved items, and then the drawing area, the no-draw areas
 * and the north arrow are redrawn from cached data. Shared static state ties the steps together:
 * the lazily built ATR manager, the attribute-to-property map, and the found-north-arrow flag,
 * which erasing sets and drawing the arrow consumes, so erasing must run first.
 */
using System;
using System.Xml.XPath;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.PnID3dConDBProject;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnP3dPartsRepository;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.LogicalPipingNetworkDB;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnPSchemaManager;
using ADWin = Autodesk.Windows;
using adUtils = Autodesk.AutoCAD.Internal.Utils;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        /// <summary>
        /// Reads the property recorded on an attribute definition. It opens the definition's
        /// extension dictionary, fetches the Xrecord stored under ISOATRDEFKEY and converts the
        /// first typed value to a string. It returns true only when that string is non-empty; every
        /// early exit leaves property empty.
        /// </summary>
        static private bool HasPropertyRecorded(AttributeDefinition atrDef, Transaction tr, out string property)
        {
            property = string.Empty;
            ObjectId  id = atrDef.ExtensionDictionary;
            // A null id means no extension dictionary was ever created. An erased dictionary is
            // treated the same way, so no stale record is read.
            if ( ObjectId.Null == id || id.IsEffectivelyErased )
                return false;

            DBDictionary dict = (DBDictionary)tr.GetObject(atrDef.ExtensionDictionary, OpenMode.ForRead);
            if ( !dict.Contains(ISOATRDEFKEY) )
                return false;

            Xrecord item = (Xrecord)tr.GetObject(dict.GetAt(ISOATRDEFKEY), OpenMode.ForRead);

            if ( item == null )
                return false;

            TypedValue[] aTypedVal = item.Data.AsArray();
            if ( null== aTypedVal )
                return false;
            // Convert.ToString maps a null value to an empty string, so a null first value falls
            // through to the false result below rather than throwing.
            property = Convert.ToString(aTypedVal[0].Value) ;
            if( string.IsNullOrEmpty(property))   
                return false;
            return true;
        }

        #region Action

        /// <summary>
        /// Use the ATR(Attribute) settings to set the related title block attribute properties value.
        /// </summary>
        public static void WriteAttributes()
        {
            // The three steps run in a fixed order: cache the drawing's attributes, merge and save
            // the ATR file, then write the configuration. An exception in any step skips the
            // remaining steps silently.
            try
            {
                ReadAttributesFromDwgToCache();

                WriteATRDatasToATRFile();

                WriteATRDatasToConfigFile();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Same sequence as the parameterless overload, but it reads from the given database
        /// instead of the active one. A null database does nothing.
        /// </summary>
        public static void WriteAttributes( Database db )
        {
            if ( null== db)
                return;
            try
            {
                ReadAttributesFromDwgToCache( db );

                WriteATRDatasToATRFile();

                WriteATRDatasToConfigFile();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// set the title block
        /// </summary>
        public static void SetTitleBlockSymbol(string strTitleBlockSymbol)
        {
            // SetConfigIterators runs before the interactor is used, and the change is saved under
            // the current style name. Exceptions are swallowed, so the caller gets no signal that
            // the save failed.
            try
            {
                SetConfigIterators();

                PnPIsoSettingsAccess.IsoSettingsInteractor.SetTitleBlockSymbol(strTitleBlockSymbol);
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Set Bom Template name in configuration file.
        /// </summary>
        public static void SetBOMTemplateName(string strTableTemplateName)
        {
            // Follows the same prepare, write, save sequence as SetTitleBlockSymbol, with
            // exceptions swallowed.
            try
            {
                SetConfigIterators();
                PnPIsoSettingsAccess.IsoSettingsInteractor.WriteCurrentBOMTemplateType(strTableTemplateName);
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Get the attribute definition's property with the specified tag.
        /// </summary>
        private static string GetAttributeProperty(string tag)
        {
            // Returns null when the attribute-to-property map has not been built by
            // SetupAtrsMapping, or when no predefined attributes exist. Callers can tell those
            // cases apart from an empty-string result, which means a key with no mapping.
            if( null == m_atrsMappingForATR || m_atrsMappingForATR.Count < 0 )
                return null;
            
            // The tag is first resolved to a key by a case-insensitive match against the
            // predefined title block attributes; the first match wins. An unmatched tag leaves the
            // key empty, and the empty key then goes to the map lookup below.
            Collection<IsoTitleBlockAttribute> atrAtrs = PnPIsoSettingsAccess.IsoSettingsInteractor.GetPredefinedAttributes();
            if (null == atrAtrs || atrAtrs.Count <= 0)
                return null;

            string  strProperty = string.Empty;
            string strKey       = string.Empty;
            foreach ( IsoTitleBlockAttribute titleblock in atrAtrs )
            {
                if ( 0 == string.Compare( tag, titleblock.Tag, StringComparison.OrdinalIgnoreCase) )
                {
                    strKey = titleblock.Key;
                    break;
                }
            }

            //The property of these attributes need not to be set.
            if (0 == string.Compare(strKey, "REVISION", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "PROJECT-IDENTIFIER", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "DATE-DMY", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "PIPING-SPEC", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "AREA", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "DRAWINGNAME", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "Count", StringComparison.OrdinalIgnoreCase)
                || 0 == string.Compare(strKey, "Index", StringComparison.OrdinalIgnoreCase)
                )
            {
                // For these keys the key itself is returned in place of a mapped property. For
                // example, a tag whose predefined key is "AREA" yields "AREA".
                return strKey;
            }

            // A linear case-insensitive scan is used because the dictionary was built with the
            // default, case-sensitive comparer, so an indexer lookup would miss keys that differ
            // only in case.
            foreach( KeyValuePair<string, string> pair in m_atrsMappingForATR )
            {
                string strAttribute = pair.Key;
                if( 0 == string.Compare(strKey, strAttribute, StringComparison.OrdinalIgnoreCase) )
                {
                    strProperty = pair.Value;
                    break;
                }
            }

            // Empty when the key has no entry in the map.
            return strProperty;
        }

        /// <summary>
        /// Rebuilds the attribute-name to property map from the current ATR table. Only rows whose
        /// property is non-empty and contains a dot are kept: a row with property "X.Y" is mapped,
        /// while one with "X" is skipped. A missing manager or an empty table leaves the previous
        /// map untouched.
        /// </summary>
        private static void SetupAtrsMapping()
        {
            try
            {
                if (null== ATRSettingsMgr )
                    return;

                ArrayList ATRTable = ATRSettingsMgr.ATRTable ;
                if ( null == ATRTable || ATRTable.Count <= 0 )
                    return;

                // The existing dictionary is reused and cleared, so a rebuild never keeps entries
                // from an earlier style.
                if ( null== m_atrsMappingForATR )
                    m_atrsMappingForATR = new Dictionary<string, string>();
                else
                {
                    if( m_atrsMappingForATR.Count > 0 )
                        m_atrsMappingForATR.Clear();
                }

                foreach ( ATRData data in ATRTable )
                {
                    string strProperty = data.Property;
                    if (string.IsNullOrEmpty(strProperty))
                        continue;
                    if ( !strProperty.Contains(".") )
                        continue;

                    string strAttribute = data.Attribute;
                    // Add throws on a duplicate attribute name. The catch below then returns,
                    // leaving the map holding only the rows before the duplicate.
                    m_atrsMappingForATR.Add( strAttribute, strProperty );
                }
            }
            catch
            {
                return;
            }    
        }
        #endregion

        #region ATR Settings
        /// <summary>
        /// Built on first access from the current ISO style's ATR file path and cached in
        /// m_atrSettingsMgr. When there is no style, or construction throws, it returns null and
        /// leaves the field null, so the next access tries again.
        /// </summary>
        public static PnPIsoATRSettingsManager ATRSettingsMgr
        {
            get
            {
                if (null == m_atrSettingsMgr)
                {
                    string strIsoStyle = GetCurrentIsoStyle();

                    if( string.IsNullOrEmpty(strIsoStyle) )
                        return null;

                    string strAtrXmlPath = string.Empty;

                    strAtrXmlPath = PnPIsoFilePathsManager.GetATRFilePath(strIsoStyle, true);

                    try
                    {
                        m_atrSettingsMgr = new PnPIsoATRSettingsManager(strAtrXmlPath, strIsoStyle);
                    }
                    catch
                    {
                        return null;
                    }

                }

                return m_atrSettingsMgr;
            }
        }

        /// <summary>
        /// Dropping the cached manager makes the next ATRSettingsMgr access rebuild it from
        /// whatever style is then current.
        /// </summary>
        public static void ResetATRSettingsMananger()
        {
            m_atrSettingsMgr = null;
        }

        #endregion
        #region ISO Settings Read/Write

        /// <summary>
        /// Unlike the other writers, this has no try block, so a failure in the interactor or in
        /// the save reaches the caller.
        /// </summary>
        public static void WriteToEngine()
        {
            SetConfigIterators();
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteConfig();
            PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings( PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
        }

        /// <summary>
        /// Rebuilds the active drawing from the ISO engine settings. The erase step must come
        /// first, because it caches the north arrow's placement and sets the flag that
        /// DrawNorthArrowSymbol later consumes. Without an active document it returns without doing
        /// anything.
        /// </summary>
        public static void ReadFromEngine( )
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if( null == doc )
                return;
            Database db = doc.Database;
            // Undo recording is off for the whole rebuild, so the erasures and redraws do not
            // become undo steps. It is turned back on below in every case, because the catch
            // swallows all exceptions.
            db.DisableUndoRecording(true);
            try
            {
                // PushDbmod saves the drawing's modified state; the PopDbmod in finally restores
                // it, so the rebuild does not by itself mark the drawing as changed.
                doc.PushDbmod();
                using (doc.LockDocument())
                {
                    //1. Erase all objs in dwg except the blocks used for linework.
                    EraseAllObjs( doc );

                    {      
                        //Populate table datas from ISO engine into graph enhanced dwg.
                        PopulateTableDatas( doc );
                    }

                    //2. Read settings from ISO engine to cache--ISO engine and ISOUIUtils.IsoSettings
                    ReadSettingsToCache( doc );

                    //3. Apply Cache to dwg.
                    ApplyCacheToDwg( doc );

                }
            }//try
            catch
            {
            }//catch
            finally
            {
                // Runs even when a step throws, so the push and pop always stay paired.
                doc.PopDbmod();          
            }//finally

            db.DisableUndoRecording(false);
        }

        /// <summary>
        /// Write atr defined in dwg into ATR file, and eventually write atr datas into Config File.
        /// </summary>
        private static void WriteATRDatasToConfigFile()
        {
            // The interactor must be prepared by SetConfigIterators before WriteAttributes, and
            // the result is saved under the current style name. Exceptions are swallowed.
            try{
                SetConfigIterators();
                PnPIsoSettingsAccess.IsoSettingsInteractor.WriteAttributes();
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Merges the drawing's attributes with the ATR table, keyed by attribute name, and saves
        /// the result. Drawing attributes go in first, so they win any name clash. ATR rows whose
        /// name is already present with the same property are dropped as duplicates. A row with the
        /// same name but a different property is cloned under a new id, and filename-format prefix
        /// properties that named it are pointed at the clone. Example: drawing "LINE"→"A.B" and
        /// table "LINE"→"A.C" produce a clone of the table row.
        /// </summary>
        private static void WriteATRDatasToATRFile()
        {
            if (null == ATRSettingsMgr)
                return;

            // A null table is replaced by a new list, so the merge below never has to check for
            // null.
            ArrayList listAtrData = ATRSettingsMgr.ATRTable ?? new ArrayList();

            // Use the same logic for user defined ATRs also. 
            // Since user defined ATRs are stored in xml offline using file like the filebased ATRs, use the same code logic
            Dictionary<string,ATRData> mapAtrData = new Dictionary<string,ATRData>();
            List<ATRData> attributesInDWG = Commands.AttributeList;
            if (attributesInDWG.Count > 0)
            {
                string strProperty = string.Empty;
                foreach (ATRData atrData in attributesInDWG)
                {
                    strProperty = atrData.Property;
                    // Drawing attributes with no property, or bound to Drawing.FileName, are not
                    // taken from the drawing. A table row with the same name can still enter the
                    // map through the loop below.
                    if (!string.IsNullOrEmpty(strProperty) && string.Compare(strProperty, "Drawing.FileName", StringComparison.OrdinalIgnoreCase) != 0)
                        mapAtrData.TryAdd(atrData.Attribute, atrData);
                }
            }

            // Renames are collected here and applied only after the loop, so every Name comparison
            // in the loop is made against the original attribute names.
            Dictionary<IsoModelPropertyInName, string>  mapFilenameProperies = new Dictionary<IsoModelPropertyInName, string>();
            var filenameFormatConfig = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.FileNameFormat as IsoNameFormatConfig;
            Collection<IsoModelPropertyInName> fileNameProps = filenameFormatConfig.PrefixModelProperties;
            // Ids for clones start at this value and increase by one per clone; for example 40,
            // then 41.
            int nextIdForNewAtr = GenerateAttributeId();
            foreach ( ATRData atrData in listAtrData )
            {
                // TryAdd returns false only when the name is already in the map, which is the case
                // that needs the property comparison below.
                if ( !mapAtrData.TryAdd(atrData.Attribute, atrData))
                {
                    if (mapAtrData[atrData.Attribute].Property != atrData.Property)
                    {
                        // Two attributes in ATR file with same name, but different property
                        // This can happen in case of user defined attributes and can lead to crash when saving content to XML 
                        // To resolve this potential crash create a new attribute with name same as existing one and a unique id
                        // Update corresponding filename format to point to new attribute
                        ATRData atrDataNew = atrData.CloneWithNewAttributeId(nextIdForNewAtr++);
                        mapAtrData.Add(atrDataNew.Attribute, atrDataNew);

                        foreach (var fileNameProp in fileNameProps)
                        {
                            // When this match happens, it is likely the user defined ATR
                            if (fileNameProp.Name == atrData.Attribute)
                                mapFilenameProperies.Add(fileNameProp, atrDataNew.Attribute);
                        }
                    }
                }
            }

            foreach (var propMap in mapFilenameProperies)
            {
                propMap.Key.Name = propMap.Value;  // Change the filename format property to point to new attribute
            }
            // The list is cleared and refilled in place, so the manager's ATRTable, being the same
            // list when it was non-null, holds the merged set before SaveAllChanges runs.
            listAtrData.Clear();
            listAtrData.AddRange(mapAtrData.Values);

            // The style is saved as well as the ATR file, so the redirected filename-format names
            // persist together with the renamed attributes.
            PnPIsoSettingsAccess.CurrentIsoTypeSettings.SaveIsoStyle();
            ATRSettingsMgr.SaveAllChanges();
        }

        private static void ReadSettingsToCache( Document doc )
        {
            // Loads the engine's configuration into the settings interactor; SetConfigIterators
            // must run first, as in every other interactor call.
            SetConfigIterators();
            PnPIsoSettingsAccess.IsoSettingsInteractor.ReadConfig();
        }

        /// <summary>
        /// Draws from cached data in a fixed order: drawing area, north arrow block, then the north
        /// arrow update using the cached Commands.NAData.
        /// </summary>
        private static void ApplyCacheToDwg( Document doc )
        {
            Database db = doc.Database;
            if( null == db )
                return;

            //1. Area
            DrawTheDrawAreas( db );

            //2. North Arrow
            DrawNorthArrowSymbol( db );

            //3. Update North Arrow
            UpdateNorthArrow( db, Commands.NAData );
        }

        /// <summary>
        /// Draw drawing area.
        /// Draw no drawing areas.
        /// </summary>
        public static void DrawTheDrawAreas( Database db )
        {
            Transaction tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (null != bt)
                    {
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        if (null != btr)
                        {
                            //draw areas
                            Point3dCollection pt3dCollection = null;
                            ObjectId oid = ObjectId.Null;
                            AreaData areaData = Commands.DrawArea;
                            if( ( 0.0 != areaData.Height) && (0.0 != areaData.Width) )
                            {
                                pt3dCollection = SetVetextPts( areaData.m_AreaRec );
                                oid = AppendAreaToDB( db, pt3dCollection, AreaType.DrawArea );
                                if( ObjectId.Null != oid )
                                {
                                    // Written back so Commands holds the id of the newly appended
                                    // area entity.
                                    areaData.m_AreaId = oid;
                                    Commands.DrawArea = areaData; //Catch the DrawingArea
                                    Commands.m_doesDrawAreaExist = true;
                                    Commands.NotifyRibbon( true);

                                    List<AreaData> noDrawAreaList = Commands.NoDrawAreas;
                                    List<AreaData> noDrawingAreasTmp = new List<AreaData>();

                                    if ( ( null != noDrawAreaList) && ( 0 < noDrawAreaList.Count ) )
                                    {
                                        foreach (AreaData noDrawArea in noDrawAreaList)
                                        {
                                            // Each redrawn area carries over only the rectangle
                                            // and the name from the cached entry, together with
                                            // its new entity id.
                                            AreaData redrawnArea = new AreaData();
                                            redrawnArea.m_AreaRec = noDrawArea.m_AreaRec;
                                            pt3dCollection = SetVetextPts( noDrawArea.m_AreaRec );//Recompute
                                            oid = AppendAreaToDB( db, pt3dCollection, AreaType.NoDrawArea );
                                            if( ObjectId.Null != oid )
                                            {
                                                redrawnArea.m_AreaId = oid;
                                                redrawnArea.Name = noDrawArea.Name;
                                                noDrawingAreasTmp.Add( redrawnArea);
                                            }
                                        }
                                    }

                                    // The list is replaced as a whole, so any no-draw area whose
                                    // append returned a null id drops out of the cache.
                                    Commands.NoDrawAreas = noDrawingAreasTmp; //Catch the noDrawingAreas
                                }
                            }
                            else
                            {
                                Commands.m_doesDrawAreaExist = false;
                                Commands.NotifyRibbon( false);
                            }
                        }
                    }
                    tr.Commit();
                }//try
                catch(System.Exception e)
                {
                    // Any exception aborts the transaction and returns, without changing the
                    // ribbon state.
                    tr.Abort();
                    return;
				}//catche
            }
        }

        /// <summary>
        /// Draw table areas.
        /// </summary>
        public static void DrawTableAreas( Database db)
        {
            // Appends one entity for each cached table area that has non-zero height and width.
            // Areas with a zero dimension keep their previous id.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (null != bt)
                    {
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        if (null != btr)
                        {
                            //draw table areas
                            Point3dCollection pt3dCollection = null;
                            ObjectId oid = ObjectId.Null;
                            List<TableArea> tableAreas = Commands.TableAreas ;
                            // Returning inside the using block disposes the transaction without
                            // committing it; nothing has been written at that point.
                            if ((null == tableAreas) || (0 >= tableAreas.Count))
                                return;

                            AreaData areaData;
                            foreach ( TableArea tableArea in tableAreas )
                            {
                                areaData = tableArea.TableAreaData;
                                if ((0.0 != areaData.Height) && (0.0 != areaData.Width))
                                {
                                    pt3dCollection = SetVetextPts(areaData.m_AreaRec);
                                    oid = AppendTableAreaToDB(db, pt3dCollection, tableArea.index);
                                    if (ObjectId.Null != oid)
                                    {
                                        areaData.m_AreaId = oid;
                                    }
                                }

                                // Written back for every table area, whether or not it was
                                // redrawn, so the list stays aligned with Commands.TableAreas.
                                tableArea.TableAreaData = areaData;
                            }
                        }//if
                    }//if
                    tr.Commit();
                }//try
                catch (System.Exception e)
                {
                    tr.Abort();
                    return;
                }//catche
            }//using
        }

        /// <summary>
        /// Inserts the north arrow only when the erase step found one (the flag) and
        /// CopyNorthArrowBlockToDb succeeds. The new reference uses the cached position, scale and
        /// rotation. If the "NorthArrow" block is missing, the indexer throws and the transaction
        /// is aborted.
        /// </summary>
        public static void DrawNorthArrowSymbol(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (null != bt)
                    {
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        if (null != btr)
                        {
                            if (m_bFoundNorthArrowInDwt == true && CopyNorthArrowBlockToDb(db))
                            {
                                // The flag is cleared before insertion, so a second call does not
                                // add a duplicate arrow. A failure after this point also leaves it
                                // cleared.
                                m_bFoundNorthArrowInDwt = false;
                                ObjectId id = bt["NorthArrow"];
                                if (id != ObjectId.Null)
                                {
                                    var naData = Commands.NAData;

                                    //create blockref for north arrow                               
                                    var br = new BlockReference(naData.Position, id);
                                    br.ScaleFactors = naData.ScaleFactors;
                                    br.Rotation = naData.Rotation;
                                    id = btr.AppendEntity(br);
                                    // Applied after AppendEntity, once the reference belongs to
                                    // the database.
                                    br.SetDatabaseDefaults(db);
                                    tr.AddNewlyCreatedDBObject(br, true);

                                    CreateExtensionDictionary(br, tr);

                                    // Records the new reference's id on the cached north arrow
                                    // data and marks the arrow as present.
                                    if (id != ObjectId.Null)
                                    {
                                        naData.NorthArrowId = id;
                                        Commands.m_doesNorthArrowExist = true;
                                    }
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
                catch (System.Exception e)
                {
                    tr.Abort();
                    return;
                }
            }
        }

        /// <summary>
        /// Erase all ISO related objs in the model space
        /// Bypass objs for those drwg under external dwt template and the block of Title Block.
        /// </summary>
        /// <param name="doc"></param>
        private static void EraseAllObjs( Document doc )
        {
            Database db = doc.Database;

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                BlockTableRecordEnumerator btrEnumerator = null;
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (null != bt)
                    {
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        if (null != btr)
                        {
                            btrEnumerator = btr.GetEnumerator();
                            while (btrEnumerator.MoveNext())
                            {
                                Entity ent = tr.GetObject(btrEnumerator.Current, OpenMode.ForRead) as Entity;
                                if (null == ent) continue;

                                if (ent is BlockReference)
                                {
                                    // Table derives from BlockReference, so tables also arrive in
                                    // this branch and are separated here.
                                    Table table = ent as Table;
                                    if (null == table)
                                    {
                                        BlockReference br = ent as BlockReference;
                                        //to prevent the block of titleblock from erasing.
                                        if( 0 == string.Compare( br.Name, PnPIsoSettingsAccess.IsoSettingsInteractor.TitleBlockSymbol, StringComparison.OrdinalIgnoreCase) )
                                            continue;

                                        if ( bt.Has( "NorthArrow" ) )
                                        {
                                            ObjectId id = bt["NorthArrow"];
                                            // DynamicBlockTableRecord refers to the dynamic
                                            // block's base definition, so anonymous instances of a
                                            // dynamic north arrow still match the "NorthArrow"
                                            // record.
                                            if ( br.IsDynamicBlock && ( br.DynamicBlockTableRecord == id) )
                                            {
                                                // msdn for dynamic block:blockref.dynamicblocktablerecord
                                                //We found the north arrow here. 
                                                //We have it in the external Dwt or in the drw drawing itself.
                                                //We cache its position and while drawing we draw that north arrow at this cached position.
                                                m_bFoundNorthArrowInDwt = true;
                                                Commands.NAData = new NorthArrowData { Position = br.Position, Rotation = br.Rotation, ScaleFactors = br.ScaleFactors };
                                                //Fix conflicting RXdictionary key error
                                                br.UpgradeOpen();
                                                if (br.ExtensionDictionary == ObjectId.Null)
                                                {
                                                    CreateExtensionDictionary(br, tr);
                                                }
                                                DBDictionary extDict = (DBDictionary)tr.GetObject(br.ExtensionDictionary, OpenMode.ForRead);
                                                // CreateExtensionDictionary runs when the reference
                                                // had no dictionary, or when its dictionary lacks a
                                                // "NorthArrow" entry.
                                                if (!extDict.Contains("NorthArrow"))
                                                {
                                                    CreateExtensionDictionary(br, tr);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ResultBuffer rb = table.XData;
                                        if (rb != null)
                                        {
                                            TypedValue[] tvs = rb.AsArray();
                                            if (tvs != null && tvs.Length > 0)
                                            {
                                                //not erase rbs
                                                continue;
                                            }
                                        }
                                    }
                                }
                                else if ( ent is Hatch )
                                {
                                    ResultBuffer rb = ( ent as Hatch ).XData;
                                    if( null != rb )
                                    {
                                        TypedValue[] tvs = rb.AsArray();
                                        if( null != tvs && 0 < tvs.Length )
                                        {
                                            //not erase rbs
                                            continue;
                                        }
                                    }
                                }
                                //2. Erase objs
                                if (!ent.IsWriteEnabled)
                                    ent.UpgradeOpen();
                                // Erasures take effect only when the transaction commits; an abort
                                // restores every entity.
                                ent.Erase(true);
                            }//while
                        }//if
                    }//if
                    tr.Commit();
                }//try
                catch
                {
                    tr.Abort();
                    return;
                }//catch
                finally
                {
                    // Disposed in finally, so the enumerator is released on success and on abort.
                    if( null != btrEnumerator)
                        btrEnumerator.Dispose();
                }//finally
            }//using
        }

        /// <summary>
        /// Erase all objs in the model space and cache the position of the north arrow.
        /// </summary>
        /// <param name="db"></param>
        public static void EraseAllObjs( Database db )
        {
            if (null == db)
                return;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {


                BlockTableRecordEnumerator btrEnumerator = null;
                try
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (null != bt)
                    {
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        if (null != btr)
                        {
                            btrEnumerator = btr.GetEnumerator();

                            while (btrEnumerator.MoveNext())
                            {
                                Entity ent = tr.GetObject(btrEnumerator.Current, OpenMode.ForRead) as Entity;
                                if (null == ent) continue;

                                if ( ent is BlockReference)
                                {
                                    BlockReference br = ent as BlockReference;

                                    if ( bt.Has( "NorthArrow" ) )
                                    {
                                        ObjectId id = bt["NorthArrow"];
                                        if ( br.IsDynamicBlock && ( br.DynamicBlockTableRecord == id ) )
                                        {
                                            // msdn for dynamic block:blockref.dynamicblocktablerecord
                                            //We found the north arrow here. 
                                            //We have it in the external Dwt or in the drw drawing itself.
                                            //We cache its position and while drawing we draw that north arrow at this cached position.
                                            m_bFoundNorthArrowInDwt = true;
                                            Commands.NAData = new NorthArrowData { Position = br.Position, Rotation = br.Rotation, ScaleFactors = br.ScaleFactors };
                                        }
                                    }
                                }
                                //2. Erase objs
                                if (!ent.IsWriteEnabled)
                                    ent.UpgradeOpen();
                                ent.Erase(true);
                            }//while
                        }//if
                    }//if
                    tr.Commit();
                }//try
                catch
                {
                    tr.Abort();
                    return;
                }//catch
                finally
                {
                    if( null != btrEnumerator)
                        btrEnumerator.Dispose();
                }//finally
            }//using
        }

        /// <summary>
        /// Delegates to SyncIsoTitleBlockAttributes after the null check.
        /// </summary>
        public static void SyncIsoAttributes(Document doc)
        {
            if ( null== doc  )
                return;

            SyncIsoTitleBlockAttributes( doc );            
        }


        /// <summary>
        /// Queues an ATTSYNC command for the title block named in the drawing. Without a name,
        /// nothing is sent.
        /// </summary>
        public static void SyncIsoTitleBlockAttributes(Document doc)
        {
            if ( null== doc  )
                return;

            string strName = GetIsoTitleBlockName( doc.Database );
            if( string.IsNullOrEmpty(strName) )
                return;
            // The "_." prefix selects the built-in, non-localized command; "N" answers the Name
            // option, and the carriage return ends the block name entry.
            string strCmd = @"_.ATTSYNC N ";
            strCmd += strName;
            strCmd += "\r";
            // SendStringToExecute queues the command text rather than running it, so the
            // attributes are synchronized after this method returns and the current command has
            // finished.
            doc.SendStringToExecute( strCmd, true, false, false );
        }
        #endregion
    }
}
