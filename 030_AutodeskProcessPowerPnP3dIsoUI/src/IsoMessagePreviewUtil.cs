/*
 * Builds a preview of an isometric message drawn inside an enclosure symbol. Each enclosure kind
 * maps to a dynamic block name. GetConvertedPreviewStaticBlock first makes sure that block
 * definition exists in the given drawing, copying the mapped definitions from the project's
 * Plant3dIsoSymbols.dwg if it is missing. It then inserts a hidden reference, writes the message
 * into its first attribute, stretches the matching dynamic property to the text width and converts
 * the result into a static block named static_IsoMessagePreviewSymbol. UpdatePreviewBlockDef later
 * rewrites the attribute text of such a definition.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class IsoMessagePreviewUtil
    {
        public const string RECTANGLLARBOX_BLK_DEF_NAME = "P3dIsoMsgRectangularBox";
        public const string DIAMONDSHAPED_BLK_DEF_NAME = "P3dIsoMsgDiamondShaped";
        public const string DOUBLECIRCLE_BLK_DEF_NAME = "P3dIsoMsgDoubleCircle";
        public const string ELLIPSE_BLK_NAME = "P3dIsoMsgEllipse";
        public const string NOENCLOSURE_BLK_NAME = "P3dIsoMsgNoEnclosure";
        public const string ROUNDENDEDBOX_BLK_NAME = "P3dIsoMsgRoundEndedBox";
        public const string TRIANGULAR_BLK_NAME = "P3dIsoMsgTriangular";
        public const string DIAMONDENDEDBOX_BLK_NAME = "P3dIsoMsgDiamondEndedBox";
        public const string BIPIDENTIFIER_BLK_NAME = "P3dIsoInfoBIPIdentifier";
        public const string CIRCULAR_BLK_NAME = "P3dIsoMsgCircular";

        /// <summary>
        /// Maps each enclosure value to its block definition name. CopyBlockDefsToCurDB reads only
        /// the values, so the blocks named here are exactly the set it tries to copy from the
        /// symbol drawing.
        /// </summary>
        public  static Hashtable EnclosureType_BlkName_Maps = new Hashtable
        {
            {PnPIsoMessageEnclosure.BIPIdentifier ,BIPIDENTIFIER_BLK_NAME },
            {PnPIsoMessageEnclosure.Circular ,CIRCULAR_BLK_NAME },
            {PnPIsoMessageEnclosure.DiamondEndedBox ,DIAMONDENDEDBOX_BLK_NAME },
            {PnPIsoMessageEnclosure.DiamondShaped , DIAMONDSHAPED_BLK_DEF_NAME },
            {PnPIsoMessageEnclosure.DoubleCircle ,DOUBLECIRCLE_BLK_DEF_NAME },
            {PnPIsoMessageEnclosure.Ellipse ,ELLIPSE_BLK_NAME },
            {PnPIsoMessageEnclosure.NoEnclosure ,NOENCLOSURE_BLK_NAME },
            {PnPIsoMessageEnclosure.RectangularBox , RECTANGLLARBOX_BLK_DEF_NAME},
            {PnPIsoMessageEnclosure.RoundEndedBox ,ROUNDENDEDBOX_BLK_NAME},
            {PnPIsoMessageEnclosure.Triangular , TRIANGULAR_BLK_NAME},
        };

        /// <summary>
		/// Convert text returned from UserInputTypeA1 into text that represents how this 
		/// text should appear on the isomatric.
		///	$ = newline
		///	@ = single space character
        /// </summary>
        public static string ConvertToIsoMsg(string text)
        {
            // Null text, empty text or text that is all whitespace after TrimEnd yields an empty
            // string rather than markers.
            if (text == null || string.IsNullOrEmpty(text.TrimEnd()))
            {
                return string.Empty;
            }
            //Replace degree values
            string strConverted = text.Replace('$', '\xB0').Replace('@', '\xb1');

            // Literal '$' and '@' were already swapped for other characters above, so from here on
            // those two characters only mean a line break or a space. For example, "A B\r\nC"
            // becomes "A@B$C". The "\r\n" pair is replaced before a lone '\n', so each line break
            // gives one '$'.
            strConverted = strConverted.Replace(' ', '@').Replace("\r\n", "$").Replace('\n', '$');
            return strConverted;
            
        }

        /// <summary>
        /// Get the block definition Id
        /// Copy block definition to current database
        /// after copy get the objectId to block definition
        /// </summary>
        /// <param name="blkDefId">block Definition Id</param>
        /// <param name="blkDefName">Block definition name</param>
        /// <returns></returns>
        public static bool GetPreviewBlkDef(Database db,ref ObjectId blkDefId,string blkDefName)
        {
            // If the drawing already has the named definition, its id is returned without opening
            // the symbol file.
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var blkTbl = trans.GetObject(db.BlockTableId,OpenMode.ForRead) as BlockTable;
                if (blkTbl.Has(blkDefName))
                {
                    blkDefId = blkTbl[blkDefName];
                    trans.Commit();
                    return true;
                }
            }
            // If the name is not found, the mapped symbol definitions are copied into the drawing
            // and the name is looked up again. The method returns false if the copy fails or the
            // symbol drawing lacks this name.
            var copyresult = CopyBlockDefsToCurDB(db);

            if (copyresult == true)
            {
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    var blkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (blkTbl.Has(blkDefName))
                    {
                        blkDefId = blkTbl[blkDefName];
                        trans.Commit();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copy the block Definitions
        /// from project directory
        /// @Plant3dIsoSymbols.dwg
        /// </summary>
        /// <returns></returns>
        public static bool CopyBlockDefsToCurDB(Database db)
        {
            //symbol file path
            var symbolFilePath = PlantInstance.PlantApplication.ProjectPart("Piping").ProjectDirectory + @"\Isometric\Plant3dIsoSymbols.dwg";
            // If the project has no symbol drawing, the method returns false and callers get no
            // preview.
            if (!File.Exists(symbolFilePath))
                return false;
            // The database is created without default objects because ReadDwgFile fills it. It is
            // not tied to any open document.
            var symbolDB = new Database(false, true);
            try
            {
                symbolDB.ReadDwgFile(symbolFilePath, FileOpenMode.OpenForReadAndAllShare, true, null);
            }
            catch (Exception)
            {
                // If the file cannot be read, the side database is released and failure is
                // reported.
                symbolDB.Dispose();
                return false;
            }

            
            //get objectids from symbol db BlockTableRecords from names
            var blkDefsIds = new ObjectIdCollection();
            using(var trans = symbolDB.TransactionManager.StartTransaction())
            {
                var blkTbl  = trans.GetObject(symbolDB.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Names absent from the symbol drawing are skipped without notice. The id
                // collection may therefore be partial or empty, and the method still returns true.
                foreach (var strBlk in EnclosureType_BlkName_Maps.Values)
                {
                    var blkName = strBlk as string;
                    if (blkTbl.Has(blkName))
                    {
                        blkDefsIds.Add(blkTbl[blkName]);
                    }
                }
                trans.Commit();
            }

            //copy block definitions from symbol db into current db
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var blkTbl = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                
                

                // Undo recording is switched off around the clone, so the copied definitions are
                // not recorded as an undoable step.
                db.DisableUndoRecording(true);
                IdMapping idMap = new IdMapping();
                // Clones the collected definitions into the target block table. With Replace, any
                // definition of the same name already in the drawing is overwritten.
                symbolDB.WblockCloneObjects(blkDefsIds,(blkTbl as Autodesk.AutoCAD.GraphicsInterface.Drawable ).Id, idMap,DuplicateRecordCloning.Replace, false );
                db.DisableUndoRecording(false);

                trans.Commit();
            }
            symbolDB.Dispose();
            return true;
        }

        /// <summary>
        /// Convert block definition to static block
        /// </summary>
        /// <param name="db">AutoCad database</param>
        /// <param name="blkDefId">block definition id which has to be converted to static block</param>
        /// <param name="staticBlkId">static block id</param>
        /// <param name="newMsg">new text to replace the with </param>
        /// <returns></returns>
        public static bool GetStaticBlockFromDynamicalBlockDef(Database db,ObjectId blkDefId,ref ObjectId staticBlkId,string newMsg)
        {
            // A null definition id is rejected before any transaction is opened.
            if (blkDefId == ObjectId.Null || blkDefId.IsNull)
                return false;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var blkTbl = trans.GetObject(db.BlockTableId,OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because a temporary reference is appended to it.
                var msPsSpace = trans.GetObject(blkTbl[BlockTableRecord.ModelSpace] ,OpenMode.ForWrite) as BlockTableRecord;
                var blkDef = trans.GetObject(blkDefId,OpenMode.ForRead) as BlockTableRecord;
                
                //insert dynamical block
                var insPoint = Point3d.Origin;
                // The temporary reference is placed at (100,100,0) and hidden. It is erased again
                // after conversion.
                insPoint = new Point3d(insPoint.X + 100.00, insPoint.Y + 100, insPoint.Z);
                var blkRef =  new BlockReference(insPoint,blkDefId);
                blkRef.Visible = false;
                var dynBlkRefId = msPsSpace.AppendEntity(blkRef );
                trans.AddNewlyCreatedDBObject(blkRef,true);

 
                //set new text
                StringBuilder newSbMsg = new StringBuilder( newMsg);
                bool isTagContinued = false;
                // A message shorter than two characters is padded with "**" while the attribute is
                // measured, so the width is not taken from almost no text. For example, "A" is
                // measured as "A**".
                if (newMsg.Length < 2)
                {
                    isTagContinued = true;
                    newSbMsg.Append("**");
                }
                BlockTableRecordEnumerator enumerator = blkDef.GetEnumerator();
                string strLengthTag = string.Empty;
                double dynLength = 0.00;
                
                    while (enumerator.MoveNext())
                    {
                        // Only the first attribute definition found is used. It becomes an
                        // attribute on the reference, and its tag and measured text width feed the
                        // dynamic property below.
                        var def = trans.GetObject(enumerator.Current, OpenMode.ForRead, false);
                        if (def != null && def is AttributeDefinition)
                        {
                            var attrDef1 = def as AttributeDefinition;
                            var attrRef = new AttributeReference();
                            attrRef.SetAttributeFromBlock(attrDef1, blkRef.BlockTransform);
                            attrRef.TextString = newSbMsg.ToString();
                            strLengthTag = attrRef.Tag;
                            blkRef.AttributeCollection.AppendAttribute(attrRef);
                            trans.AddNewlyCreatedDBObject(attrRef, true);
                            var attGE = attrRef.GeometricExtents;
                            dynLength = attGE.MaxPoint.X - attGE.MinPoint.X;

      
                            if (isTagContinued)
                            {
                                // Remove changes newSbMsg itself, so the padding is gone both from
                                // the attribute and from the text later written into the static
                                // definition.
                                attrRef.TextString = newSbMsg.Remove(newSbMsg.Length - 2, 2).ToString();
                                break;
                            }
                            break;

                        }
                    }
                    foreach (DynamicBlockReferenceProperty prop in blkRef.DynamicBlockReferencePropertyCollection)
                    {
                        // The dynamic property whose name equals the attribute tag, compared
                        // without regard to case, takes the measured width.
                        if (prop.PropertyName.ToUpper().Equals(strLengthTag.ToUpper()))
                        {
                            // A zero width, as with empty text, becomes 0.10 so the property is
                            // not set to zero.
                            if (dynLength.Equals(0.00))
                            {
                                dynLength = 0.10;
                            }
                            prop.Value = dynLength;
                            break;
                        }
                    }

                blkRef.RecordGraphicsModified(true);
                enumerator.Dispose();

                //proceed converting dyanmic block with attribute reference to static block
                if (blkTbl.Has("static_IsoMessagePreviewSymbol"))
                {
                    // Any earlier preview definition of this name is erased first, so that
                    // ConvertToStaticBlock can create it afresh.
                    staticBlkId = blkTbl["static_IsoMessagePreviewSymbol"];
                    var obj = trans.GetObject(staticBlkId, OpenMode.ForWrite);
                    if (obj != null && !obj.IsErased)
                    {
                        obj.Erase();
                    }
                       
                }
                blkRef.Dispose();
                BlockReference blkRef1 = trans.GetObject(dynBlkRefId,OpenMode.ForWrite) as BlockReference;
                // Turns the stretched dynamic reference into a plain block definition named
                // static_IsoMessagePreviewSymbol. The reference itself is no longer needed and is
                // erased on the next line.
                blkRef1.ConvertToStaticBlock("static_IsoMessagePreviewSymbol");
                blkRef1.Erase();

                
                //update the tag of converted static blk's tag
                if (blkTbl.Has("static_IsoMessagePreviewSymbol"))
                {
                    // The attribute definition inside the new static block gets the message as
                    // both its text and its tag. AdjustAlignment then recomputes its placement for
                    // the new string.
                    staticBlkId = blkTbl["static_IsoMessagePreviewSymbol"];
                    var blkDefFinal = trans.GetObject(staticBlkId, OpenMode.ForRead) as BlockTableRecord;
                    enumerator = blkDefFinal.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var def = trans.GetObject(enumerator.Current, OpenMode.ForRead, false);
                        if (def != null && def is AttributeDefinition)
                        {
                            var attrDef1 = def as AttributeDefinition;
                            attrDef1.UpgradeOpen();
                            attrDef1.TextString = newSbMsg.ToString();
                            attrDef1.Tag = newSbMsg.ToString();

                            attrDef1.AdjustAlignment(db);

                            
                            
                            break;
                        }
                    }
                    enumerator.Dispose();
                }
                                             
                // The erase of the temporary reference, the new static definition and its
                // attribute edits are committed together.
                trans.Commit();
                return true;
            }
        }

        /// <summary>
        /// Build the static preview block for the message from the given dynamic block definition
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="dynamcalBlkName"></param>
        /// <param name="newMsg"></param>
        /// <returns></returns>
        public static bool GetConvertedPreviewStaticBlock(Database db,out ObjectId id,string dynamcalBlkName,string newMsg)
        {
            // Turns the '@' space marker from ConvertToIsoMsg back into spaces. '$' line markers
            // are left as they are.
            newMsg = newMsg.Replace("@"," ");
            // The out id stays null whenever a step fails.
            id = ObjectId.Null;
            ObjectId blkDefId = ObjectId.Null;

            // The dynamic definition must be present in the drawing before it can be converted, so
            // the lookup or copy comes first.
            if (GetPreviewBlkDef(db, ref blkDefId, dynamcalBlkName))
            {
                if (!blkDefId.IsNull)
                {
                    if (GetStaticBlockFromDynamicalBlockDef(db, blkDefId, ref id, newMsg))
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// update the  attribute definition in the block definition passed in
        /// </summary>
        /// <param name="blkDefId">Object Id to the block definition</param>
        /// <param name="newMsg">Message to be updated the </param>
        /// <returns></returns>
        public static bool UpdatePreviewBlockDef(Database db, ObjectId id, string newMsg)
        {
            if (id.IsNull)
            {
                return false;
            }
            // Short messages get the same treatment as in the conversion, but are padded with one
            // space on each side. For example, "A" becomes " A ". The length is checked on the
            // original string, which is the same length as after the '@' replacement.
            StringBuilder newSbMsg = new StringBuilder();
            newSbMsg.Append(newMsg.Replace("@", " "));
            if (newMsg.Length < 2)
            {
                newSbMsg.Insert(0, " ");
                newSbMsg.Append(" ");
            }
                
            newMsg = newMsg.Replace("@", " ");

            using(var trans = db.TransactionManager.StartTransaction() )
            {
                BlockTableRecord blkDef = trans.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                var blkDefEnum = blkDef.GetEnumerator();
                // Unlike the conversion, every attribute definition in the block is rewritten, not
                // only the first.
                while (blkDefEnum.MoveNext())
                {
                    var def = trans.GetObject(blkDefEnum.Current, OpenMode.ForRead, false);
                    if (def != null && def is AttributeDefinition)
                    {
                        var attDef = def as AttributeDefinition;
                        attDef.UpgradeOpen();

                        attDef.TextString = newSbMsg.ToString();
                        attDef.Tag = newSbMsg.ToString();
                        attDef.AdjustAlignment(db);                       
                    }
                }
                blkDefEnum.Dispose();
                trans.Commit();
            }
            
            // True is returned for any non-null id, even when the block holds no attribute
            // definition.
            return true;
        }
    }
} 
