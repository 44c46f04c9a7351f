using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Xunit;

/// <summary>
/// The spec and catalog editor's (018) job under its window, in the calls its AddSpec/AddCatalog, Helper's add to
/// spec and SaveSpecFile make: open a catalog (two pipe sizes, a flange, a valve) and a spec, add a catalog part
/// to the spec, change a property, save (with the spec's catalog references), reopen and read back.
/// </summary>
public class SpecEditorJobTests
{
    private static PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        return link;
    }

    private static string Schema(string folder)
    {
        string fileName = Path.Combine(folder, "Pn3DCatalogSchema.dcfx");
        using (PnPDatabase db = PnPDatabase.Create(Link(fileName)))
        {
            PnPTable descriptor = new PnPTable("RepositoryDescriptor");
            descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
            db.Tables.Add(descriptor);
            PnPTable items = new PnPTable("EngineeringItems");
            foreach (string name in new[] { "PartFamilyId", "PartCategory", "ShortDescription", "NominalUnit", "Material", "CatalogId" })
                items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            items.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
            db.Tables.Add(items);
            foreach (string type in new[] { "Pipe", "Flange", "Valve" })
                db.Tables.Add(new PnPTable(type, items, false));
            PnPTable port = new PnPTable("Port");
            foreach (string name in new[] { "PortName", "EndType" })
                port.Columns.Add(new PnPColumn(name, typeof(string), 255));
            db.Tables.Add(port);
            PnPRelationshipType partPort = new PnPRelationshipType("PartPort");
            partPort.RoleTypes.Add(new PnPRoleType("Part", "EngineeringItems", RoleCardinality.One));
            partPort.RoleTypes.Add(new PnPRoleType("Port", "Port", RoleCardinality.Many));
            db.RelationshipTypes.Add(partPort);
            db.AcceptChanges();
        }
        return fileName;
    }

    private static void AddPart(PartsRepository catalog, string type, string description, double size, string endType)
    {
        Part part = catalog.NewPart(type);
        part["ShortDescription"] = description;
        part["NominalDiameter"] = size;
        part["NominalUnit"] = "in";
        part["Material"] = "CS";
        foreach (string portName in new[] { "S1", "S2" })
        {
            Port port = part.NewPort(portName);
            port["EndType"] = endType;
            part.Ports.Add(port);
        }
        catalog.AddPart(part);
    }

    /// <summary>A catalog (two pipe sizes, a flange, a valve) and an empty spec of the same schema.</summary>
    private static (string catalog, string spec) Files()
    {
        string folder = Path.Combine(Path.GetTempPath(), "speceditor-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string schema = Schema(folder);
        string catalogFile = Path.Combine(folder, "CS150 Catalog.pcat");
        using (PartsRepository catalog = PipePartCatalog.CreateCatalog("CS150 Catalog", Link(catalogFile), schema))
        {
            AddPart(catalog, "Pipe", "PIPE", 2, "PE");
            AddPart(catalog, "Pipe", "PIPE", 3, "PE");
            AddPart(catalog, "Flange", "FLANGE WN", 2, "FL");
            AddPart(catalog, "Valve", "GATE VALVE", 2, "FL");
        }
        string specFile = Path.Combine(folder, "CS150.pspx");
        PnPDatabase.CreateCopy(Link(specFile), Link(schema)).Close();
        return (catalogFile, specFile);
    }

    [Fact]
    public void CatalogPartAddedToSpecIsSavedWithItsChangeAndCatalogReference()
    {
        var (catalogFile, specFile) = Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            spec.AutoAccept = false;
            Part flange = catalog.SelectParts("Flange", null).Single();
            Part specPart = spec.NewPartFromCatalogPart(flange);
            spec.AddPart(specPart);
            specPart["CatalogId"] = catalog.Name;
            specPart["Material"] = "A105";
            spec.AcceptChanges();
            EditorCatalogFileReferences references = new EditorCatalogFileReferences();
            references.Add(new EditorCatalogFileReference(catalog.Name, catalogFile));
            spec.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, references);
        }

        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            Part part = spec.SelectParts("Flange", null).Single();
            Assert.Equal("FLANGE WN", part["ShortDescription"]);
            Assert.Equal("A105", part["Material"]);
            Assert.Equal(2.0, Convert.ToDouble(part["NominalDiameter"]));
            Assert.Equal(new[] { "FL", "FL" }, part.Ports.Select(p => Convert.ToString(p["EndType"])).ToArray());
            Assert.Equal(new[] { "CS150 Catalog" }, spec.ReferencedCatalogs.Cast<string>().ToArray());
            Assert.Empty(spec.SelectParts("Pipe", null));

            EditorCatalogFileReferences read = new EditorCatalogFileReferences();
            Assert.True(spec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, read));
            Assert.Equal(catalogFile, read.GetCatalogFileReference("cs150 catalog"));
        }
    }

    [Fact]
    public void SpecWithoutCatalogReferencesLoadsNone()
    {
        var (_, specFile) = Files();
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            EditorCatalogFileReferences read = new EditorCatalogFileReferences();
            Assert.False(spec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, read));
            Assert.Empty(read);
        }
    }

    [Fact]
    public void SavingReferencesAgainReplacesTheOldOnes()
    {
        var (catalogFile, specFile) = Files();
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            EditorCatalogFileReferences first = new EditorCatalogFileReferences();
            first.Add(new EditorCatalogFileReference("Old", "old.pcat"));
            spec.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, first);
            EditorCatalogFileReferences second = new EditorCatalogFileReferences();
            second.Add(new EditorCatalogFileReference("CS150 Catalog", catalogFile));
            spec.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, second);

            EditorCatalogFileReferences read = new EditorCatalogFileReferences();
            spec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, read);
            Assert.Equal(new[] { "CS150 Catalog" }, read.Select(r => r.Name).ToArray());
        }
    }

    [Fact]
    public void ReadOnlySpecFileIsReportedReadOnly()
    {
        var (_, specFile) = Files();
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
            Assert.False(spec.IsReadOnly);
        File.SetAttributes(specFile, FileAttributes.ReadOnly);
        try
        {
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
                Assert.True(spec.IsReadOnly);
        }
        finally
        {
            File.SetAttributes(specFile, FileAttributes.Normal);
        }
    }

    [Fact]
    public void UndoToAMarkRemovesOnlyThePartsAddedSinceIt()
    {
        var (catalogFile, specFile) = Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            UndoRecorder recorder = new UndoRecorder(spec);
            recorder.WriteStartMark("Adding parts to specification");
            spec.AddPart(spec.NewPartFromCatalogPart(catalog.SelectParts("Flange", null).Single()));
            recorder.WriteStartMark("Paste spec parts");
            foreach (Part pipe in catalog.SelectParts("Pipe", null))
                spec.AddPart(spec.NewPartFromCatalogPart(pipe));
            Assert.Equal(2, spec.SelectParts("Pipe", null).Count());

            recorder.Undo("Paste spec parts");
            Assert.Empty(spec.SelectParts("Pipe", null));
            Assert.Single(spec.SelectParts("Flange", null));

            recorder.DiscardUndo("Adding parts to specification");
            Assert.True(recorder.IsUndoStackEmpty);
            recorder.Undo(1);
            Assert.Single(spec.SelectParts("Flange", null));
            recorder.Dispose();
        }
    }
}
