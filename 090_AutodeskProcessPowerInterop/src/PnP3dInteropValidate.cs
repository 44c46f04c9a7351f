using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.Interop
{
    public partial class PnP3dInteropValidate
    {
        /// <summary>
        /// The four caches are filled only by InitAndCacheTags, so it must run before any of the
        /// queries below. Each query reads them without reloading.
        /// </summary>
        static StringCollection sp_modelTags;
		static StringCollection sp_modelEquipTags;
        /// <summary>
        /// Each query looks up the owning equipment tag with pidEquipTags[pidTags.IndexOf(tag)], so
        /// it relies on the PID tag and PID equipment-tag collections being index-aligned.
        /// </summary>
        static StringCollection sp_pidTags;
        static StringCollection sp_pidEquipTags;
        /// <summary>
        /// Returns the row ids of PID inline assets whose tag is not found among the cached 3D
        /// tags. It returns null if any step throws.
        /// </summary>
        public static PnPRowIdArray UnmatchedPIDInlines(ICollection<PnPProjectDrawing> drawings)
        {
            PnPRowIdArray retVal = null;
            try
            {
                retVal = new PnPRowIdArray();

				StringCollection equipTags = sp_modelEquipTags;
                StringCollection model3dTags = sp_modelTags;
                Debug.Assert(model3dTags != null);

                PnP3dInteropMapping interopMap = PnP3dInteropMapping.GetInteropMapping();
                Debug.Assert(interopMap != null);
                StringCollection pidDrawingGuids = new StringCollection();
                StringCollection pidDrawingNames = new StringCollection();
                Debug.Assert(pidDrawingGuids != null);
                Debug.Assert(pidDrawingNames != null);

                // A null drawing set means every PID drawing in the project. Otherwise only the
                // drawings owned by the P&ID project are used, and 3D drawings in the set are
                // ignored.
                if (drawings == null)
                    PnP3dInterop.GetPIDDrawingNames(pidDrawingGuids, pidDrawingNames);
                else
                {
                    foreach (PnPProjectDrawing drw in drawings)
                    {
                        if (drw.OwnerProject is PnIdProject)
                        {
                            // it's a PID drawing
                            pidDrawingGuids.Add(drw.DrawingGuid);
							pidDrawingNames.Add(System.IO.Path.GetFileNameWithoutExtension(drw.Name));
                        }
                    }
                }
                // get the mismatched types
                foreach (string drawingGuid in pidDrawingGuids)
                {
                    // get all the PID segments
                    PnPInteropPIDDataItem[] lineGroups = PnP3dInterop.GetPIDLineGroups(drawingGuid);
                    Debug.Assert(lineGroups != null);
                    foreach (PnPInteropPIDDataItem group in lineGroups)
                    {
                        PnPInteropPIDDataItem[] segments = PnP3dInterop.GetPIDLineGroupSegments(group.RowId, drawingGuid);
                        Debug.Assert(segments != null);

                        foreach (PnPInteropPIDDataItem segment in segments)
                        {
                            PnPInteropPIDDataItem[] assets = PnP3dInterop.GetPIDLineSegmentAssets(segment.RowId, true, true);
                            Debug.Assert(assets != null);

                            foreach (PnPInteropPIDDataItem asset in assets)
                            {
                                // One asset can be reached through more than one segment or line
                                // group, so an id already reported is not added a second time.
                                if (retVal.Contains(asset.RowId))
                                    continue;
                                // determine what tag use
                                string pidClassName = PnP3dInterop.GetPIDClassName(asset.RowId);
                                // check if it on the non exclude list of classes ...
                                if (!interopMap.GetPIDClassValidate(pidClassName))
                                    continue;
                                
                                // determine what we are looking for
                                string searchTag = null;
                                // get the correct search tag
                                if (String.IsNullOrEmpty(asset.EquipTagValue))
                                {
                                    // we know it must be an inline asset, so use the raw tag, but if 
                                    // it's an new inline asset it could not have a tag yet, so skip it
                                    // if the tag is empty
                                    searchTag = asset.TagValue;
                                }
                                else
                                {
                                    // its an asset belonging to equipment, we were passed a collapsed
                                    // equip tag, so decorate it
                                    string equipTag = asset.EquipTagValue;
                                    // Nozzle tags are compared in the decorated "nozzle
                                    // (equipment)" form. Nozzle tags repeat across equipment, so
                                    // the bare tag would not be unique.
                                    searchTag = DecorateNozzleTag(asset.TagValue, equipTag);
                                }
                                Debug.Assert(searchTag != null);
                                
                                // if we don't have allowed equipment (or it was un-named)
                                // we cannot check this asset, so skip it
                                if (String.IsNullOrEmpty(searchTag) || searchTag.Contains('?'))
                                    continue;

                                if (model3dTags.Contains(searchTag))
                                    continue;

                                // its unmatched
                                retVal.AddLast(asset.RowId);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
            
        }

        /// <summary>
        /// Maps each 3D row id to its PID row id when the tagged item exists on both sides but the
        /// classes or subtypes do not correspond. It returns null on any exception.
        /// </summary>
        public static Dictionary<int, int> MismatchedTypes(List<int> dwgIds)
        {
            Dictionary<int, int> retVal = null;
            try
            {
                retVal = new Dictionary<int, int>();
                Debug.Assert(retVal != null);

                StringCollection pidEquipTags = sp_pidEquipTags;
				StringCollection pidTags = sp_pidTags;
                Debug.Assert(pidTags != null);

				StringCollection equipTags = sp_modelEquipTags;
                StringCollection model3dTags = sp_modelTags;
                Debug.Assert(model3dTags != null);

                PnP3dInteropMapping interopMap = PnP3dInteropMapping.GetInteropMapping();
                Debug.Assert(interopMap != null);

                DataLinksManager linksManager3d = PnP3dInterop.Get3dLinksManager();
                Debug.Assert(linksManager3d != null);

                foreach (string tag in model3dTags)
                {
                    // Unnamed items carry a "?" in their tag and are skipped, because a match by
                    // tag would be meaningless.
                    if (tag.Contains('?'))
                        continue;

                    // make sure we found the matching item in the pid
                    if (!pidTags.Contains(tag))
						continue;
                        
					string realTag = tag;
					// The equipment tag taken from the PID cache is used to strip the decoration
					// again. The Find calls need the bare nozzle tag together with its equipment.
					// For example, "N1 (E-100)" with "E-100" gives "N1".
					string equipTag = pidEquipTags[pidTags.IndexOf(tag)];
					if (!String.IsNullOrEmpty(equipTag))
						realTag = ExtractNozzleTag(tag, equipTag);

					int pidRowId = PnP3dInterop.FindTaggedItemInPID(realTag, equipTag);
					int modelRowId = PnP3dInterop.FindTaggedItemIn3d(realTag, equipTag);

                    string pidClassName = PnP3dInterop.GetPIDClassName(pidRowId);

                    // knowing what we do about the above, have a leg up on the call below
                    string modelClassName = linksManager3d.GetObjectClassname(modelRowId);
                    // if the class isn't being checked, skip to the next either
                    if (interopMap.IsPIDClassMapped(pidClassName) && !interopMap.GetPIDClassValidate(pidClassName))
                        continue;
                    if (!BelongsToSelectedDrawings(modelRowId, modelClassName, dwgIds, linksManager3d))
                        continue;

                    // check whether the classnames are equivalent - use interop mappings
                    if (!interopMap.IsPIDClassMapped(pidClassName, modelClassName) 
                        || !SubtypesMatch(pidClassName, modelClassName, modelRowId))
                        retVal.Add(modelRowId, pidRowId);
					
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// Same tag pairing as MismatchedTypes. An item is reported when the nominal size differs,
        /// or when any mapped property with a value on both sides differs.
        /// </summary>
        public static Dictionary<int, int> MismatchedProperties(List<int> dwgIds)
        {
            Dictionary<int, int> retVal = null;
            try
            {
                retVal = new Dictionary<int,int>();
                Debug.Assert(retVal != null);

                StringCollection pidEquipTags = sp_pidEquipTags;
                StringCollection pidTags = sp_pidTags;
                Debug.Assert(pidTags != null);

                StringCollection equipTags = sp_modelEquipTags;
                StringCollection model3dTags = sp_modelTags;
                Debug.Assert(model3dTags != null);

                PnP3dInteropMapping interopMap = PnP3dInteropMapping.GetInteropMapping();
                Debug.Assert(interopMap != null);

                DataLinksManager linksMgrPid = PnP3dInterop.GetPIDLinksManager();
                Debug.Assert(linksMgrPid != null);

                DataLinksManager linksManager3d = PnP3dInterop.Get3dLinksManager();
                Debug.Assert(linksManager3d != null);

                foreach (string tag in model3dTags)
                {
                    // Unnamed items carry a "?" in their tag and are skipped.
                    if (tag.Contains('?'))  // the "?" char implies the tag is unnamed
                        continue;

                    if (!pidTags.Contains(tag))
						continue;
					
                    string realTag = tag;
                    string equipTag = pidEquipTags[pidTags.IndexOf(tag)];
                    if (!String.IsNullOrEmpty(equipTag))
                        realTag = ExtractNozzleTag(tag, equipTag);

					int pidRowId = PnP3dInterop.FindTaggedItemInPID(realTag, equipTag);
					int modelRowId = PnP3dInterop.FindTaggedItemIn3d(realTag, equipTag);

					string pidClassName = PnP3dInterop.GetPIDClassName(pidRowId);

					// knowing what we do about the above, have a leg up on the call below
					string modelClassName = linksManager3d.GetObjectClassname(modelRowId);
					// if the class isn't being checked, skip to the next either
					if (!interopMap.GetPIDClassValidate(pidClassName))
						continue;
                    // use interopMap
                    if (!interopMap.IsPIDClassMapped(pidClassName, modelClassName))
                        continue;
					if (!BelongsToSelectedDrawings(modelRowId, modelClassName, dwgIds, linksManager3d))
						continue;

					// at this point know we are interested in the comparison
					StringCollection pidPropNames = new StringCollection();
					StringCollection modelPropNames = new StringCollection();
					// pidPropNames and modelPropNames come back index-aligned, so the PID name for
					// a model property is found by the same position.
					interopMap.GetMappedProperties(pidClassName, pidPropNames, modelPropNames);
					bool sizeMatches = false;
					StringCollection pidNamesToUse = new StringCollection();
					StringCollection modelNamesToUse = new StringCollection();
					// A model property is used only when this row actually has it and its PID
					// counterpart is enabled for validation.
					foreach (string modelPropName in modelPropNames)
					{
						if (String.IsNullOrEmpty(modelPropName))
							continue;
						if (linksManager3d.HasProperty(modelRowId, modelPropName))
						{
							string pidPropName = pidPropNames[modelPropNames.IndexOf(modelPropName)];
							if (!interopMap.GetPIDPropertyValidate(pidClassName, pidPropName))
								continue;
							// if we matched a property to a pid size attribut, just compare the nominal sizes
							if (String.Compare(pidPropName, "Size", true) == 0)
							{
								sizeMatches = true;
								continue;
							}

							// The two name lists grow together. The values read from each side
							// therefore stay pairwise comparable by index, even though the list
							// names are crossed: this one is read from the 3D links manager.
							pidNamesToUse.Add(modelPropName);
							modelNamesToUse.Add(pidPropName);
						}
					}
					if (sizeMatches)
					{
						string tempString = null;
						string tempSize = PnP3dInterop.Get3dEquivalentSize(PnP3dInterop.GetPIDSize(pidRowId, out tempString));
						string modelSize = PnP3dInterop.Get3dNominalDiameter(modelRowId);
						// A size mismatch is reported on its own, and the property comparison is
						// skipped so the item is not added twice.
						if (String.Compare(tempSize, modelSize) != 0)
						{
							retVal.Add(modelRowId, pidRowId);
							continue;
						}
					}

					// Values are requested with the same ordering as the name lists, so valueIndex
					// pairs a PID value with its 3D counterpart.
					StringCollection converted3dValues = linksMgrPid.GetProperties(pidRowId, modelNamesToUse, true);
					StringCollection pidValues = linksManager3d.GetProperties(modelRowId, pidNamesToUse, true);
					for (int valueIndex = 0; valueIndex < converted3dValues.Count; valueIndex++)
					{
						string pidValue = converted3dValues[valueIndex];
						string realPidValue = pidValues[valueIndex];
						// we'll ignore empty properties
						if (!String.IsNullOrEmpty(pidValue) && !String.IsNullOrEmpty(realPidValue))
						{
							if (String.Compare(pidValue, realPidValue) != 0)
							{
								retVal.Add(modelRowId, pidRowId);
								// One differing property is enough to report the item, and break
								// keeps the key from being added again.
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				retVal = null;
			}
			return retVal;
		}
        /// <summary>
        /// Equipment that has more nozzles in the model than in the PID.
        /// </summary>
        public static PnPRowIdArray ExcessNozzles(List<int> dwgIds)
        {
            return GetNozzleMismatchCommon(dwgIds, true);
        }
        /// <summary>
        /// Equipment that has fewer nozzles in the model than in the PID.
        /// </summary>
        public static PnPRowIdArray MissingNozzles(List<int> dwgIds)
        {
            return GetNozzleMismatchCommon(dwgIds, false);
        }
        /// <summary>
        /// The passed collection receives the owning-equipment tags. The return value is null on
        /// any exception.
        /// </summary>
        public static StringCollection GetAllPIDTags(StringCollection equipmentTags)
        {
            // we have to worry about the possible existence of nozzles with duplicate tags
            // we cannot return nozzle tags "as is" because we won't know which equipment
            // relates to which, there fore we will return the nozzle tag decorated with 
            // the equipment tag, for example MAK-108-C3005076 (0303-MX-117A) this will
            // allow consumers of this api a chance to find the reanl nozzle, and is relatively 
            // easy to decorate and un-decorate
            StringCollection retVal = null;
            try
            {
                retVal = null;
                DataLinksManager pLm = PnP3dInterop.GetPIDLinksManager();
                Debug.Assert(pLm != null);
                retVal = GetAllTagsCommon(pLm, equipmentTags, false);

            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        
        public static StringCollection GetAll3dTags(StringCollection equipmentTags)
        {
            // we have to worry about the possible existence of nozzles with duplicate tags
            // we cannot return nozzle tags "as is" because we won't know which equipment
            // relates to which, there fore we will return the nozzle tag decorated with 
            // the equipment tag, for example MAK-108-C3005076 (0303-MX-117A) this will
            // allow consumers of this api a chance to find the reanl nozzle, and is relatively 
            // easy to decorate and un-decorate
            
            StringCollection retVal = null;
            try
            {
                retVal = null;

                DataLinksManager pLm =  PnP3dInterop.Get3dLinksManager();
                Debug.Assert(pLm != null);
                retVal = GetAllTagsCommon(pLm, equipmentTags, true);

            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// The equipment collections are cleared before reloading, so their entries stay aligned
        /// with the freshly returned tag lists. The tag caches themselves are replaced, and become
        /// null if loading fails.
        /// </summary>
        public static void InitAndCacheTags()
        {
			if (sp_modelEquipTags == null)
				sp_modelEquipTags = new StringCollection();
			else
				sp_modelEquipTags.Clear();
			if (sp_pidEquipTags == null)
				sp_pidEquipTags = new StringCollection();
			else
				sp_pidEquipTags.Clear();
                // well the name of this method could have been better, I am going to nuke the old caches as well.
                // process floor does not care whether the decorated tag are "nozzle (equip tag)" or nozzle
                // we will create separate caches for the pid-side equipment names, and model-side equipment names
            sp_modelTags = GetAll3dTags(sp_modelEquipTags);
            sp_pidTags = GetAllPIDTags(sp_pidEquipTags);
        }
        public static string GetPIDTagByRowId(int rowId)
        {
            DataLinksManager pLm = PnP3dInterop.GetPIDLinksManager();
            return GetTagByRowIdCommon(rowId, pLm, false);
        }
        public static string Get3DTagByRowId(int rowId)
        {
            DataLinksManager pLm = PnP3dInterop.Get3dLinksManager();
            return GetTagByRowIdCommon(rowId, pLm, true);
        }
        // returns a "Drawing Name" based map of Ids (could be rowIds or keys of the incoming collection errors)
        // mapped for faster access as part of code paths relateds to f5 processing - processes the dictionary
        // of results from above queries MismatchedTypes, Mismatched Properties, Etc.
        public static Dictionary<string, PnPRowIdArray> SortErrorsByDrawing(Dictionary<int, int> errors, DataLinksManager pLm, bool bSortKeys, List<int> dwgIds, bool bPiping)
        {
            Dictionary<string, PnPRowIdArray> retVal = null;
            try
            {
                Debug.Assert(errors != null);
                Debug.Assert(pLm != null);
                
                // get results of query basde on whether caller wants to sort based on keys of the incoming dictionary
                // or the actual objectRowIds as stored in the values of the incoming dictionary
                PnPRowIdArray modelRowIds = new PnPRowIdArray();
                // Duplicate values are possible when sorting by values, because two model rows may
                // map to one PID row.
                foreach (int rowId in errors.Keys)
                {
                    if (bSortKeys)
                        modelRowIds.AddLast(rowId);
                    else
                        modelRowIds.AddLast(errors[rowId]);
                }

                retVal = SortErrorsByDrawing(modelRowIds, pLm, dwgIds, bPiping, null);

            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        // given whatever valid rowid, find the matching line group tag
        public static string LineGroupTag(int rowId, bool b3d)
        {
            string retVal = null;
            try
            {
                if (rowId < 0)
                    return null;

                DataLinksManager pLm = null;
                if (b3d)
                    pLm = PnP3dInterop.Get3dLinksManager();
                else
                    pLm = PnP3dInterop.GetPIDLinksManager();
                Debug.Assert(pLm != null);

                string tag = string.Empty;
                StringCollection propColl = new StringCollection();
                propColl.Add("Tag");

                int lineGroupId = LineGroupRowId(rowId, b3d);
                // A non-positive id from LineGroupRowId is treated as "no line group".
                if (lineGroupId > 0)
                {
                    StringCollection tagValue = pLm.GetProperties(lineGroupId, propColl, true);
                    if (tagValue.Count > 0)
                        tag = tagValue[0];
                }
                retVal = tag;
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// Returns an empty string when the drawing row has no "Dwg Name" value, and null on
        /// failure.
        /// </summary>
        public static string DrawingNameFromGuid(string dwgGuid, DataLinksManager pLm)
        {
            string retVal = null;
            try
            {
                Debug.Assert(dwgGuid != null);
                Debug.Assert(pLm != null);

                string drawingName = string.Empty;
                int drawingId = pLm.GetDrawingId(dwgGuid);

                StringCollection propColl = new StringCollection();
                propColl.Add("Dwg Name");

                StringCollection prop = pLm.GetProperties(drawingId, propColl, true);
                if (prop.Count > 0)
                    drawingName = prop[0];

                retVal = drawingName;
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// Valves have no single subtype property. Their subtype is built from body type and
        /// alignment, in the same way SubtypesMatch builds it.
        /// </summary>
        public static string GetSubType(int modelRowId)
        {
            string retVal = null;
            try
            {
                retVal = null;
                DataLinksManager model3dLm = PnP3dInterop.Get3dLinksManager();
                Debug.Assert(model3dLm != null);
                StringCollection propColl = new StringCollection();
                if (String.Compare(model3dLm.GetObjectClassname(modelRowId), "Valve", true) == 0)
                {
                    propColl.Add("ValveBodyType");
                    propColl.Add("ValveAlignment");
                    StringCollection valveSubtype = model3dLm.GetProperties(modelRowId, propColl, true);
                    if (valveSubtype.Count > 1)
                    {
                        string alignString = valveSubtype[1];
                        string subtype = PnP3dInteropMapping.BuildValveSubtype(valveSubtype[0], alignString, true);
                        retVal = subtype;
                    }
                }
                else
                {
                    propColl.Add("PartSubType");
                    StringCollection subTypeValue = model3dLm.GetProperties(modelRowId, propColl, true);
                    if (subTypeValue.Count > 0)
                    {
                        retVal = subTypeValue[0];
                    }
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        // Following apis are marked internal to help keep the "code-stick" clean, the are not for outisde use unless someone
        // wants to map them as so
        #region Internal project processing apis
        internal static string GetTagByRowIdCommon(int rowId, DataLinksManager pLm, bool b3d)
        {
            string retVal = null;
            try
            {
                Debug.Assert(pLm != null);
                // -1 is the "not found" row id used across these calls.
                if (rowId == -1)
                    return null;

                string tag = null;
                string retTag = null;

                StringCollection propColl = new StringCollection();
                Debug.Assert(propColl != null);
                propColl.Add("Tag");
                StringCollection tagValue = pLm.GetProperties(rowId, propColl, true);
                if (tagValue.Count > 0)
                    tag = tagValue[0];
                // check if the tag belongs to a nozzle, if so, see if we have a 
                // unique nozzle tag name. unname nozzle tags, having the same value,
                // on diff. equipment are a common site-condition, we'll decorate them
                string objClass = pLm.GetObjectClassname(rowId);
                bool isNozzle = false;
                // The nozzle base class is named "Nozzle" in the 3D data model and "Nozzles" in
                // the PID one.
                if (b3d)
                    isNozzle = PnP3dInterop.IsKindOf(objClass, "Nozzle", pLm);
                else
                    isNozzle = PnP3dInterop.IsKindOf(objClass, "Nozzles", pLm);
                if (isNozzle)
                {
                    // get equip tag
                    string equipTag = GetEquipmentTagForNozzle(rowId, pLm);
                    // decorate the tag
                    retTag = DecorateNozzleTag(tag, equipTag);
                }
                else
                    retTag = tag;

                retVal = retTag;
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        // given a valid rowId returns the tag of the owning equipment, if any, otherwise returns null
        internal static string GetEquipmentTagForNozzle(int rowId, DataLinksManager pLm)
        {
            string retVal = null;
            try
            {
                PnPRowIdArray ownerIds = pLm.GetRelatedRowIds("AssetOwnership", "Owned", rowId, "Owner");
                StringCollection propColl = new StringCollection();
                propColl.Add("Tag");

                // somewhat redundant if the rowID is a nozzle, but I don't know what happens if we request
                // the related rows of the non-nozzles version of "Owned" for a nozzle row
                // so, I trap the error later on if we don't finad a tag
                retVal = null;
                foreach(int tempId in ownerIds)
                {
                    StringCollection propValues = pLm.GetProperties(tempId, propColl, true);
                    if (propValues.Count > 0)
                    {
                        retVal = propValues[0];
                        if (!String.IsNullOrEmpty(retVal))
                            break;
                        retVal = "?";
                        break;
                    }
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// bExcess true reports model count &gt; PID count; false reports model count &lt; PID
        /// count. Equal counts are never reported.
        /// </summary>
        internal static PnPRowIdArray GetNozzleMismatchCommon(List<int> dwgIds, bool bExcess)
        {
            PnPRowIdArray retVal = null;
            try
            {
                retVal = new PnPRowIdArray();

                StringCollection pidEquipTags = sp_pidEquipTags;
                StringCollection pidTags = sp_pidTags;
                Debug.Assert(pidTags != null);

                StringCollection equipTags = sp_modelEquipTags;
                StringCollection model3dTags = sp_modelTags;
                Debug.Assert(model3dTags != null);

                DataLinksManager linksMgrPid = PnP3dInterop.GetPIDLinksManager();
                Debug.Assert(linksMgrPid != null);
                DataLinksManager linksManager3d = PnP3dInterop.Get3dLinksManager();
                Debug.Assert(linksManager3d != null);
                PnP3dInteropMapping interopMap = PnP3dInteropMapping.GetInteropMapping();
                Debug.Assert(interopMap != null);

                foreach (string tag in model3dTags)
                {
                    if (!pidTags.Contains(tag))
                        continue;

                    string realTag = tag;
                    // Here the model-side equipment cache is used, indexed by the model tag's
                    // position. It must therefore be aligned with the model tag cache.
                    string equipTag = equipTags[model3dTags.IndexOf(tag)];
                    if (!String.IsNullOrEmpty(equipTag))
                        realTag = ExtractNozzleTag(tag, equipTag);

					int pidRowId = PnP3dInterop.FindTaggedItemInPID(realTag, equipTag);
					int modelRowId = PnP3dInterop.FindTaggedItemIn3d(realTag, equipTag);

					string classString = linksManager3d.GetObjectClassname(modelRowId);
                    string pidClassName = PnP3dInterop.GetPIDClassName(pidRowId);
                    if (!PnP3dInterop.IsKindOf(classString, "Equipment", linksManager3d))
                        continue;
                    if (!interopMap.GetPIDClassValidate(pidClassName))
                        continue;

                    if (!BelongsToSelectedDrawings(modelRowId, classString, dwgIds, linksManager3d))
                        continue;
                    // -1 stands for "no related-row result" on that side, so one side with a null
                    // result still produces an inequality.
                    int modelNumNozzles = -1;
                    int pidNumNozzles = -1;

                    string typeName = "Owner";
                    // The 3D query and the PID query use the same role names for the
                    // ownership relationship, with the equipment as owner.
                    PnPRowIdArray modelColl = linksManager3d.GetRelatedRowIds("AssetOwnership", typeName, modelRowId, "Owned");
                    if (modelColl != null)
                        modelNumNozzles = modelColl.Count;
                    PnPRowIdArray pidColl = linksMgrPid.GetRelatedRowIds("AssetOwnership", "Owner", pidRowId, "Owned");
                    if (pidColl != null)
                        pidNumNozzles = pidColl.Count;

                    if (modelNumNozzles != pidNumNozzles)
                    {
                        if (bExcess)
                        {
                            if (modelNumNozzles <= pidNumNozzles)
                                continue;
                        }
                        else
                        {
                            if (modelNumNozzles >= pidNumNozzles)
                                continue;
                        }
                        retVal.AddLast(modelRowId);
                    }
                }
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// Builds "nozzle (equipment)", with "?" for an empty part. For example, ("N1","E-100")
        /// gives "N1 (E-100)", ("","E-100") gives "? (E-100)", and ("N1","") gives "N1 (?)". The
        /// result is never null unless an exception occurs.
        /// </summary>
        internal static string DecorateNozzleTag(string nozzleTag, string equipTag)
        {
            string retVal = null;
            try
            {
                // i am using this function to fill models 
                // defects table fields with decorated nozzle tags, so
                // I am going to make sure I don't return a null value 
                // to them
                Debug.Assert(nozzleTag != null);
                Debug.Assert(equipTag != null);

                retVal = nozzleTag;
                Debug.Assert(nozzleTag != null);
                if (String.IsNullOrEmpty(nozzleTag))
                    retVal = nozzleTag + "?";
                retVal += " (";
                if (String.IsNullOrEmpty(equipTag))
                    retVal += "?";
                else
                    retVal += equipTag;
                retVal += ")";
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// Reverses DecorateNozzleTag for a known equipment tag. LastIndexOf lets a nozzle tag that
        /// itself contains parentheses survive. A decoration found at position 0, or not found at
        /// all, leaves the input unchanged.
        /// </summary>
        internal static string ExtractNozzleTag(string decoratedTag, string equipTag)
        {
            string retVal = null;
            try
            {
                Debug.Assert(decoratedTag != null);
                Debug.Assert(equipTag != null);

                string tag = decoratedTag;
                string delim = " (";
                delim += equipTag;
                delim += ")";
                int index = decoratedTag.LastIndexOf(delim);
                if (index > 0)
                    tag = decoratedTag.Substring(0, index);
                retVal = tag;
            }
            catch (Exception)
            {
                retVal = null;
            }
            return retVal;
        }
        // returns true if subtypes of the objects don't matter or
        // don't exist or they match
		static internal bool SubtypesMatch(string pidClassName, string modelClassName, int modelRowId)
		{
			bool retVal = false;
            try
            {
                Debug.Assert(pidClassName != null);
                Debug.Assert(modelClassName != null);
                if (modelRowId == -1)
                    return false;

                if (!PnP3dInteropMapping.Does3dClassHaveSubTypes(modelClassName))
                    return true;

                retVal = false;

                PnP3dInteropMapping interopMap = PnP3dInteropMapping.GetInteropMapping();
                Debug.Assert(interopMap != null);

                string modelSubType = null;
                // now ready to retrieve properties and compare them

                DataLinksManager linksManager3d = PnP3dInterop.Get3dLinksManager();
                Debug.Assert(linksManager3d != null);

                // retrieve 3D properties
                StringCollection propColl = new StringCollection();
                Debug.Assert(propColl != null);
                if (String.Compare(modelClassName, "Valve", true) == 0)
                {
                    propColl.Add("ValveBodyType");
                    propColl.Add("ValveAlignment");
                    StringCollection valveSubtype = linksManager3d.GetProperties(modelRowId, propColl, true);
                    if (valveSubtype.Count > 1)
                    {
                        string alignString = valveSubtype[1];
                        modelSubType = PnP3dInteropMapping.BuildValveSubtype(valveSubtype[0], alignString, true);
                    }
                }
                else
                {
                    propColl.Add("PartSubType");
                    StringCollection subTypeValue = linksManager3d.GetProperties(modelRowId, propColl, true);
                    if (subTypeValue.Count > 0)
                    {
                        modelSubType = subTypeValue[0];
                    }
                }

                // get the valid properties based on current class mapping 
                StringCollection subtypes = interopMap.GetMapped3dSubTypes(pidClassName, modelClassName);
                if (subtypes == null)
                {
                    // no subtypes for this kind -
                    retVal = true;
                }
                else
                {
                    // An empty model subtype against a non-empty mapped list leaves retVal false.
                    if (String.IsNullOrEmpty(modelSubType) && subtypes.Count == 0)
                    {
                        retVal = true;
                    }
                    else 
                    {
                        if (!String.IsNullOrEmpty(modelSubType))
                        {
                            retVal = subtypes.Contains(modelSubType);
                        }
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
		}
        /// <summary>
        /// Keeps only drawings owned by the P&amp;ID project. A null collection throws, because
        /// there is no try here.
        /// </summary>
        static internal List<int> SelectedPIDDrawings(ICollection<PnPProjectDrawing> drawings)
        {
            List<int> dwgIds = new List<int> ();

            foreach (PnPProjectDrawing drw in drawings)
            {
                if (drw.OwnerProject is PnIdProject)
                {
                    // it's a PID drawing
                    dwgIds.Add(drw.Id);
                }
            }
            return dwgIds;
        }
        /// <summary>
        /// Keeps only drawings owned by the piping (3D) project. A null collection throws.
        /// </summary>
        static internal List<int> Selected3dDrawings(ICollection<PnPProjectDrawing> drawings)
        {
            List<int> dwgIds = new List<int>();

            foreach (PnPProjectDrawing drw in drawings)
            {
                if (drw.OwnerProject is PipingProject)
                {
                    // it's a 3D drawing
                    dwgIds.Add(drw.Id);
                }
            }
            return dwgIds;
        }
        #endregion
    }
}
