using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.ContentUpgrade;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Xunit;

public class ContentUpgradeTests
{
    [Fact]
    public void CopyAndUpgradeMigratesA2010CatalogAndItsImages()
    {
        string root = Content.NewFolder();
        string catalog = Path.Combine(root, "Steel.pcat");
        // A null version makes a catalog that FileVersion reports as 1_0, the original version the
        // checks after the upgrade expect.
        Content.Make(catalog, Content.Schema(root, null), null, "Pipe", "PIPE 2\" SCH40", null, "Crossover", "CROSS 2\"", null);
        // Images sit in an Images folder beside the catalog; the copy puts them in a folder named
        // after the catalog, Steel.
        Directory.CreateDirectory(Path.Combine(root, "Images"));
        File.WriteAllText(Path.Combine(root, "Images", "pipe.png"), "png");
        string destination = Content.NewFolder();

        // The copy goes under a subfolder named for the original version, "Migrated Content 1_0",
        // and only the copy is upgraded; the source file keeps 1_0.
        string upgraded = UpgradeHelper.CopyAndUpgrade(ContentVersion.CurrentUpgrader(), catalog, root, destination, true, null);

        Assert.Equal(Path.Combine(destination, "Migrated Content 1_0", "Steel.pcat"), upgraded);
        using (PipePartCatalog read = PipePartCatalog.OpenCatalog(upgraded))
        {
            // Version is the version after the upgrade, OriginalVersion the one the file came
            // from.
            Assert.Equal(new[] { "5_0", "1_0" }, new[] { read.Version, read.OriginalVersion });
            Assert.Equal("PipeRunComponent", read.GetPartTable("Crossover").BaseTableName);
            Assert.Equal("SingleBranchFitting", read.GetPartTable("TeeCrossover").BaseTableName);
            Assert.Equal("LengthUnit", read.GetPartTable("Pipe").GetColumnAttribute("MinCutLength", "UNITTYPE"));
            Assert.Equal("LinearWeightUnit", read.GetPartTable("Pipe").GetColumnAttribute("LinearWeight", "UNITTYPE"));
            Assert.True(read.GetPartTable("Swage").AllColumns.Contains("PartVersion"));
            // Only the pipe comes back from EngineeringItems; the crossover part is not among
            // them.
            Assert.Equal(new[] { "PIPE 2\" SCH40" }, read.SelectParts("EngineeringItems", null).Select(p => (string)p["ShortDescription"]));
        }
        Assert.Equal("png", File.ReadAllText(Path.Combine(destination, "Migrated Content 1_0", "Steel", "pipe.png")));
        Assert.Equal("1_0", ContentVersion.FileVersion(catalog));
    }

    [Fact]
    public void SpecUpgradedInPlaceNamesTheCatalogsItUses()
    {
        string root = Content.NewFolder();
        string spec = Path.Combine(root, "CS150.pspx");
        Content.Make(spec, Content.Schema(root, "4_0"), "4_0", "Pipe", "PIPE", "Steel", "Tee", "TEE", "steel", "Pipe", "PIPE SS", "Stainless");
        Upgrader upgrader = ContentVersion.CurrentUpgrader();

        // With an empty destination the spec is upgraded where it lies and its own path is
        // returned.
        Assert.Equal(spec, UpgradeHelper.CopyAndUpgrade(upgrader, spec, root, string.Empty, true, null));

        // Catalogs are listed once each, in first-seen order and with the first spelling: "steel"
        // matches "Steel", so three parts give two names.
        Assert.Equal(new[] { "Steel", "Stainless" }, upgrader.ReferencedCatalogs.Cast<string>());
        using (PipePartSpecification read = PipePartSpecification.OpenSpecification(spec))
            Assert.Equal(new[] { "5_0", "4_0" }, new[] { read.Version, read.OriginalVersion });
    }

    [Fact]
    public void CurrentFutureAndCancelledContentIsLeftAsItIs()
    {
        string root = Content.NewFolder();
        string schema = Content.Schema(root, "5_0");
        string current = Path.Combine(root, "Current.pcat");
        string future = Path.Combine(root, "Future.pcat");
        string old = Path.Combine(root, "Old.pcat");
        Content.Make(current, schema, "5_0");
        Content.Make(future, schema, "6_0");
        Content.Make(old, schema, "3_0");
        string destination = Content.NewFolder();
        CopyAndUpgradeEventArgs asked = null;

        // Content already at the current version comes back under its own path.
        Assert.Equal(current, UpgradeHelper.CopyAndUpgrade(new Upgrader2015(), current, root, destination, true, null));
        // Content newer than the upgrader knows yields an empty string and keeps its 6_0 version.
        Assert.Equal(string.Empty, UpgradeHelper.CopyAndUpgrade(new Upgrader2015(), future, root, destination, true, null));
        // With an empty original-content folder the handler is asked with OriginalContentNotFound;
        // setting Cancel stops the upgrade, so nothing reaches the destination.
        Assert.Equal(string.Empty, UpgradeHelper.CopyAndUpgrade(new Upgrader2015(), old, string.Empty, destination, true, e => { asked = e; e.Cancel = true; }));
        // A missing file also yields an empty string rather than an exception.
        Assert.Equal(string.Empty, UpgradeHelper.CopyAndUpgrade(new Upgrader2015(), Path.Combine(root, "missing.pcat"), root, destination, true, null));

        Assert.Equal(CopyUpgradeEventType.OriginalContentNotFound, asked.Type);
        Assert.Equal("3_0", asked.Version);
        Assert.False(File.Exists(Path.Combine(destination, "Migrated Content 3_0", "Old.pcat")));
        Assert.Equal("6_0", ContentVersion.FileVersion(future));
        // An older upgrader throws on newer content instead of returning an empty string.
        Assert.Throws<UpgradeException>(() => new Upgrader2013().Upgrade(future));
    }

    [Fact]
    public void VersionsCompareByMajorOnly()
    {
        // Only the major part counts: 5_0 and 5_3 compare equal, and 4_0 sorts before 5_0.
        Assert.Equal(0, ContentVersion.CompareVersions("5_0", "5_3"));
        Assert.Equal(-1, ContentVersion.CompareVersions("4_0", "5_0"));
        Assert.False(ContentVersion.IsKnownVersion("abc"));
        // 6_0 is well formed but not a known version.
        Assert.False(ContentVersion.IsKnownVersion("6_0"));
        Assert.Equal("Migrated Content 5_1", ContentVersion.GetSubfolderNameForVersion("5_1"));
        // Only the current 5_0 gets no subfolder; 5_1 gets one even though it compares equal to
        // 5_0.
        Assert.Equal(string.Empty, ContentVersion.GetSubfolderNameForVersion("5_0"));
    }
}
