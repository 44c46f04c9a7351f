using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;

namespace ValidationRules.Tests
{
    /// <summary>
    /// A plant project made in a temp folder: a P&amp;ID part made from a template by 054's factory and, when asked, a
    /// piping (3D) part made by 031's; in each, equipment owning nozzles (AssetOwnership), drawings of circles, and
    /// rows linked to those circles. Validate opens it and runs VALIDATE's manager over the opened drawings.
    /// </summary>
    internal sealed class InteropProject : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidrules-" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, Database> m_drawings = new Dictionary<string, Database>();
        private readonly PlantProject m_plant;
        private Project m_part;
        private int m_drawingId;

        public InteropProject(bool withPiping)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the parts' assemblies
            new P3dProjectPartsApplication().Initialize();
            string projectFolder = Path.Combine(m_folder, "Plant");
            m_plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            Project pid = global::PnIdProject.Tests.PnIdTemplate.AddPart(m_plant, projectFolder, Path.Combine(m_folder, "Template"));
            AddSchema(pid.CacheDatabase, "Nozzles");
            if (withPiping)
            {
                string pipingTemplate = Path.Combine(m_folder, "PipingTemplate");
                Directory.CreateDirectory(pipingTemplate);
                File.WriteAllText(Path.Combine(pipingTemplate, "Piping.xml"), "<Project Units=\"Imperial\" />");
                PipingProject piping = new PipingProject();
                piping.InitializeNewContent(Path.Combine(pipingTemplate, "Piping.xml"));
                Project model = m_plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
                {
                    Name = "P3D",
                    ProjectFolder = Path.Combine(projectFolder, "Piping"),
                    DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                    Template = piping
                });
                AddSchema(model.CacheDatabase, "Nozzle");
            }
            Part("PnId");
        }

        public string ProjectXml
        {
            get { return Path.Combine(m_folder, "Plant", PlantProject.ProjectFileName); }
        }

        public Database this[string drawing]
        {
            get { return m_drawings[drawing]; }
        }

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>Rows and drawings go to this part from now on.</summary>
        public void Part(string name)
        {
            m_part = m_plant.ProjectPart(name);
        }

        /// <summary>A drawing of the part holding a circle for each handle.</summary>
        public void Drawing(string name, params string[] handles)
        {
            string file = Path.Combine(m_part.ProjectDwgDirectory, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, string.Concat(handles.Select((h, i) => "Circle handle=" + h + " center=" + (10 * i) + ",0,0 radius=2\n")));
            Database db = new Database(false, true);
            db.ReadDwgFile(file, FileShare.Read, true, null);
            m_drawings[name] = db;
            m_part.DataLinksManager.EnlistDrawing(db);
            m_drawingId = m_part.DataLinksManager.GetDrawingId(db);
            // The file carries the guid the part knows it by, as VALIDATE matches the drawings it opens.
            File.WriteAllText(file, "# fingerprint " + m_part.DataLinksManager.GetDrawingGuid(m_drawingId) + "\n" + File.ReadAllText(file));
        }

        public string DrawingFile(string name)
        {
            return Path.Combine(m_part.ProjectDwgDirectory, name);
        }

        public int Row(string table, string tag)
        {
            PnPDatabase db = m_part.CacheDatabase;
            PnPRow row = db.Tables[table].NewRow();
            row["Tag"] = tag;
            db.Tables[table].Rows.Add(row);
            db.AcceptChanges();
            return row.RowId;
        }

        /// <summary>Links the row to the object of that handle in the last drawing made.</summary>
        public int Link(int rowId, string handle)
        {
            PnPDatabase db = m_part.CacheDatabase;
            PnPRow link = db.Tables["PnPDataLinks"].NewRow();
            link["DwgId"] = m_drawingId;
            link["RowId"] = rowId;
            link["DwgHandle"] = handle;
            db.Tables["PnPDataLinks"].Rows.Add(link);
            db.AcceptChanges();
            return rowId;
        }

        public int Own(int owner, int owned)
        {
            Relate("AssetOwnership", "Owner", owner, "Owned", owned);
            return owned;
        }

        /// <summary>Adds a tagged class to the part's schema (and the relationship type between two classes, when given).</summary>
        public void Schema(string table, string relationship = null, string role1 = null, string table1 = null, string role2 = null, string table2 = null)
        {
            PnPDatabase db = m_part.CacheDatabase;
            if (!db.Tables.Contains(table))
            {
                PnPTable added = new PnPTable(table, db.Tables[PnPDatabase.PnPBase], false);
                added.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
                db.Tables.Add(added);
            }
            if (relationship != null)
            {
                PnPRelationshipType type = new PnPRelationshipType(relationship);
                type.RoleTypes.Add(new PnPRoleType(role1, table1, RoleCardinality.Many));
                type.RoleTypes.Add(new PnPRoleType(role2, table2, RoleCardinality.Many));
                db.RelationshipTypes.Add(type);
            }
            db.AcceptSchemaChanges();
        }

        public void Relate(string relationship, string role1, int rowId1, string role2, int rowId2)
        {
            PnPRelationshipType type = m_part.CacheDatabase.RelationshipTypes[relationship];
            PnPRelationship related = new PnPRelationship(type);
            related[role1] = rowId1;
            related[role2] = rowId2;
            type.Relationships.Add(related);
            m_part.CacheDatabase.AcceptChanges();
        }

        /// <summary>
        /// Opens the project and runs the rule, the only one enabled, over the opened drawings with VALIDATE's manager
        /// (the interop module's export registered 090's rules with it).
        /// </summary>
        public AcPpValidationManager Validate(string ruleGuid, params string[] drawings)
        {
            m_plant.Close();
            PlantApplication.OpenProject(ProjectXml);
            AcPpValidationManager manager = ValidationSingleton.Manager;
            manager.Errors.Clear();
            manager.Settings.EnabledRuleGuids.Clear();
            manager.Settings.EnabledRuleGuids.Add(ruleGuid);
            AcPpValidationAllOpenedDrawingManager opened = new AcPpValidationAllOpenedDrawingManager();
            foreach (string drawing in drawings)
                opened.Add(m_drawings[drawing]);

            manager.ValidateDrawings(opened);
            return manager;
        }

        /// <summary>
        /// Turns the rule on in the piping part (where 090's rules keep it), opens the project and runs VALIDATE through
        /// the host runner on the drawing, with the validation and the interop module loaded; VALIDATE's manager.
        /// </summary>
        public AcPpValidationManager RunValidate(string ruleGuid, string drawing, TextWriter output)
        {
            Project piping = m_plant.ProjectPart("Piping");
            piping.SetReportErrorStateString(ruleGuid, true);
            piping.Save();
            m_plant.Close();
            PlantApplication.OpenProject(ProjectXml);
            HostRunner.Program.Run(new[] { drawing, typeof(ValidateCommands).Assembly.Location, typeof(Autodesk.ProcessPower.Interop.DuplicatedPIDTagsRule).Assembly.Location, "VALIDATE" },
                new StringReader(string.Empty), output);
            return ValidationSingleton.Manager;
        }

        private static void AddSchema(PnPDatabase db, string nozzleTable)
        {
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
            db.Tables.Add(equipment);
            PnPTable nozzles = db.Tables.Contains(nozzleTable) ? db.Tables[nozzleTable] : new PnPTable(nozzleTable, db.Tables[PnPDatabase.PnPBase], false);
            if (!db.Tables.Contains(nozzleTable))
            {
                nozzles.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
                db.Tables.Add(nozzles);
            }
            PnPRelationshipType ownership = new PnPRelationshipType("AssetOwnership");
            ownership.RoleTypes.Add(new PnPRoleType("Owner", "Equipment", RoleCardinality.One));
            ownership.RoleTypes.Add(new PnPRoleType("Owned", nozzleTable, RoleCardinality.Many));
            db.RelationshipTypes.Add(ownership);
            db.AcceptSchemaChanges();
        }
    }
}
