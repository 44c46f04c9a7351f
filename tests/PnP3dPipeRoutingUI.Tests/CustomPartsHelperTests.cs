/*
 * Tests the pipe-routing helper's static end-type list, part-type Guids, geometry definition
 * strings and block info lookup. Each test writes its own inputs into a fresh temp folder from
 * NewFolder, so no test reads another's files. In the end-type test the order matters: the
 * configuration is loaded and set as the instance first, then CleanEndTypes is called, and only
 * then is EndTypes read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;
using Xunit;

public class CustomPartsHelperTests
{
    private static string NewFolder()
    {
        // The "N" Guid format gives a unique folder name for each call, and these tests never
        // delete the folders.
        string folder = Path.Combine(Path.GetTempPath(), "cph-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void EndTypesComeFromTheEndCodesConfiguration()
    {
        string config = Path.Combine(NewFolder(), "EndCodesConfig.xml");
        File.WriteAllText(config,
            "<P3dEndConditionsConfiguration><EndConditions>" +
            "<P3dEndCondition><Name>BV</Name><Description>Bevel</Description><CanCutback>true</CanCutback></P3dEndCondition>" +
            "<P3dEndCondition><Name>FL</Name><Description>Flanged</Description><IsFlangeLike>true</IsFlangeLike></P3dEndCondition>" +
            "</EndConditions></P3dEndConditionsConfiguration>");
        P3dEndConditionsUtils.LoadAndSetInstance(config);
        // Called after the new configuration is set, so the EndTypes read below is built from this
        // file's two end conditions.
        CustomPartsHelper.CleanEndTypes();

        // Names come back in the order the configuration lists them.
        Assert.Equal(new[] { "BV", "FL" }, CustomPartsHelper.EndTypes.Cast<string>());
        // The configuration says "FL", so the lookup of "fl" matching shows it ignores case.
        Assert.True(P3dEndConditionsUtils.IsFlangeLike("fl"));
        // FL has no CanCutback element, so cutback is not allowed for it.
        Assert.False(P3dEndConditionsUtils.IsCutbackAllowed("FL"));
    }

    [Fact]
    public void PartTypeGivesAStableGuid()
    {
        Assert.Equal("4175746f-4341-4450-6c61-6e56616c7665", CustomPartsHelper.GetGuidFromParyType("Valve"));
        // Longer names are cut to 16 characters, so names alike in those share a Guid.
        Assert.Equal(CustomPartsHelper.GetGuidFromParyType("CustomEccentricReducer"), CustomPartsHelper.GetGuidFromParyType("CustomEccentricReducers"));
        // These two names differ within their first 16 characters, so their Guids differ.
        Assert.NotEqual(CustomPartsHelper.GetGuidFromParyType("CustomEccentricReducer"), CustomPartsHelper.GetGuidFromParyType("CustomConcentricReducer"));
    }

    [Fact]
    public void GeometryDefinitionRoundTripsAndSkipsMalformedParts()
    {
        // Spaces around keys and values are trimmed. "junk" has no "=" and "a=b=c" has two, so
        // both are dropped.
        Dictionary<string, string> definition = CustomPartsHelper.ParseGeoDefinition(" D = 100 , L=250,junk, a=b=c");

        Assert.Equal(new Dictionary<string, string> { { "D", "100" }, { "L", "250" } }, definition);
        // Pairs are joined with "=" and "," and no spaces, so the trimmed input comes back in a
        // compact form.
        Assert.Equal("D=100,L=250", CustomPartsHelper.ToDefinitionString(definition));
    }

    [Fact]
    public void BlockInfoIsReadBesideTheDrawingElseEmpty()
    {
        string dwg = Path.Combine(NewFolder(), "CustomValves.dwg");
        // With no XML file beside the drawing, the result is an empty collection, not an error.
        Assert.Equal(0, CustomPartsHelper.GetBlockInfoCollection(dwg).Count);

        // The info file's name is the drawing's full path with ".xml" appended.
        File.WriteAllText(dwg + ".xml",
            "<BlockInfoCollection><blockInfoList><block><name>GATE_V</name><portCnt>2</portCnt><imageName>gate.png</imageName></block></blockInfoList></BlockInfoCollection>");

        // Looking up "gate_v" finds the block named GATE_V, so the collection's keys ignore case.
        Assert.Equal(2, CustomPartsHelper.GetBlockInfoCollection(dwg)["gate_v"].portCnt);
    }
}
