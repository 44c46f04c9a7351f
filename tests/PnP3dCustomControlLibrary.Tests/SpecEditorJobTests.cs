/*
 * Drives PipePartCatalog and PipePartSpecification on disk the way the editor does. Parts are
 * copied from the catalog into the spec. Catalog references are saved into, and loaded from, a
 * package part named by HelperUtils' name, type and URI. Undo marks are managed through
 * UndoRecorder. Every open is in a using block, so the file is closed before it is reopened, and
 * each reopen reads what was actually written.
 */
using System;
using System.IO;
using System.Linq;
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
    /// <summary>The editor tests' catalog (two pipe sizes, a flange, a valve) and an empty spec of the same schema.</summary>
    private static (string catalog, string spec) Files()
    {
        // Only the first spec file is used.
        var (catalog, specs) = EditorFiles.Files();
        return (catalog, specs[0]);
    }

    [Fact]
    public void CatalogPartAddedToSpecIsSavedWithItsChangeAndCatalogReference()
    {
        var (catalogFile, specFile) = Files();
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(catalogFile))
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            // With AutoAccept off, adding the part and setting its properties stay pending until
            // AcceptChanges, which commits them together.
            spec.AutoAccept = false;
            // Single throws unless the catalog has exactly one Flange part.
            Part flange = catalog.SelectParts("Flange", null).Single();
            Part specPart = spec.NewPartFromCatalogPart(flange);
            spec.AddPart(specPart);
            // The catalog's name is stored as CatalogId, and after the reopen it appears in
            // ReferencedCatalogs as "CS150 Catalog".
            specPart["CatalogId"] = catalog.Name;
            specPart["Material"] = "A105";
            spec.AcceptChanges();
            EditorCatalogFileReferences references = new EditorCatalogFileReferences();
            references.Add(new EditorCatalogFileReference(catalog.Name, catalogFile));
            // Load calls must pass the same three HelperUtils values to find this package part
            // again.
            spec.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, references);
        }

        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            Part part = spec.SelectParts("Flange", null).Single();
            // ShortDescription, NominalDiameter and the port end types are never set here, so they
            // must have been copied from the catalog flange.
            Assert.Equal("FLANGE WN", part["ShortDescription"]);
            Assert.Equal("A105", part["Material"]);
            Assert.Equal(2.0, Convert.ToDouble(part["NominalDiameter"]));
            Assert.Equal(new[] { "FL", "FL" }, part.Ports.Select(p => Convert.ToString(p["EndType"])).ToArray());
            Assert.Equal(new[] { "CS150 Catalog" }, spec.ReferencedCatalogs.Cast<string>().ToArray());
            Assert.Empty(spec.SelectParts("Pipe", null));

            EditorCatalogFileReferences read = new EditorCatalogFileReferences();
            Assert.True(spec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, read));
            // The reference was saved under "CS150 Catalog", so the lookup ignores case.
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
            // With no references part in the file, the load returns false and leaves the
            // collection empty.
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
            // The second save replaces the first, so only the "CS150 Catalog" entry can be read
            // back.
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
            // The attribute is reset in finally, so a failed assertion does not leave the temp
            // file read-only.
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
            // Undo marks are named, and Undo with a name rolls back everything added since that
            // mark. Here that removes the two pipes and keeps the flange, which was added after
            // the first mark.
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

            // DiscardUndo drops the first mark without undoing it. The stack is then empty, so
            // Undo(1) changes nothing and the flange stays.
            recorder.DiscardUndo("Adding parts to specification");
            Assert.True(recorder.IsUndoStackEmpty);
            recorder.Undo(1);
            Assert.Single(spec.SelectParts("Flange", null));
            // The recorder is disposed inside the using block, before the spec it was made for.
            recorder.Dispose();
        }
    }
}
