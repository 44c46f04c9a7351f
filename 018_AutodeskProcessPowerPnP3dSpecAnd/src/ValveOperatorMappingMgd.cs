/*
 * ValveFamilyItem holds one valve-to-actuator mapping in memory: its valve bodies, an actuator
 * part, the actuator description and a nominal diameter range. ValveOperatorMappingMgd writes a
 * list of these items into the repository's ValveActuatorMap table. SaveToCatalog turns
 * auto-accept off and then, for an empty list, deletes every mapping of the part family, or
 * otherwise replaces that family's rows from the list. It then accepts or rejects the pending
 * changes, asks the SnCManager to rebuild the catalog browser tree, and restores the earlier
 * auto-accept setting.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    //
    // Summary:
    //     A Wraper Class of the Valve Actuator Map.
    public class ValveFamilyItem
    {
        private string valveFamilyId;
        public string ValveFamilyId
        {
            get { return valveFamilyId; }
            set { valveFamilyId = value; }
        }

        private string valveFamilyLongDesc;
        public string ValveFamilyLongDesc
        {
            get { return valveFamilyLongDesc; }
            set { valveFamilyLongDesc = value; }
        }

        /// <summary>
        /// Min starts at -1 so that an unset minimum can be told apart from a real one, while Max
        /// starts at 0.
        /// </summary>
        private double min = -1; //initalize a not valid value.
        //
        // Summary:
        //     Gets or sets the minimum.
        //
        // Value:
        //     The minimum.
        public double Min
        {
            get { return min; }
            set { min = value; }
        }

        double max;
        //
        // Summary:
        //     Gets or sets the maximum.
        //
        // Value:
        //     The maximum.
        public double Max
        {
            get { return max; }
            set { max = value; }
        }

        string actuatorDesc;
        //
        // Summary:
        //     Gets or sets the Actuator Longdesc.
        //
        // Value:
        //     The Actuator Longdesc.
        public string ActuatorDesc
        {
            get { return actuatorDesc; }
            set { actuatorDesc = value; }
        }

        List<Part> valvebodies;
        public List<Part> ValveBodies
        {
            get { return valvebodies; }
            set { valvebodies = value; }
        }
    
        Part actuator;
        public Part Actuator
        {
            get { return actuator; }
            set { actuator = value; }
        }
    }

    /// <summary>
    /// Constructed with all the data it needs, then used through a single SaveToCatalog call.
    /// </summary>
    public class ValveOperatorMappingMgd
    {
        private PartsRepository.PartsRepository partsRep;
        private List<ValveFamilyItem> VFIs;
        private List<double> sizeRange;
        private Autodesk.ProcessPower.PnP3dCustomControlLibrary.SnCManager snCManager;
        private string partFamilyId;

        public ValveOperatorMappingMgd(PartsRepository.PartsRepository partsRep,
            List<ValveFamilyItem> items, List<double> sizeRange, string partFamilyId, Autodesk.ProcessPower.PnP3dCustomControlLibrary.SnCManager snCManager)
        {
            this.partsRep = partsRep;
            this.VFIs = items;
            this.sizeRange = sizeRange;
            this.partFamilyId = partFamilyId;
            this.snCManager = snCManager;
        }

        public void SaveToCatalog()
        {
            if(VFIs.Count < 0) return;
            // Auto-accept is switched off so that edits stay pending until the explicit
            // AcceptChanges or RejectChanges below. The saved setting is restored at the end.
            bool autoAccept = partsRep.AutoAccept;
            partsRep.AutoAccept = false;
            if (VFIs.Count == 0)
            {
                // With an empty list the family id comes from the constructor, because there are
                // no valve bodies to read it from. A failed clean leads to neither AcceptChanges
                // nor RejectChanges here.
                if (CleanAll())
                { 
                    partsRep.AcceptChanges();
                }
            }
            else
            {
                if (SaveToValveMappingTable())
                {
                    partsRep.AcceptChanges();
                }
                else
                {
                    partsRep.RejectChanges();
                }
            }

            // The tree rebuild is requested whether or not the save succeeded.
            if(snCManager != null)
            {
                snCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.REBuildCatalogBrowserTreeNode, new ObjectData(string.Empty, string.Empty)));
            }
            partsRep.AutoAccept = autoAccept;
        }

        // Add nominal diameter range
        // clean then add
        private bool SaveToValveMappingTable()
        {
            // The family id comes from the first item's first valve body, and every existing row
            // with that ValvePartFamilyId is removed before new rows are added. For example, with
            // two items for family F, all of F's rows are removed and two rows are added, each
            // with its own actuator's PartGuid and Min/Max range.
            try
            {
                string strValvePartFamilyId = string.Empty;
                PnPTable table = partsRep.GetPartTable("ValveActuatorMap");
                if (VFIs.Count > 0)
                {
                    ValveFamilyItem VFI = VFIs[0];
                    if (VFI.ValveBodies.Count > 0)
                    {
                        strValvePartFamilyId = VFI.ValveBodies[0].PartFamilyID;
                        string whereClause = string.Format("{0}={1}",
                            PnPDatabase.ToSQLIdentifier("ValvePartFamilyId"),
                            PnPDatabase.ToSQLLiteral(new Guid(strValvePartFamilyId)));
                        PnPRow[] rows = table.Select(whereClause);
                        foreach (PnPRow row in rows)
                        {
                            table.Rows.Remove(row);
                        }
                    }
                }

                foreach (ValveFamilyItem item in VFIs)
                {
                    // Items without valve bodies are skipped. If the first item has none, the
                    // family id stays empty, so nothing is removed or added and the method still
                    // returns true.
                    if (item.ValveBodies.Count > 0 && !string.IsNullOrEmpty(strValvePartFamilyId))
                    {
                        Part newpart = partsRep.NewPart("ValveActuatorMap");
                        // A null Actuator throws here and returns false, possibly after rows were
                        // already removed or added; SaveToCatalog then rejects those changes.
                        newpart["ActuatorPartSizeId"] = new Guid(item.Actuator.PartGuid);
                        newpart["ValvePartFamilyId"] = new Guid(strValvePartFamilyId);
                        // The unit is taken from each item's first valve body, and the From/To
                        // range from the item's Min and Max.
                        newpart["NominalUnit"] = item.ValveBodies[0].NominalDiameter.Units;
                        newpart["ValveNominalDiameterFrom"] = item.Min;
                        newpart["ValveNominalDiameterTo"] = item.Max;

                        partsRep.AddPart(newpart);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks for deletion every ValveActuatorMap row whose ValvePartFamilyId equals the
        /// constructor's partFamilyId. It returns false if that id is not a valid GUID or the
        /// select or delete throws.
        /// </summary>
        private bool CleanAll()
        {
            string strValvePartFamilyId = string.Empty;
            try
            {
                strValvePartFamilyId = this.partFamilyId;
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                string whereClause = string.Format("{0}={1}",
                        PnPDatabase.ToSQLIdentifier("ValvePartFamilyId"),
                        PnPDatabase.ToSQLLiteral(new Guid(strValvePartFamilyId)));
                PnPTable table = partsRep.GetPartTable("ValveActuatorMap");
                PnPRow[] rows = table.Select(whereClause);
                foreach (PnPRow row in rows)
                {
                    row.Delete();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
