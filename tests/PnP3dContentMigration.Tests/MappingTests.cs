/*
 * Checks the content migration mapping classes by writing their XML to a new temp folder and
 * reading it back. PnPPlant3dToMEPSchemaMapping is built from a class map file and an enum file,
 * then queried for property lists, derived classes and external names. P3dMiscMap is saved and
 * reloaded with one hardcode rule. P3dScriptMatch is compared against value lists. Each test makes
 * its own folder, so the tests share no files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnP3dContentMigration;
using Xunit;

public class MappingTests
{
    /// <summary>
    /// Each call gives a different folder, because the GUID in "N" format is 32 hex digits with no
    /// dashes. The folder is left behind after the test.
    /// </summary>
    private static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "mep-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// The parent class name goes into UIDPropertyNames, and the first test's expectations show
    /// that this is how a class reaches its parent's properties. The pairs are read two at a time
    /// as (Name, ExternalPropertyName), so their count must be even.
    /// </summary>
    private static PnPClassMap ClassMap(string name, string external, string parent, params string[] pairs)
    {
        PnPClassMap map = new PnPClassMap { Name = name, ExternalObjectName = external };
        if (parent != null)
            map.UIDPropertyNames.Add(parent);
        for (int i = 0; i < pairs.Length; i += 2)
            map.PropertyPairCollection.Add(new PnPPropertyPair { Name = pairs[i], ExternalPropertyName = pairs[i + 1] });
        return map;
    }

    [Fact]
    public void MapsPropertiesUpTheClassHierarchyToEnumValues()
    {
        string folder = NewFolder();
        PnPMap map = new PnPMap();
        map.ClassPropertyMaps.Add(ClassMap("Pipe", "MEPPipe", "PipeRunComponent", "Size", "NominalSize", "Material", "MaterialCode"));
        // " Flow " has spaces around it and "NominalSize" differs in case from the enum
        // "NOMINALSIZE". The expected values 7 and 3 therefore need the enum lookup to ignore case
        // and surrounding spaces.
        map.ClassPropertyMaps.Add(ClassMap("PipeRunComponent", "MEPComponent", null, "Service", " Flow "));
        map.ToXmlFile(Path.Combine(folder, "Plant3dToMEPSchemaMapping.xml"));
        AecbEnumsTypeCollection enums = new AecbEnumsTypeCollection();
        enums.Add(new AecbEnumsType("NOMINALSIZE", 3, "size", "Nominal Size", "double", false, string.Empty));
        enums.Add(new AecbEnumsType("Flow", 7, "flow", "Flow", "string", false, string.Empty));
        enums.ToXmlFile(Path.Combine(folder, "AecbEnums.xml"));

        PnPPlant3dToMEPSchemaMapping mapping = new PnPPlant3dToMEPSchemaMapping(Path.Combine(folder, "Plant3dToMEPSchemaMapping.xml"), Path.Combine(folder, "AecbEnums.xml"));

        // Pipe's own pairs come first and its parent's come after. Size maps to NOMINALSIZE's
        // value 3, MaterialCode has no enum and gets -1, and Service comes up from
        // PipeRunComponent as 7.
        Assert.Equal(new[] { new KeyValuePair<string, int>("Size", 3), new KeyValuePair<string, int>("Material", -1), new KeyValuePair<string, int>("Service", 7) },
            mapping.FindPropMappingListByClassName("Pipe", false));
        // Passing true drops the -1 entries, so Material disappears and Size and Service remain.
        Assert.Equal(new[] { "Size", "Service" }, mapping.FindPropMappingListByClassName("Pipe", true).ConvertAll(p => p.Key));
        List<PnPClassMap> children = new List<PnPClassMap>();
        // The list passed by ref is filled with the maps that name PipeRunComponent as their
        // parent, and Pipe is the only one.
        mapping.FindExtendsClassMaps("PipeRunComponent", ref children);
        Assert.Equal("MEPPipe", Assert.Single(children).ExternalObjectName);
        // The lookup finds "MEPComponent" from the lower-case "mepcomponent", so it ignores case.
        Assert.Equal("PipeRunComponent", Assert.Single(mapping.FindClassPropertyMapByExternalObjectName("mepcomponent")).Name);

        // After Clear, both the class lookup and the list of class names come back empty.
        mapping.Clear();
        Assert.Empty(mapping.FindPropMappingListByClassName("Pipe", false));
        Assert.Empty(mapping.GetAllClassMappingName());
    }

    [Fact]
    public void MiscMapKeepsItsHardcodeRulesInItsFile()
    {
        // The "sub" folder is not created beforehand, so ToXmlFile has to create it for this write
        // to succeed.
        string file = Path.Combine(NewFolder(), "sub", "P3dMiscMap.xml");
        P3dMiscMap misc = new P3dMiscMap { EnableHardcodeRules = true, RunningTextProperty = "LongDescription" };
        // The "=" argument is not among the five values checked after the reload.
        misc.HardcodeItemCollection.Add(new P3dHardcodeItem("Valve", "EndType", "FL", "=", "FlangeStd", "ASME B16.5"));
        misc.ToXmlFile(file);

        P3dMiscMap read = P3dMiscMap.FromXmlFile(file);

        Assert.True(read.EnableHardcodeRules);
        Assert.Equal("LongDescription", read.RunningTextProperty);
        P3dHardcodeItem rule = Assert.Single(read.HardcodeItemCollection);
        // All five fields are compared as one array, so a single assertion covers the whole rule.
        Assert.Equal(new[] { "Valve", "EndType", "FL", "FlangeStd", "ASME B16.5" },
            new[] { rule.PartType, rule.Name, rule.PropertyValue, rule.HardcodePropertyName, rule.HardcodePropertyValue });
    }

    [Fact]
    public void ScriptMatchComparesValuesByPositionIgnoringCase()
    {
        StringCollection values = new StringCollection();
        values.AddRange(new[] { "Flanged", "Gate" });
        // The two values are matched by position against the values passed to IsMatch.
        P3dScriptMatch match = new P3dScriptMatch("CPV_GATE", values, new P3dGeomPropertyPairCollection());

        // Case is ignored, but order counts: swapping the values fails, and so does a shorter
        // list.
        Assert.True(match.IsMatch(Values("FLANGED", "gate")));
        Assert.False(match.IsMatch(Values("Gate", "Flanged")));
        Assert.False(match.IsMatch(Values("Flanged")));
    }

    /// <summary>
    /// Packs the given strings into a StringCollection, which is the type IsMatch takes.
    /// </summary>
    private static StringCollection Values(params string[] values)
    {
        StringCollection collection = new StringCollection();
        collection.AddRange(values);
        return collection;
    }
}
