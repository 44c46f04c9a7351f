using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using PnIdProject.Tests;
using Xunit;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace ProjectManagerUI.Tests
{
    public class ProjectCompareTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "prjcompare-" + Guid.NewGuid().ToString("N"));
        private readonly List<PlantProject> m_opened = new List<PlantProject>();

        public void Dispose()
        {
            m_opened.ForEach(p => p.Close());
            Directory.Delete(m_folder, true);
        }

        private PlantProject Load(string folder)
        {
            PlantProject project = PlantProject.LoadProject(Path.Combine(folder, PlantProject.ProjectFileName), true);
            m_opened.Add(project);
            return project;
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
        }

        /// <summary>
        /// PlantProjectCompare's compare (as its window runs it: the side project first, the current one second) lists
        /// the painter colour setting the side copy has and the current one lacks under the P&amp;ID part.
        /// </summary>
        [Fact]
        public void CompareListsAColourSettingOnlyTheOtherCopyHas()
        {
            new PnIdProjectPartsApplication().Initialize();
            string current = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(current, "Plant", "P&ID plant");
            PnIdTemplate.AddPart(plant, current, Path.Combine(m_folder, "Template"));
            plant.Close();
            string side = Path.Combine(m_folder, "Copy");
            CopyFolder(current, side);

            PlantProject sideProject = Load(side);
            Project sidePart = sideProject.ProjectParts["PnId"];
            PnPTable colors = sidePart.CacheDatabase.Tables["PnPPainterColorSettings"];
            PnPRow row = colors.NewRow();
            row["StyleName"] = "Color by Service";
            row["PropValue"] = "Air";
            row["ColorValue"] = PnIdPart.GetColorString(Color.FromColorIndex(ColorMethod.ByAci, 3));
            row["TransparencyValue"] = 0.0;
            colors.Rows.Add(row);
            sidePart.CacheDatabase.AcceptChanges();
            PlantProject currentProject = Load(current);

            // CompareWindow.CompareProjects (WPF: its class doesn't load under Mono) compares each part of the current
            // project with the side project's part of the same name, as here.
            var diffs = new ProjectDiffs() { PartName = "PnId" };
            currentProject.ProjectParts["PnId"].Compare(sidePart, diffs);

            Conflict style = diffs.ColorSettingConflicts.Single();
            Assert.Equal("Color by Service", style.Name);
            Assert.Equal(ConflictType.Modified, style.Type);
            Conflict settings = style.ChildConflicts["PnPPainterColorSettings"];
            Assert.Equal(ConflictType.Modified, settings.Type);
            Conflict air = settings.ChildConflicts.Values.Single();
            Assert.Equal("Air", air.Name);
            Assert.Equal(ConflictType.Added, air.Type);
            Assert.Empty(diffs.StyleConflicts);

            // Update (CompareWindow.MergeProjects) merges the listed differences into the current project.
            currentProject.ProjectParts["PnId"].Merge(sidePart, diffs, true);
            Assert.Contains("Air", ((PnIdPart)currentProject.ProjectParts["PnId"]).GetColorSettings("Color by Service", false).Select(c => c.PropertyValue));
        }
    }
}
