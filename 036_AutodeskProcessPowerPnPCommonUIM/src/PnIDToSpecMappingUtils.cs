/*
 * Refreshes the size-mapping section of the project's PIDToSpecClassMapping.xml from the size map
 * held by the current PnPInteropMapping. SavePIDToSpecSizeMapping loads that file, hands it to
 * UpdatePIDToSpecSizeMap and writes it back. GetPIDToSpecClassMap finds or creates the named class
 * map inside a map, and the private UpdatePIDToSpecMap copies or clears its property pairs.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using System.IO;

public class PnIDToSpecMappingUtils
{
    public PnIDToSpecMappingUtils()
    {
    }
    /// <summary>
    /// Used as both the Name and the ExternalObjectName of the class map that holds the size pairs.
    /// </summary>
    public static string PIDToSpecSizeMapKey = "PnP_PID_To_3d_Aux_Size_Mappings";

    public static void SavePIDToSpecSizeMapping()
    {
        string projectFolder = PlantApplication.CurrentProject.ProjectFolderPath;
        if (string.IsNullOrEmpty(projectFolder) || !Directory.Exists(projectFolder))
        {
            return;
        }
        string mapFile = (projectFolder + "\\\\" + "PIDToSpecClassMapping.xml");
        PnPMap map = null;

        // Any load failure is swallowed and treated like a missing map, so the file is left
        // untouched.
        try
        {
            map = PnPMap.FromXmlFile(mapFile);
        }
        catch
        {
            map = null;
        }

        if (map == null)
        {
            return;
        }
        UpdatePIDToSpecSizeMap(map);
        if (map != null)
        {
            map.ToXmlFile(mapFile);
        }
    }

    public static void UpdatePIDToSpecSizeMap(PnPMap pidtoSpecMap)
    {
        PnPClassMap desMap = GetPIDToSpecClassMap(pidtoSpecMap, PIDToSpecSizeMapKey);
        if (desMap == null)
        {
            return;
        }

        PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
        if (mapping == null)
        {
            return;
        }

        PnPClassMap sourceMap = mapping.GetSizeMap();
        UpdatePIDToSpecMap(desMap, sourceMap);
    }

    /// <summary>
    /// Because GetPIDToSpecClassMap creates missing entries, both maps gain a class map under the
    /// key; the destination is cleared only when pidtoSpecMap itself is null.
    /// </summary>
    public static void UpdatePIDToSpecMap(PnPMap desMap, PnPMap pidtoSpecMap, string PIDToSpecMapKey)
    {
        PnPClassMap desClassMap = GetPIDToSpecClassMap(desMap, PIDToSpecMapKey);
        PnPClassMap sourceClassMap = GetPIDToSpecClassMap(pidtoSpecMap, PIDToSpecMapKey);
        UpdatePIDToSpecMap(desClassMap, sourceClassMap);
    }

    private static void UpdatePIDToSpecMap(PnPClassMap desClassMap, PnPClassMap sourceClassMap)
    {
        if (desClassMap == null)
        {
            return;
        }

        // With no source, the destination ends up with no pairs rather than keeping stale ones.
        if (sourceClassMap == null)
        {
            if (desClassMap.PropertyPairCollection != null && desClassMap.PropertyPairCollection.Count > 0)
            {
                desClassMap.PropertyPairCollection.Clear();
            }
        }
        else
        {
            desClassMap.PropertyPairCollection = sourceClassMap.PropertyPairCollection;
        }

    }

    private static PnPClassMap GetPIDToSpecClassMap(PnPMap pidtoSpecMap, string PIDToSpecMapKey)
    {
        if (pidtoSpecMap == null)
        {
            return null;
        }

        PnPClassMapCollection classMaps = pidtoSpecMap.ClassPropertyMaps;
        if (classMaps == null)
        {
            classMaps = new PnPClassMapCollection();
            pidtoSpecMap.ClassPropertyMaps = classMaps;
        }

        // Found or created, the entry comes back non-null whenever the map is non-null, and a new
        // one is added to the map so it is saved along with it.
        PnPClassMap classMap = pidtoSpecMap.FindClassPropertyMapByClassName(PIDToSpecMapKey);
        if (classMap == null)
        {
            classMap = new PnPClassMap();
            classMap.Name = PIDToSpecMapKey;
            classMap.ExternalObjectName = PIDToSpecMapKey;
            classMaps.Add(classMap);
        }
        return classMap;
    }
}
