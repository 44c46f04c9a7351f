/*
 * Checks catalog builder rules one at a time: how property type names map to types, how deleting a
 * family's parts treats their ports, how a part property joins its class and the classes derived
 * from it, how long-description formulas fall back along part types, and how family templates are
 * replaced and validated. Each catalog test creates a catalog, or opens one, on the schema copied
 * into its own temporary folder by CatalogFiles.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using CatalogBuilderUI;
using CatalogBuilderUI.Models;
using Xunit;
using Helpers = CatalogBuilderUI.HelperUtils;

public class RuleTests
{
    [Fact]
    public void PropertyTypesComeFromTypeNamesOrShortNamesAndFloatIsSingle()
    {
        Type type;
        // A full type name resolves as written, while the short name "double" comes back as float.
        Assert.True(CatalogBuilder.ConvertStringToType(out type, "System.Int32"));
        Assert.Equal(typeof(int), type);
        Assert.True(CatalogBuilder.ConvertStringToType(out type, "double"));
        Assert.Equal(typeof(float), type);
        // An unknown name returns false and leaves the out type null.
        Assert.False(CatalogBuilder.ConvertStringToType(out type, "Decimal"));
        Assert.Null(type);
    }

    [Fact]
    public void UpdateDeletesTheFamilysPartsWithTheirPortsAndKeepsTheOthers()
    {
        string folder = CatalogFiles.Folder();
        using (PipePartCatalog catalog = PipePartCatalog.CreateCatalog("Demo.pcat", CatalogFiles.Link(Path.Combine(folder, "Demo.pcat")), CatalogFiles.Schema(folder)))
        {
            string f1 = Guid.NewGuid().ToString(), f2 = Guid.NewGuid().ToString();
            // Two parts share family f1 and one has f2, each with one port S1. Deleting f1's parts
            // must therefore leave one part and one port.
            foreach (string family in new[] { f1, f1, f2 })
            {
                Part part = catalog.NewPart("Valve");
                part["PartFamilyId"] = family;
                part.Ports.Add(part.NewPort("S1"));
                catalog.AddPart(part);
            }
            // The selection is copied with ToList before deleting, so the deletes cannot change
            // the sequence being iterated.
            foreach (Part part in catalog.SelectPartsByFamilyGuid("Valve", f1).ToList())
                part.Delete();
            catalog.AcceptChanges();
            Part kept = catalog.SelectParts("Valve", null).Single();
            Assert.Equal(f2, kept.PartFamilyID);
            Assert.Single(catalog.GetPortTable().Select(null));
            // The port is looked up as "s1" and still found, so port names match regardless of
            // case.
            Assert.Equal("S1", kept.Ports["s1"]["PortName"]);
        }
    }

    [Fact]
    public void PropertyEditorPropertiesJoinTheirClassOnceAndTheClassesDerivedFromIt()
    {
        string folder = CatalogFiles.Folder();
        using (PipePartCatalog catalog = PipePartCatalog.CreateCatalog("Demo.pcat", CatalogFiles.Link(Path.Combine(folder, "Demo.pcat")), CatalogFiles.Schema(folder)))
        {
            PartProperty rating = new PartProperty { Name = "Rating", DisplayName = "Pressure rating", Type = typeof(string), Length = 32, DefaultValue = "150" };
            Assert.True(catalog.AddPartProperty("EngineeringItems", rating));
            // A second add of the same property returns false: it joins EngineeringItems only
            // once.
            Assert.False(catalog.AddPartProperty("EngineeringItems", rating));
            // Flange derives from EngineeringItems, so a new Flange part carries the added
            // property with its display name.
            Assert.Equal("Pressure rating", catalog.NewPart("Flange").GetPropertyDesc("Rating").DisplayName);
            Assert.True(catalog.IsTypeOfPart("Flange", "EngineeringItems"));
            Assert.False(catalog.IsTypeOfPart("Pipe", "Flange"));
        }
    }

    [Fact]
    public void ALongDescriptionFormulaIsThePartTypesOwnElseItsNearestBaseTypes()
    {
        string folder = CatalogFiles.Folder();
        // The schema file opened as a catalog supplies the part-type tree that the formula lookup
        // walks.
        using (PipePartCatalog catalog = PipePartCatalog.OpenCatalog(CatalogFiles.Schema(folder)))
        {
            LongDescriptionStyle style = new LongDescriptionStyle();
            style.Formulas.Add(new LongDescriptionFormula { PartType = "EngineeringItems", Expression = "[ShortDescription]" });
            style.Formulas.Add(new LongDescriptionFormula { PartType = "Pipe", Expression = "PIPE [NominalDiameter]" });
            // Pipe has its own formula. Valve has none, so it falls back to EngineeringItems, the
            // nearest base type that has one. A style with no formulas gives null.
            Assert.Equal("PIPE [NominalDiameter]", style.FindFormulaForPartType(catalog, "Pipe").Expression);
            Assert.Equal("[ShortDescription]", style.FindFormulaForPartType(catalog, "Valve").Expression);
            Assert.Null(new LongDescriptionStyle().FindFormulaForPartType(catalog, "Valve"));
        }
        // An empty name yields no style.
        Assert.Null(Helpers.GetLongDescriptionStyle(string.Empty));
    }

    [Fact]
    public void AnUnchangedFamilyWithoutGraphicsIsPutBackWithoutMarkingTheTemplateModified()
    {
        CatalogTemplate template = new CatalogTemplate();
        FamilyTemplate boltSet = new FamilyTemplate { Category = "Fasteners", ClassName = "BoltSet", ShortDescription = "BOLT SET", OptionalProperties = new FamilyOptionalProperties() };
        template.FamilyTemplates.Add(boltSet);
        FamilyTemplate edited = new FamilyTemplate();
        // The copy equals the stored family, so ReplaceFamily finds it and puts it back, and
        // IsModified stays false. The family has no GraphicMode set.
        edited.TotalCopy(boltSet);
        Assert.True(template.ReplaceFamily(edited));
        Assert.False(template.IsModified);
    }

    [Fact]
    public void AFamilyWhoseSizesRunBackwardsIsNotValidAndHasNoSizes()
    {
        // The range runs from 4 inches down to 2, backwards. The family fails IsValid even with a
        // script set, and the range's size list is empty. A forward range from 50 to 65 mm yields
        // 50 and 65.
        FamilySizeRange backwards = new FamilySizeRange("in", "4\"", "2\"", false);
        FamilyTemplate family = new FamilyTemplate { ClassName = "Pipe", ShortDescription = "PIPE", SizeRange = backwards, GraphicMode = new P3DParamMode { ScriptName = "CPFLR" } };
        Assert.False(family.IsValid());
        Assert.Empty(Helpers.GetNDRangeList(backwards));
        Assert.Equal(new[] { 50.0, 65.0 }, Helpers.GetNDRangeList(new FamilySizeRange("mm", "50 mm", "65 mm", false)).Select(nd => nd.Value));
    }
}
