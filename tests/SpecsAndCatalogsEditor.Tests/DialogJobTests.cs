/*
 * Runs the dialogs' jobs on the catalog and spec files from EditorFiles.Files, each test in its
 * own new folder. The catalog holds a pipe family in 2" and 4", a flange, a valve and a tee, and a
 * schedule-40 wall thickness map with 2" and 3" rows. Most tests copy catalog parts into a spec
 * with CopyToSpec, run one job and reopen the spec file to check what was saved. The collection
 * attribute makes xUnit run these tests one at a time with the others of that collection; one test
 * registers a spec in the static SpecFileCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI;
using Xunit;

/// <summary>
/// The jobs of the editor's dialogs, in the calls their windows make once the user has chosen (the windows
/// themselves are WPF and do not run under Mono): Add to Spec (the main window adds the catalog parts to each
/// spec AddPartsToSpec returns), Assign Wall Thickness, Batch Assign Long Description Styles, and the spec data
/// rows of the Export to Excel dialog's full spec export, and the valve operator mapping's save.
/// </summary>
[Collection("SpecFileCollection")]
public class DialogJobTests
{
    [Fact]
    public void AddToSpecPutsTheCatalogPartsIntoEachIncludedSpecAsOneFamily()
    {
        // Two empty spec files are made, so the add is checked on each of them.
        var (catalogFile, specFiles) = EditorFiles.Files(2);
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            ArrayList selected = new ArrayList();
            foreach (Part part in catalog.SelectParts("Pipe", null))
                selected.Add(new PartTransferData(part, true));
            foreach (string specFile in specFiles)
            {
                SpecFileObject spec = new SpecFileObject(PipePartSpecification.OpenSpecification(specFile), specFile);
                // Both catalog pipes go in. The spec is accepted and closed before the next one,
                // and the files are reopened below.
                Assert.True(Helper.AddCatalogPartsToSpec(ref spec, selected, catalogFile, out ArrayList added));
                Assert.Equal(2, added.Count);
                spec.PipePartSpecification.AcceptChanges();
                spec.PipePartSpecification.Close();
            }
        }

        foreach (string specFile in specFiles)
        {
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
            {
                Part[] pipes = spec.SelectParts("Pipe", null).ToArray();
                Assert.Equal(new[] { 2.0, 4.0 }, pipes.Select(p => Convert.ToDouble(p["NominalDiameter"])).OrderBy(d => d).ToArray());
                // In each spec the two pipes share one new family id that differs from the
                // catalog's, while CatalogPartFamilyId keeps the catalog family.
                Assert.Single(pipes.Select(p => p["PartFamilyId"]).Distinct());
                Assert.NotEqual(EditorFiles.PipeFamily, pipes[0]["PartFamilyId"]);
                Assert.All(pipes, p => Assert.Equal(EditorFiles.PipeFamily, p["CatalogPartFamilyId"]));
                // Only pipes were selected, so no flange is added.
                Assert.Empty(spec.SelectParts("Flange", null));
            }
        }
    }

    [Fact]
    public void AssignWallThicknessGivesThePortsTheMapsThicknessForTheirSizeAndSchedule()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification pipeSpec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            EditorFiles.CopyToSpec(catalog, pipeSpec, "Pipe");
            SpecFileObject spec = new SpecFileObject(pipeSpec, specFiles[0]);
            CatalogFileObject catalogObject = new CatalogFileObject(catalog, catalogFile);
            StringCollection match = new StringCollection { "NominalDiameter", "NominalUnit", "Schedule" };

            // Ports match a map row on diameter, unit and schedule. The two ports of the 2" pipe
            // match the 2"/in/40 row, giving a count of 2, and the spec is marked modified.
            Assert.Equal(2, SpecWallThicknesses.Assign(spec, catalogObject, match));
            Assert.True(spec.SpecModified);
            pipeSpec.AcceptChanges();
        }

        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            Part[] pipes = spec.SelectParts("Pipe", null).OrderBy(p => Convert.ToDouble(p["NominalDiameter"])).ToArray();
            // 3.91 is the thickness of the map's 2" schedule-40 row.
            Assert.Equal(new object[] { 3.91, 3.91 }, pipes[0].Ports.Select(p => p["WallThickness"]).ToArray());
            // The map has no 4" row: those ports keep no thickness.
            Assert.All(pipes[1].Ports, p => Assert.Null(p["WallThickness"]));
        }
    }

    [Fact]
    public void AssignWallThicknessChangesNothingWhenNoPortMatchesAMapRow()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification pipeSpec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            EditorFiles.CopyToSpec(catalog, pipeSpec, "Pipe");
            // Every port is moved to schedule 80, while every map row is schedule 40, so nothing
            // matches.
            foreach (Part pipe in pipeSpec.SelectParts("Pipe", null))
                foreach (Port port in pipe.Ports)
                    port["Schedule"] = "80";
            pipeSpec.AcceptChanges();
            SpecFileObject spec = new SpecFileObject(pipeSpec, specFiles[0]);
            StringCollection match = new StringCollection { "NominalDiameter", "NominalUnit", "Schedule" };

            Assert.Equal(0, SpecWallThicknesses.Assign(spec, new CatalogFileObject(catalog, catalogFile), match));
            // Nothing is assigned, so the count is 0 and the spec is not marked modified.
            Assert.False(spec.SpecModified);
        }
    }

    private static (string family, string size) Styles()
    {
        // Writes two style files. The family style has a formula for EngineeringItems, and the
        // size style has a formula for Pipe only.
        string folder = Path.Combine(Path.GetTempPath(), "ldstyles-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string family = Path.Combine(folder, "Family.lds");
        string size = Path.Combine(folder, "Size.lds");
        LongDescriptionStyles familyStyle = new LongDescriptionStyles();
        familyStyle.Add(new LongDescriptionStyle { Name = "Family", Formulas = { new LongDescriptionFormula { PartType = "EngineeringItems", Expression = "[ShortDescription], [Material]" } } });
        familyStyle.ToXmlFile(family);
        LongDescriptionStyles sizeStyle = new LongDescriptionStyles();
        sizeStyle.Add(new LongDescriptionStyle { Name = "Size", Formulas = { new LongDescriptionFormula { PartType = "Pipe", Expression = "[ShortDescription] [NominalDiameter][NominalUnit]" } } });
        sizeStyle.ToXmlFile(size);
        return (family, size);
    }

    [Fact]
    public void BatchLongDescriptionStylesRebuildTheDescriptionsOfASpecFile()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            EditorFiles.CopyToSpec(catalog, spec, "Pipe");
            EditorFiles.CopyToSpec(catalog, spec, "Flange");
        }
        var (family, size) = Styles();

        // Called with only the spec's path while no editor holds it open, so the saved file itself
        // must change; the spec is reopened below to check.
        LongDescriptionStyleAssignment.Assign(specFiles[0], family, size);

        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            Part[] pipes = spec.SelectParts("Pipe", null).OrderBy(p => Convert.ToDouble(p["NominalDiameter"])).ToArray();
            // The size formula "[ShortDescription] [NominalDiameter][NominalUnit]" gives PIPE + "
            // " + 2 + "in" = "PIPE 2in". The family formula gives "PIPE, CS" from ShortDescription
            // and Material.
            Assert.Equal(new[] { "PIPE 2in", "PIPE 4in" }, pipes.Select(p => p["PartSizeLongDesc"]).ToArray());
            Assert.All(pipes, p => Assert.Equal("PIPE, CS", p["PartFamilyLongDesc"]));
            // The size style has no formula for flanges (nor for their base class): theirs stays empty.
            Part flange = spec.SelectParts("Flange", null).Single();
            // The family formula is written for EngineeringItems and still applies to the flange,
            // giving "FLANGE WN, CS".
            Assert.Equal("FLANGE WN, CS", flange["PartFamilyLongDesc"]);
            Assert.Null(flange["PartSizeLongDesc"]);
        }
    }

    [Fact]
    public void BatchLongDescriptionStylesChangeASpecOpenInTheEditorInPlace()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        var (family, size) = Styles();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification pipeSpec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            EditorFiles.CopyToSpec(catalog, pipeSpec, "Pipe");
            SpecFileObject open = new SpecFileObject(pipeSpec, specFiles[0]);
            // The open spec is registered under its path so Assign works on this object. The
            // finally block removes it even if Assign throws, so no later test finds it
            // registered.
            SpecFileCollection.Add(specFiles[0], open);
            try
            {
                LongDescriptionStyleAssignment.Assign(specFiles[0], family, size);
            }
            finally
            {
                SpecFileCollection.Remove(specFiles[0]);
            }

            Assert.True(open.SpecModified);
            // The spec's settings now point at the two style files.
            Assert.Equal(family, pipeSpec.SpecSettings.LongDescPartFamilyStyle);
            Assert.Equal(size, pipeSpec.SpecSettings.LongDescPartSizeStyle);
            // Still open: the editor saves it.
            Assert.Equal(2, pipeSpec.SelectParts("Pipe", null).Count());
        }
    }

    [Fact]
    public void FullSpecExportDataHoldsOneRowPerPartPort()
    {
        var (catalogFile, specFiles) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFiles[0]))
        {
            EditorFiles.CopyToSpec(catalog, spec, "Pipe");
            // The rows SpecSheetV2.GetSpecDataExportElement hands to the spec data sheet of the eFullSpec export (the
            // sheet's source itself, through 017's export manager, holds WPF types and does not load under Mono).
            PnPDataView data = SpecHelper.FetchSpecDataForExport(spec);
            Assert.NotNull(data);
            System.Data.DataTable table = data.GetDataTable();
            Assert.Contains("ShortDescription", table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Contains("Schedule", table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            var rows = table.Rows.Cast<System.Data.DataRow>().ToList();
            // There is one row per port: two pipes with ports S1 and S2 each, sized 2" and 4".
            Assert.Equal(new[] { "S1", "S1", "S2", "S2" }, rows.Select(r => Convert.ToString(r["PortName"])).OrderBy(n => n).ToArray());
            Assert.Equal(new[] { 2.0, 2.0, 4.0, 4.0 }, rows.Select(r => Convert.ToDouble(r["NominalDiameter"])).OrderBy(d => d).ToArray());
            Assert.All(rows, r => Assert.Equal("PIPE", r["ShortDescription"]));
        }
    }

    [Fact]
    public void ValveOperatorMappingSaveThatFailsKeepsTheFamilysMapRows()
    {
        var (catalogFile, _) = EditorFiles.Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        {
            // The catalog gets a ValveActuatorMap table with a unit, two Guid id columns and a
            // diameter range. It holds one accepted entry for the valve's family.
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
            // SaveToCatalog's result is not checked. Only the table's state after the next
            // AcceptChanges is tested.
            new ValveOperatorMappingMgd(catalog, items, new List<double> { 2 }, valve.PartFamilyID, null).SaveToCatalog();
            catalog.AcceptChanges();

            // After that AcceptChanges, the map still holds exactly the one row added above.
            Assert.Single(map.Select(null));
        }
    }
}
