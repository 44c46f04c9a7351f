/*
 * Copies a part family from one catalog into another and returns the new family id. Parts are
 * cloned into the destination repository, along with a map from each clone's GUID to its source
 * GUID, and may have their long description replaced before being added. Valve bodies also get
 * their valve-actuator map rows duplicated against the new family id. Block-geometry parts get
 * their block definitions copied through that GUID map, and the geometry domain's content adapter
 * is asked to copy the family image. Failures in the block and image steps are caught and ignored,
 * so the parts copy stands even when they fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dContentMgd;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class PartFamilyHelper
    {
        public static string CopyPartFamilyTo(CatalogFileObject srccat, CatalogFileObject dstcat, string PartFamilyGUID, string newLongDesc)
        {
            // Filled by ClonePartsFamilyTo, and later looked up with a clone's PartGuid to get the
            // matching source GUID; keys ignore case.
            Dictionary<string, string> TempList = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Part[] parts = srccat.PartsRepository.ClonePartsFamilyTo(PartFamilyGUID, dstcat.PartsRepository, TempList);
            //DR-208899: Catalog:change the part family long description, it's a duplicated one to the original
            bool hasBlock = false;

            string strPartType = string.Empty;
            string strNewPartFamilyId = string.Empty;
            foreach (Part p in parts)
            {
                // A null or empty newLongDesc keeps the cloned description unchanged.
                if (!string.IsNullOrEmpty(newLongDesc))
                    p["PartFamilyLongDesc"] = newLongDesc;
                if (p.Geometry.Domain == "BLK") //BLK - block
                {
                    hasBlock = true;
                }

                dstcat.PartsRepository.AddPart(p);
            }

            // The family id, part type and domain are all read from the first clone, so the code
            // expects every part to share them and at least one part to exist; an empty array
            // throws here.
            strNewPartFamilyId = parts[0].PartFamilyID;
            strPartType = parts[0].PartType;

            if (parts[0].PartType == HelperUtils.ValveBody)
            {
                // Entries are selected by the source family GUID. Each copy keeps the actuator
                // size id and the nominal diameter range, but points ValvePartFamilyId at the new
                // family, and the unit is taken from NdFrom.
                List<ValveActuatorMapEntry> list = srccat.PartsRepository.SelectValveActuatorMapEntries(new Guid(PartFamilyGUID)).ToList();
                foreach (ValveActuatorMapEntry entry in list)
                {
                    Part newpart = dstcat.PartsRepository.NewPart("ValveActuatorMap");
                    newpart["ActuatorPartSizeId"] = entry.ActuatorSizeRecordId;
                    newpart["ValvePartFamilyId"] = new Guid(strNewPartFamilyId);
                    newpart["NominalUnit"] = entry.NdFrom.Units;
                    newpart["ValveNominalDiameterFrom"] = entry.NdFrom.Value;
                    newpart["ValveNominalDiameterTo"] = entry.NdTo.Value;
                    dstcat.PartsRepository.AddPart(newpart);
                }
            }

            if (hasBlock)
            {
                try
                {
                    // The source is opened on the original family GUID and the destination on the
                    // new family id.
                    using (BlockbasedPartFamily src = new BlockbasedPartFamily(srccat.PartsRepository, PartFamilyGUID, false))
                    using (BlockbasedPartFamily dst = new BlockbasedPartFamily(dstcat.PartsRepository, strNewPartFamilyId, true))
                    {
                        foreach (Part p in parts)
                        {
                            if (p.Geometry.Domain == "BLK") //BLK - block
                            {
                                string NewPartGuid = p.PartGuid;
                                string OriPartGuid = TempList[NewPartGuid];
                                // Each block clone receives the block stored in the source under
                                // its original GUID, found through TempList.
                                dst[NewPartGuid] = src[OriPartGuid]; //DR-205563
                            }
                        }
                        // Accept runs only after every block has been assigned; if an exception
                        // occurs earlier, the catch skips it and no block changes are accepted.
                        dst.Accept();
                    }
                }
                catch (Exception)
                {
                    //failed to update  block definitions.
                }
            }

            //DR-251264 - Catalog>Copy does not create part family images on NewSp3d maps
            try
            {
                string domain = parts[0].Geometry.Domain;
                if (!String.IsNullOrEmpty(domain))
                {
                    PnP3dContentManager contentMgr = PnP3dContentManager.getContentManager();
                    if (contentMgr != null)
                    {
                        PnP3dContentAdapter adapter = contentMgr.findAdapterByContentDomain(domain);
                        if (adapter != null)
                        {
                            // The same part type is passed for both sides, with the source family
                            // GUID and file paired against the new family id and the destination
                            // file.
                            adapter.MakePartFamilyImageCopy(strPartType, PartFamilyGUID, srccat.FileName, strPartType, strNewPartFamilyId, dstcat.FileName);
                        }
                    }
                }
            }
            catch (Exception)
            { 
            }

            return strNewPartFamilyId;
        }
    }
}
