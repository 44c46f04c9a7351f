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

        /// <summary>A P&amp;ID project (closed) and a copy of its folder (side); the project's folder.</summary>
        private string MakePlantAndCopy(out string side)
        {
            new PnIdProjectPartsApplication().Initialize();
            string current = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(current, "Plant", "P&ID plant");
            PnIdTemplate.AddPart(plant, current, Path.Combine(m_folder, "Template"));
            plant.Close();
            side = Path.Combine(m_folder, "Copy");
            CopyFolder(current, side);
            return current;
        }

        /// <summary>
        /// PlantProjectCompare's compare (as its window runs it: the side project first, the current one second) lists
        /// the painter colour setting the side copy has and the current one lacks under the P&amp;ID part.
        /// </summary>
        [Fact]
        public void CompareListsAColourSettingOnlyTheOtherCopyHas()
        {
            string current = MakePlantAndCopy(out string side);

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

        private static void SetViews(Project part, string views)
        {
            System.Xml.XmlElement section = part.CreateElement(Project.DataViewsSection);
            section.InnerXml = views;
            part.DocumentElement.AppendChild(section);
        }

        /// <summary>
        /// The compare lists the side copy's data views against the current one's by id (a view's name, scope and
        /// levels that differ, a level only the current view has as OldOnly, a view only one copy has), and the merge
        /// with the removal left unchosen brings the side's views in and keeps the current copy's own, saved.
        /// </summary>
        [Fact]
        public void CompareListsTheDataViewsThatDifferAndMergeTakesTheSidesViews()
        {
            string current = MakePlantAndCopy(out string side);
            Project sidePart = Load(side).ProjectParts["PnId"];
            SetViews(sidePart, "<ProjectDataView id=\"v1\" name=\"Lines by size\" scope=\"Drawing\"><Levels><ProjectDataViewLevel object=\"Pipe\" property=\"Tag\" />" +
                "<ProjectDataViewLevel object=\"Pipe\" property=\"Size\" /></Levels></ProjectDataView><ProjectDataView id=\"v3\" name=\"Valves\" scope=\"Project\" />");
            PlantProject currentProject = Load(current);
            Project currentPart = currentProject.ProjectParts["PnId"];
            SetViews(currentPart, "<ProjectDataView id=\"v1\" name=\"Lines\" scope=\"Project\"><Levels><ProjectDataViewLevel object=\"Pipe\" property=\"Tag\" />" +
                "<ProjectDataViewLevel object=\"Pipe\" property=\"Service\" /><ProjectDataViewLevel object=\"Pipe\" property=\"Spec\" /></Levels></ProjectDataView>" +
                "<ProjectDataView id=\"v2\" name=\"Mine\" scope=\"Project\" />");

            var diffs = new ProjectDiffs() { PartName = "PnId" };
            currentPart.Compare(sidePart, diffs);

            ObjectConflict lines = Assert.IsType<ObjectConflict>(diffs.DataViewConflicts["v1"]);
            Assert.Equal(ConflictType.Modified, lines.Type);
            Assert.Equal("Lines", Assert.IsType<ProjectDataView>(lines.TargetObject).Name);
            Assert.Equal(new[] { "2", "3", "Name", "Scope" }, lines.ChildConflicts.Keys.OrderBy(k => k).ToArray());
            Assert.Equal(ConflictType.OldOnly, lines.ChildConflicts["3"].Type);
            Assert.Equal(ConflictType.Added, diffs.DataViewConflicts["v3"].Type);
            Assert.Equal(ConflictType.Deleted, diffs.DataViewConflicts["v2"].Type);

            diffs.DataViewConflicts["v2"].Selected = false;
            currentPart.Merge(sidePart, diffs, true);
            currentProject.Close();
            m_opened.Remove(currentProject);
            List<ProjectDataView> merged = Load(current).ProjectParts["PnId"].Views;
            Assert.Equal(new[] { "Lines by size", "Mine", "Valves" }, merged.Select(v => v.Name).OrderBy(n => n).ToArray());
            ProjectDataView byPipe = merged.Single(v => v.Id == "v1");
            Assert.Equal(ProjectDataViewScope.Drawing, byPipe.Scope);
            Assert.Equal(new[] { "Tag", "Size" }, byPipe.Levels.Select(l => l.Property).ToArray());
        }
    }
}
