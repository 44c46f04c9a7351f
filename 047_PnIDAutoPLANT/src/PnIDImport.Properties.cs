/*
 * Copies imported AutoPLANT entity data into a Plant P&ID drawing. SetProperties maps entity
 * properties through the section and class mappings onto the object's data-links row. It fills
 * drawing properties that are still empty through m_DwgAcquisitions and m_DwgAcquisitionValues,
 * and splits the Tag into its format fields. CreateAnnotations rebuilds text and attributed block
 * annotations as P&ID annotations and attaches them to the target. It then calls CreateAnnoLeader,
 * which turns a nearby line into a leader. Each source id that is handled is added to
 * convertedEnts.
 */
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PnID_AutoPLANT
{
	public partial class PnIDImport
	{
		#region PnId metadata

		//
		// Create/update PnId properties
		//
		public int SetProperties(PpObjectId ppId, AutoPlantEntity ent, Section.PropertiesMapping secMapping, Section.PropertiesMapping dscMapping, bool bExisting)
		{
			// A result of -1 means the object has no data-links row; the method returns 1 without
			// changing anything.
			int rowId = PlantPnIDProject.DataLinksManager.FindAcPpRowId(ppId);
			if (rowId == -1)
			{
				return 1;
			}

			return SetProperties(rowId, ent, secMapping, dscMapping, bExisting);
		}

		/// <summary>
		/// Returns the number of failed writes. The drawing-acquisition pass runs for every call,
		/// but when bExisting is true the method returns before any entity property is written.
		/// </summary>
		public int SetProperties(int rowId, AutoPlantEntity ent, Section.PropertiesMapping secMapping, Section.PropertiesMapping dscMapping, bool bExisting)
		{
			Dictionary<string, string> dict = ent.Properties;

			DataLinksManager dataLinksManager = PlantPnIDProject.DataLinksManager;

			PnPTable table = null;

			string drawingGuid = null;

			// Only pairs whose drawing value is still empty are filled. The value is then cached
			// in m_DwgAcquisitionValues, so the first entity that supplies a value wins and later
			// calls skip that pair.
			foreach (KeyValuePair<PnPObjectProperty, PnPDrawingProperty> item in m_DwgAcquisitions)
			{
				if (String.IsNullOrEmpty(m_DwgAcquisitionValues[item.Value]) == true)
				{
					// The row's class table is resolved lazily, at most once per call. A failure
					// leaves it null.
					if (table == null)
					{
						try
						{
							string className = dataLinksManager.GetObjectClassname(rowId);

							table = dataLinksManager.GetPnPDatabase().Tables[className];
						}
						catch
						{
						}
					}

					// Without the class table no pair can be matched, so the whole acquisition
					// loop stops.
					if (table == null)
					{
						break;
					}

					if (table.IsKindOf(item.Key.ClassName) == true)
					{
						string value = null;

						foreach (KeyValuePair<string, string> kvp in dict)
						{
							string mapping = null;

							// The key is looked up in the section mapping first; because of
							// short-circuiting, the class mapping is consulted only when that
							// lookup fails. Keys found in neither mapping are ignored.
							if (((secMapping != null) && (secMapping.TryGetValue(kvp.Key, out mapping) == true)) ||
								((dscMapping != null) && (dscMapping.TryGetValue(kvp.Key, out mapping) == true)))
							{
								// An empty mapping keeps the source key: "TAG_NO" mapped to ""
								// stays "TAG_NO", while "TAG_NO" mapped to "Tag" becomes "Tag".
								string propertyName = String.IsNullOrEmpty(mapping) == true ? kvp.Key : mapping;

								if (String.Compare(propertyName, item.Key.PropertyName, StringComparison.OrdinalIgnoreCase) == 0)
								{
									value = kvp.Value;

									break;
								}
							}
						}

						if (String.IsNullOrEmpty(value) == false)
						{
							// The value is cached before the drawing write, so a write that throws
							// still marks the acquisition as filled.
							m_DwgAcquisitionValues[item.Value] = value;

							try
							{
								// The active document's drawing GUID is fetched once and reused
								// for later pairs in the same call.
								if (drawingGuid == null)
								{
									int drawingId = dataLinksManager.GetDrawingId(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);

									drawingGuid = dataLinksManager.GetDrawingGuid(drawingId);
								}

								PlantPnIDProject.SetDrawingPropertyValue(drawingGuid, item.Value.CategoryName, item.Value.PropertyName, value);
							}
							catch
							{
							}
						}
					}
				}
			}

			if (bExisting == true)
			{
				return 0;
			}

			if (dict == null)
			{
				return 0;
			}

			int status = 0;

			StringCollection propertyNames = new StringCollection();

			StringCollection propertyValues = new StringCollection();

			string tagValue = null;

			string tagProperty = null;

			// Every mapped pair except the one that maps to Tag goes into a single batch. If
			// several keys map to Tag, the last one enumerated wins.
			foreach (KeyValuePair<string, string> kvp in dict)
			{
				string mapping = null;

				if (((secMapping != null) && (secMapping.TryGetValue(kvp.Key, out mapping) == true)) ||
					((dscMapping != null) && (dscMapping.TryGetValue(kvp.Key, out mapping) == true)))
				{
					string propertyName = String.IsNullOrEmpty(mapping) == true ? kvp.Key : mapping;

					if (String.Compare(propertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
					{
						tagValue = kvp.Value;

						tagProperty = kvp.Key;
					}
					else
					{
						propertyNames.Add(propertyName);

						propertyValues.Add(kvp.Value);
					}
				}
			}

			// A failure of the whole batch adds only 1 to status.
			if (propertyNames.Count > 0)
			{
				try
				{
					dataLinksManager.SetProperties(rowId, propertyNames, propertyValues);
				}
				catch
				{
					WriteLog("Error: failed to set properties.", -1);

					status++;
				}
			}

			// The Tag is applied in three steps: its format fields first, then the Tag itself,
			// then the annotation properties.
			if (String.IsNullOrEmpty(tagValue) == false)
			{
				bool bSetAnnoProps = false;

				try
				{
					// The tag value is tokenized against the class's tag format string. Fields
					// taken from TargetObject that have a value become separate properties on the
					// row.
					string tagFormat = TagUtil.GetTagFormat(dataLinksManager, rowId);

					if (String.IsNullOrEmpty(tagFormat) == false)
					{
						string tagFormatString = StyleUtil.getTagFormatString(tagFormat);

						if (String.IsNullOrEmpty(tagFormatString) == false)
						{
							FormatField[] tokenizedFields = new FormatToolsUtil().TokenizeValueAgainstFormatString(tagFormatString, tagValue, true, rowId, dataLinksManager);

							if (tokenizedFields != null)
							{
								propertyNames.Clear();

								propertyValues.Clear();

								foreach (FormatField field in tokenizedFields)
								{
									if ((field.meSource == FormatSource.SOURCE_TARGET_OBJECT) && (String.IsNullOrEmpty(field.msValue) == false) &&
										(String.Compare(field.msClassOrCategory, "TargetObject", StringComparison.OrdinalIgnoreCase) == 0))
									{
										propertyNames.Add(field.msPropertyName);

										propertyValues.Add(field.msValue);
									}
								}

								if (propertyNames.Count > 0)
								{
									// The flag is set before the write, so the annotation pass
									// depends on fields being found, not on this write succeeding.
									bSetAnnoProps = true;

									dataLinksManager.SetProperties(rowId, propertyNames, propertyValues);
								}
							}
						}
					}
				}
				catch
				{
					WriteLog("Error: failed to set tag properties.", -1);

					status++;
				}

				try
				{
					propertyNames.Clear();

					propertyValues.Clear();

					// The Tag is written alone, in its own try block, so a tokenizing failure
					// doesn't stop it.
					propertyNames.Add("Tag");

					propertyValues.Add(tagValue);

					dataLinksManager.SetProperties(rowId, propertyNames, propertyValues);
				}
				catch
				{
					WriteLog("Error: failed to set tag value.", -1);

					status++;
				}

				// Annotation properties are written only when tag fields were found and the key
				// that held the tag is not one of them. They use the same mapping rules as above.
				if ((bSetAnnoProps == true) && (ent.AnnoProperties != null) && (ent.AnnoProperties.ContainsKey(tagProperty) == false))
				{
					propertyNames.Clear();

					propertyValues.Clear();

					foreach (KeyValuePair<string, string> kvp in ent.AnnoProperties)
					{
						string mapping = null;

						if (((secMapping != null) && (secMapping.TryGetValue(kvp.Key, out mapping) == true)) ||
							((dscMapping != null) && (dscMapping.TryGetValue(kvp.Key, out mapping) == true)))
						{
							string propertyName = String.IsNullOrEmpty(mapping) == true ? kvp.Key : mapping;

							propertyNames.Add(propertyName);

							propertyValues.Add(kvp.Value);
						}
					}

					if (propertyNames.Count > 0)
					{
						try
						{
							dataLinksManager.SetProperties(rowId, propertyNames, propertyValues);
						}
						catch
						{
							WriteLog("Error: failed to set annotation properties.", -1);

							status++;
						}
					}
				}
			}

			return status;
		}
		#endregion

		#region Annotation

		/// <summary>
		/// Returns the number of annotations that could not be created. Line ids are collected
		/// first so that any of them can become a leader for any annotation of this entity.
		/// </summary>
		public int CreateAnnotations(Section.ClassDsc dsc, Section sec, AutoPlantEntity ent, PartType partType, ObjectId dbId, ObjectIdCollection convertedEnts)
		{
			int status = 0;

			ObjectIdCollection annoLines = new ObjectIdCollection();

			foreach (ObjectId annoId in ent.AnnotationIds)
			{
				if (annoId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Line))) == true)
				{
					annoLines.Add(annoId);
				}
			}

			// Text becomes a simple annotation and an attributed block becomes a styled
			// annotation. A Polyline2d is kept as converted. Anything else only has its xdata
			// removed.
			foreach (ObjectId annoId in ent.AnnotationIds)
			{
				using (PnIDAnnotation annotation = new PnIDAnnotation())
				{
					if (annoId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(DBText))) == true)
					{
						using (Transaction tr = annoId.Database.TransactionManager.StartOpenCloseTransaction())
						{
							try
							{
								DBText text = tr.GetObject(annoId, OpenMode.ForRead) as DBText;

								// The continue still passes through finally, so the transaction
								// commits. Empty text is skipped without counting as a failure.
								if (String.IsNullOrEmpty(text.TextString) == true)
								{
									continue;
								}

								annotation.CreateSimple(text.Position, text.Rotation, text.TextString, dbId);

								// After CreateSimple, the source's text properties are copied onto
								// the new text and its string is set again.
								DBText newText = tr.GetObject(annotation.ObjectId, OpenMode.ForWrite) as DBText;

								CopyTextProperties(text, newText);

								newText.TextString = text.TextString;
							}
							catch
							{
							}
							finally
							{
								tr.Commit();
							}
						}
					}
					else if (annoId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))) == true)
					{
						ObjectId oldBlockId = ObjectId.Null;

						string blockName = null;

						Scale3d scale = new Scale3d(1.0, 1.0, 1.0);

						bool bHasAttributes = false;

						using (Transaction tr = annoId.Database.TransactionManager.StartOpenCloseTransaction())
						{
							try
							{
								BlockReference bref = tr.GetObject(annoId, OpenMode.ForRead) as BlockReference;

								oldBlockId = bref.BlockTableRecord;

								blockName = bref.Name;

								scale = bref.ScaleFactors;

								// A block without attributes is not converted.
								if ((bref.AttributeCollection != null) && (bref.AttributeCollection.Count > 0))
								{
									bHasAttributes = true;
								}
							}
							catch
							{
							}

							tr.Commit();
						}

						if (bHasAttributes == false)
						{
							RemoveXdata(annoId); // just in case

							continue;
						}

						Section.AnnoDsc anno = null;

						// The style is matched by block name, ignoring case. An unmatched block
						// gets a style added to the section, named class plus block (class "Pump",
						// block "TAG1" gives "Pump TAG1"), so later entities reuse it.
						foreach (Section.AnnoDsc d in sec.AnnotationStyles)
						{
							if (String.Compare(d.Block, blockName, StringComparison.OrdinalIgnoreCase) == 0)
							{
								anno = d;

								break;
							}
						}

						if (anno == null)
						{
							string styleName = dsc.Name + " " + blockName;

							WriteLog(String.Format("Warning: annotation block {0} isn't listed in the section {1}", blockName, sec.Name), -1);

							anno = new Section.AnnoDsc(styleName, blockName, dsc.Name, false);

							sec.AnnotationStyles.Add(anno);
						}

						ObjectId annoStyleId = ObjectId.Null;

						try
						{
							// An exception is treated the same as a missing style.
							annoStyleId = PnIDStyleUtils.GetStyleIdFromName(anno.Name, true);
						}
						catch (System.Exception)
						{
							annoStyleId = ObjectId.Null;
						}

						// When the style doesn't exist yet, the block is converted into an
						// annotation block named block + "_annotation". For bubbles, this entity's
						// Polyline2d ids are passed along as leaders. A style is then built from
						// the block with the source's scale.
						if (annoStyleId.IsNull == true)
						{
							ObjectIdCollection leaders = new ObjectIdCollection();

							if (anno.IsBubble == true) // look for a bubble
							{
								foreach (ObjectId id in ent.AnnotationIds)
								{
									if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline2d))) == true)
									{
										leaders.Add(id);
									}
								}
							}

							annoStyleId = ConvertAnnotationBlock(blockName + "_annotation", false, annoId, dsc, sec, leaders, anno.IsBubble);

							if (annoStyleId.IsNull == false)
							{
								// create the annotation style
								annoStyleId = CreateAnnoStyle(anno, annoStyleId, scale);
							}
						}

						if (annoStyleId.IsNull == false)
						{
							using (Transaction tr = annoId.Database.TransactionManager.StartOpenCloseTransaction())
							{
								try
								{
									BlockReference bref = tr.GetObject(annoId, OpenMode.ForRead) as BlockReference;

									// The new annotation is inserted at the source block's
									// position, and the source's insert properties are copied onto
									// it.
									annotation.Create(bref.Position, annoStyleId, dbId);

									BlockReference newBref = tr.GetObject(annotation.ObjectId, OpenMode.ForWrite) as BlockReference;

									CopyInsertProperties(bref, newBref, dsc, sec);
								}
								catch
								{
								}

								tr.Commit();
							}
						}
					}
					else if (annoId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline2d))) == true)
					{
						// hold on to it

						convertedEnts.Add(annoId);

						continue;
					}
					else // something else we don't understand
					{
						RemoveXdata(annoId); // just in case

						continue;
					}

					// A null ObjectId means neither branch produced an annotation.
					if (annotation.ObjectId.IsNull == true)
					{
						++status;

						WriteLog("Error: Failed to create annotation", -1);
					}
					else
					{
						// The source is recorded as converted. The annotation is registered on the
						// target only if it is an Asset or a LineSegment.
						convertedEnts.Add(annoId);

						using (Transaction tr = annoId.Database.TransactionManager.StartOpenCloseTransaction())
						{
							try
							{
								DBObject obj = tr.GetObject(dbId, OpenMode.ForWrite);

								if (obj is Asset)
								{
									((Asset)obj).AddAnnotation(annotation.ObjectId);
								}
								else if (obj is LineSegment)
								{
									((LineSegment)obj).AddAnnotation(annotation.ObjectId);
								}
							}
							catch
							{
							}

							tr.Commit();
						}

						CreateAnnoLeader(annotation.ObjectId, dbId, annoLines, convertedEnts);
					}
				}
			}

			return status;
		}
		#endregion

		#region Annotation leader

		/// <summary>
		/// Turns at most one line into a leader between the target and a block-reference
		/// annotation. It does nothing when there are no lines, the annotation is not a block
		/// reference, or the target is neither an Asset nor a LineSegment.
		/// </summary>
		public void CreateAnnoLeader(ObjectId annoId, ObjectId targetId, ObjectIdCollection lineIds, ObjectIdCollection convertedEnts)
		{
			if (lineIds.Count == 0)
			{
				return;
			}

			if (annoId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(BlockReference))) == false)
			{
				return;
			}

			if ((targetId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Asset))) == false) &&
				(targetId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(LineSegment))) == false))
			{
				return;
			}

			using (Transaction tr = annoId.Database.TransactionManager.StartOpenCloseTransaction())
			{
				try
				{
					BlockReference annoRef = tr.GetObject(annoId, OpenMode.ForRead) as BlockReference;

					Entity target = tr.GetObject(targetId, OpenMode.ForRead) as Entity;

					foreach (ObjectId lineId in lineIds)
					{
						Line line = tr.GetObject(lineId, OpenMode.ForRead) as Line;

						Point3d start = line.StartPoint;

						Point3d end = line.EndPoint;

						// A zero-length line has no direction and is skipped.
						if (start == end)
						{
							continue;
						}

						Vector3d vec = end - start;

						Point3d annoPt = Point3d.Origin;

						Point3d targetPt = Point3d.Origin;

						// If either closest point can't be found, the line is skipped.
						if ((GetClosestPoint(annoRef, start, vec, out annoPt, false) == false) ||
							(GetClosestPoint(target, start, vec, out targetPt, false) == false))
						{
							continue;
						}

						// The end nearer the target is chosen, and startDis becomes the larger of
						// two gaps: target to its end, and annotation to the other end. Example:
						// for a line of length 9, with the start 1 from the target and the end 2
						// from the annotation, the larger gap is 2 ≤ 3, so the leader runs from
						// start to end.
						bool bStartPtPick = true;

						double startDis = start.DistanceTo(targetPt);

						double annoStartDis = start.DistanceTo(annoPt);

						if (startDis > annoStartDis)
						{
							bStartPtPick = false;

							startDis = annoStartDis;

							annoStartDis = (end.DistanceTo(targetPt));
						}
						else
						{
							annoStartDis = line.EndPoint.DistanceTo(annoPt);
						}

						if (startDis < annoStartDis)
						{
							startDis = annoStartDis;
						}

						if (startDis <= (vec.Length / 3))
						{
							Leader leader = new Leader();

							// The first vertex is the line end on the target side; the second is
							// on the annotation side.
							leader.AppendVertex(bStartPtPick == true ? start : end);

							leader.AppendVertex(bStartPtPick == true ? end : start);

							leader.SetPropertiesFrom(line);

							BlockTable bt = tr.GetObject(annoId.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

							BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

							ms.AppendEntity(leader);

							tr.AddNewlyCreatedDBObject(leader, true);

							// The line is removed so no later annotation reuses it. The loop
							// breaks right after, so lineIds is not enumerated again after the
							// change.
							lineIds.Remove(lineId);

							convertedEnts.Add(lineId);

							leader.Annotation = annoId;

							break;
						}
					}
				}
				catch
				{
				}

				tr.Commit();
			}
		}

		/// <summary>
		/// Every assignment is in a single try block, so the first one that throws silently skips
		/// all those after it. AlignmentPoint is set after the justification modes.
		/// </summary>
		public void CopyTextProperties(DBText src, DBText dest)
		{
			dest.SetPropertiesFrom(src);

			try
			{
				dest.Height = src.Height;

				dest.HorizontalMode = src.HorizontalMode;

				dest.IsMirroredInX = src.IsMirroredInX;

				dest.IsMirroredInY = src.IsMirroredInY;

				dest.Justify = src.Justify;

				dest.Normal = src.Normal;

				dest.Oblique = src.Oblique;

				dest.Position = src.Position;

				dest.Rotation = src.Rotation;

				dest.TextStyleId = src.TextStyleId;

				dest.Thickness = src.Thickness;

				dest.VerticalMode = src.VerticalMode;

				dest.WidthFactor = src.WidthFactor;

				dest.AlignmentPoint = src.AlignmentPoint;
			}
			catch
			{
			}
		}
		#endregion

		/// <summary>
		/// Appends 1, 2, and so on until the name is free in bt and, when pssBt is given, in pssBt
		/// too. For example, if "Valve" and "Valve1" exist, the result is "Valve2".
		/// </summary>
		public string MakeUniqueBlockName(string name, BlockTable bt, BlockTable pssBt)
		{
			string blockName = name;

			int i = 0;

			while (true)
			{
				if ((bt.Has(blockName) == false) && ((pssBt == null) || (pssBt.Has(blockName) == false)))
				{
					break;
				}

				++i;

				blockName = String.Format("{0}{1}", name, i);
			}

			return blockName;
		}

		/// <summary>
		/// Turns a mapped tag into a format expression: "LINE_NO" mapped to "LineNumber" gives
		/// "#(TargetObject.LineNumber)", and an empty mapping keeps "LINE_NO". A tag found in
		/// neither mapping returns null.
		/// </summary>
		public string TranslateTag(string tag, Section.ClassDsc dsc, Section sec)
		{
			string newTag = null;

			string propertyName = null;

			if (((sec.Properties != null) && (sec.Properties.TryGetValue(tag, out propertyName) == true)) ||
				((dsc.ExtraProperties != null) && (dsc.ExtraProperties.TryGetValue(tag, out propertyName) == true)))
			{
				newTag = String.IsNullOrEmpty(propertyName) == true ? tag : propertyName;

				newTag = "#(TargetObject." + newTag + ")";
			}

			return newTag;
		}
	}
}
