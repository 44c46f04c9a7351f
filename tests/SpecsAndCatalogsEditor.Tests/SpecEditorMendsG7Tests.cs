using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI;
using Xunit;

/// <summary>Jobs beneath the editor's windows whose wrong results a user would see: the valve operator mapping save.</summary>
public class SpecEditorMendsG7Tests
{
    [Fact]
    public void ValveOperatorMappingSaveThatFailsKeepsTheFamilysMapRows()
    {
        var (catalogFile, _) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            PnPTable map = new PnPTable("ValveActuatorMap");
            map.Columns.Add(new PnPColumn("NominalUnit", typeof(string), 255));
            foreach (string name in new[] { "ValvePartFamilyId", "ActuatorPartSizeId" })
                map.Columns.Add(new PnPColumn(name, typeof(Guid), 0));
            foreach (string name in new[] { "ValveNominalDiameterFrom", "ValveNominalDiameterTo" })
                map.Columns.Add(new PnPColumn(name, typeof(double), 0));
            catalog.Database.Tables.Add(map);
            Part valve = catalog.SelectParts("Valve", null).Single();
            Part entry = catalog.NewPart("ValveActuatorMap");
            entry["ValvePartFamilyId"] = new Guid(valve.PartFamilyID);
            entry["ActuatorPartSizeId"] = Guid.NewGuid();
            catalog.AddPart(entry);
            catalog.AcceptChanges();

            // A row without an actuator fails the save after the family's old rows were taken out;
            // the next accepted edit must not write that half-done save.
            var items = new List<ValveFamilyItem> { new ValveFamilyItem { ValveBodies = new List<Part> { valve }, Min = 2, Max = 2 } };
            new ValveOperatorMappingMgd(catalog, items, new List<double> { 2 }, valve.PartFamilyID, null).SaveToCatalog();
            catalog.AcceptChanges();

            Assert.Single(map.Select(null));
        }
    }
}
