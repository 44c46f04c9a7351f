/*
 * Copies the size mapping held by the 3D interop layer into the project's
 * PIDToSpecClassMapping.xml. SavePIDToSpecSizeMapping finds that file in the current project
 * folder and loads it as a PnPMap. It has UpdatePIDToSpecSizeMap write the sizes into the class
 * map named by PIDToSpecSizeMapKey, writes the file back, and then resets the class map that
 * SpecUtils keeps in memory. UpdatePIDToSpecSizeMap also works alone on a map already in memory
 * and creates the class map collection and the keyed entry when they are absent.
 */
using System.IO;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonDatabase;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDInterop;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.PnIDUi;

namespace Autodesk.ProcessPower.InteropUtils
{
    public class PnIDToSpecSizeMappingUtils
    {
        public PnIDToSpecSizeMappingUtils()
        {
        }


        /// <summary>
        /// Used as both Name and ExternalObjectName of the entry that holds the size pairs; it is a
        /// public, writable static, so changing it changes which entry later updates find.
        /// </summary>
        public static string PIDToSpecSizeMapKey = "PnP_PID_To_3d_Aux_Size_Mappings";	

        //saves the size mapping to PIDToSpecClassMapping.xml
        public static void SavePIDToSpecSizeMapping()
        {
            // CurrentProject is read without a null check, so this requires an open project.
            string strProjectFolder = PlantApplication.CurrentProject.ProjectFolderPath;
            if (string.IsNullOrEmpty(strProjectFolder) || !Directory.Exists(strProjectFolder))
            {
                return;
            }

            string strPidToSpecMapFile = strProjectFolder + @"\\PIDToSpecClassMapping.xml";

            PnPMap pidtoSpecMap = null;
            try
            {
                // A missing or unreadable file throws here; the catch turns that into a null map,
                // and the save ends without writing anything.
                pidtoSpecMap = PnPMap.FromXmlFile(strPidToSpecMapFile);
            }
            catch
            {
                pidtoSpecMap = null;
            }

            if (pidtoSpecMap == null)
            {
                return;
            }

            // The update runs before the write so that the saved file carries the new size pairs.
            UpdatePIDToSpecSizeMap(pidtoSpecMap);

            pidtoSpecMap.ToXmlFile(strPidToSpecMapFile);

            //must re-read the map into memory in case user goto PIDToSpec size mapping dialog that uses map in memory
            SpecUtils.ResetClassMap();
        }

        public static void UpdatePIDToSpecSizeMap(PnPMap pidtoSpecMap)
        {
            if (pidtoSpecMap == null)
            {
                return;
            }

            // Without the interop mapping there is no size source, so the map is left untouched.
            PnP3dInteropMapping pnP3dMapping = PnP3dInteropMapping.GetInteropMapping();
            if (pnP3dMapping == null)
            {
                return;	//failed to get mapping
            }

            //the class property map is null
            if (pidtoSpecMap.ClassPropertyMaps == null)
            {
                // A map loaded without class maps gets an empty collection so that the Add below
                // has a target.
                PnPClassMapCollection clsMaps = new PnPClassMapCollection();
                pidtoSpecMap.ClassPropertyMaps = clsMaps;
            }

            PnPClassMap pidToSpecClassMap = pidtoSpecMap.FindClassPropertyMapByClassName(PIDToSpecSizeMapKey);
            if (pidToSpecClassMap == null)
            {
                pidToSpecClassMap = new PnPClassMap();
                pidToSpecClassMap.Name = PIDToSpecSizeMapKey;
                pidToSpecClassMap.ExternalObjectName = PIDToSpecSizeMapKey;
                pidtoSpecMap.ClassPropertyMaps.Add(pidToSpecClassMap);
            }

            PnPClassMap sizemap = pnP3dMapping.GetSizeMap();
            if (sizemap == null)
            {
                // Without a 3D size map, pairs left from an earlier save are cleared, so the file
                // keeps no old sizes.
                if (pidToSpecClassMap.PropertyPairCollection != null && pidToSpecClassMap.PropertyPairCollection.Count > 0)
                {
                    pidToSpecClassMap.PropertyPairCollection.Clear();
                }
            }
            else
            {
                // Assigns the size map's PropertyPairCollection to the keyed entry, replacing
                // whatever pairs it held.
                pidToSpecClassMap.PropertyPairCollection = sizemap.PropertyPairCollection;
            }
        }
    }
}
