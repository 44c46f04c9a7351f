using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dPartTool
{
    /// <summary>
    /// The part tool module's exports: tool palettes of the current project's spec parts, one tool per part family
    /// (named by its long description; its spec, part type, family id and sizes kept as the tool's properties), or one
    /// tool per part added. The dynamic palettes: piping (the families of a spec), pipe supports (the project's
    /// PipeSupportsSpec) and instruments (the current spec's parts of category Instruments); each is made anew.
    /// </summary>
    public static class PartTool
    {
        public const string DynamicPalette = "Dynamic Piping";
        public const string DynamicPipeSupportsPalette = "Dynamic Pipe Supports";
        public const string DynamicInstrumentsPalette = "Dynamic Instruments";
        public const string PipeSupportsSpec = "PipeSupportsSpec";

        public static bool CreatePaletteFromSpec(string specName)
        {
            return Fill(specName, specName, null);
        }

        public static bool CreateDynamicPaletteFromSpec(string specName)
        {
            return Fill(DynamicPalette, specName, null);
        }

        public static bool CreateDynamicPipeSupportsPalette()
        {
            return Fill(DynamicPipeSupportsPalette, PipeSupportsSpec, null);
        }

        public static bool CreateDynamicInstrumentsPalette()
        {
            return Fill(DynamicInstrumentsPalette, new UISettings().CurrentSpec, "Instruments");
        }

        public static bool RemoveDynamicPalette()
        {
            return ToolPaletteManager.Manager.RemovePalette(DynamicPalette);
        }

        public static bool RemoveDynamicPipeSupportsPalette()
        {
            return ToolPaletteManager.Manager.RemovePalette(DynamicPipeSupportsPalette);
        }

        public static bool RemoveDynamicInstrumentsPalette()
        {
            return ToolPaletteManager.Manager.RemovePalette(DynamicInstrumentsPalette);
        }

        /// <summary>Adds a tool for the spec part with the guid to the spec's palette (made when missing).</summary>
        public static bool AddSpecPartByGuidToToolPalette(string specName, string guid)
        {
            Guid partGuid;
            using (PipePartSpecification spec = Open(specName))
                return spec != null && Guid.TryParse(guid, out partGuid) && AddTool(specName, spec.FindPart(partGuid));
        }

        public static bool AddSpecPartByPartIdToToolPalette(string specName, long partId)
        {
            using (PipePartSpecification spec = Open(specName))
                return spec != null && partId > 0 && partId <= int.MaxValue && AddTool(specName, spec.FindPart((int)partId));
        }

        private static bool AddTool(string paletteName, Part part)
        {
            if (part == null)
                return false;
            Palette palette = ToolPaletteManager.Manager.FindPalette(paletteName);
            if (palette == null)
            {
                palette = new Palette(paletteName);
                ToolPaletteManager.Manager.Palettes.Add(palette);
            }
            palette.Tools.Add(ToolOf(paletteName, new List<Part> { part }));
            return true;
        }

        /// <summary>Makes the palette anew from the spec's families (of the category, when given); false when there are none.</summary>
        private static bool Fill(string paletteName, string specName, string category)
        {
            using (PipePartSpecification spec = Open(specName))
            {
                if (spec == null)
                    return false;
                List<Part> parts = spec.SelectParts(PartsRepository.PartsRepository.EngineeringItemsTable, null)
                    .Where(p => category == null || (p.PropertyNames.Contains("PartCategory") && string.Equals(Convert.ToString(p["PartCategory"]), category, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                if (parts.Count == 0)
                    return false;
                Palette palette = new Palette(paletteName);
                foreach (IGrouping<string, Part> family in parts.GroupBy(p => p.PartFamilyID, StringComparer.OrdinalIgnoreCase))
                    palette.Tools.Add(ToolOf(specName, family.ToList()));
                ToolPaletteManager.Manager.RemovePalette(paletteName);
                ToolPaletteManager.Manager.Palettes.Add(palette);
                return true;
            }
        }

        private static Tool ToolOf(string specName, List<Part> family)
        {
            Part first = family[0];
            string name = first.PropertyNames.Contains("PartFamilyLongDesc") ? Convert.ToString(first["PartFamilyLongDesc"]) : string.Empty;
            List<NominalDiameter> sizes = family.Select(p => p.NominalDiameter).Where(nd => !nd.IsNull).ToList();
            sizes.Sort((a, b) => a.CompareTo(b));
            string sizeList = string.Join(", ", sizes.Select(nd => nd.ToDisplayString()).Distinct());
            Tool tool = new Tool(name.Length > 0 ? name : first.PartType, (first.PartType + " " + sizeList).Trim());
            tool.Properties["Spec"] = specName;
            tool.Properties["PartType"] = first.PartType;
            tool.Properties["PartFamilyId"] = first.PartFamilyID;
            tool.Properties["Sizes"] = sizeList;
            return tool;
        }

        /// <summary>The current project's spec of that name, or null.</summary>
        private static PipePartSpecification Open(string specName)
        {
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            if (piping == null || !piping.SpecExists(specName))
                return null;
            return PipePartSpecification.OpenSpecification(piping.GetSpecFileName(specName));
        }
    }
}
