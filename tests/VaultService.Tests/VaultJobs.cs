using System;
using System.IO;
using System.Linq;
using VaultStore = Autodesk.Connectivity.WebServices.VaultStore;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.VaultService;

namespace VaultService.Tests
{
    /// <summary>
    /// A plant project with a P&amp;ID part (in its folder) and a piping part (its settings at the project folder, its
    /// drawings below it, as the document server resolves them), whose databases stand on a "server" (each part's cache
    /// file a link to its database in a shared folder, as a project on SQL Server keeps them); and the vault stand-in in
    /// a folder with one user granted every permission, whose sign-in the vault's sign-in dialog keeps.
    /// </summary>
    internal sealed class VaultSetup : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "vault-" + Guid.NewGuid().ToString("N"));
        public readonly VaultStore Store;

        public VaultSetup()
        {
            Store = new VaultStore(Path.Combine(Folder, "Vault"), "Vault", "designer", "secret");
            Store.Grant(Enumerable.Range(1, 400).Select(i => (long)i).ToArray());
            Environment.SetEnvironmentVariable("PLANT_VAULT_SIGNIN", "Server=localhost;Vault=Vault;UserId=designer;Password=secret");
            new PnIdProjectPartsApplication().Initialize();
            new P3dProjectPartsApplication().Initialize();
            new VaultServiceApplication().Initialize();
        }

        public string ProjectXml => Path.Combine(Folder, "Plant", PlantProject.ProjectFileName);

        /// <param name="withOrtho">Also an ortho part (in the project's Ortho folder, its drawings there).</param>
        public PlantProject MakePlant(bool withOrtho = false)
        {
            string projectFolder = Path.Combine(Folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "vault plant");
            AddPnIdPart(plant, projectFolder, "Plant1 P&ID");
            string pipingTemplateFolder = Path.Combine(Folder, "PipingTemplate");
            Directory.CreateDirectory(pipingTemplateFolder);
            File.WriteAllText(Path.Combine(pipingTemplateFolder, "Piping.xml"), "<Project Units=\"Imperial\" />");
            PipingProject pipingTemplate = new PipingProject();
            pipingTemplate.InitializeNewContent(Path.Combine(pipingTemplateFolder, "Piping.xml"));
            Project piping = plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "Plant1 3D", Description = "piping part", ProjectFolder = projectFolder, DrawingFolder = projectFolder,
                Template = pipingTemplate
            });
            PnPTable pipes = new PnPTable("Pipe", piping.CacheDatabase.Tables[PnPDatabase.PnPBase], false);
            pipes.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            piping.CacheDatabase.Tables.Add(pipes);
            piping.CacheDatabase.AcceptSchemaChanges();
            if (withOrtho)
                AddOrthoPart(plant, projectFolder, "Plant1 Orthos");
            foreach (Project part in plant.ProjectParts)
                MoveToServer(part);
            plant.Close();
            return PlantProject.LoadProject(ProjectXml, true);
        }

        /// <summary>A P&amp;ID part (name) in the project's PnId folder, its symbol and style drawing not empty (as no drawing is).</summary>
        public Project AddPnIdPart(PlantProject plant, string projectFolder, string name)
        {
            Project part = global::PnIdProject.Tests.PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(Folder, "PnIdTemplate"), name);
            File.WriteAllText(part.SymbolAndStyleCacheFile, "# symbol and style drawing\n");
            return part;
        }

        /// <summary>An ortho part (name) in the project's Ortho folder, its drawings there.</summary>
        public void AddOrthoPart(PlantProject plant, string projectFolder, string name)
        {
            // Made as the create-project wizard makes it: its folder, the template part, no database link.
            string orthoFolder = Path.Combine(projectFolder, "Ortho"), orthoTemplate = Path.Combine(Folder, "OrthoTemplate", "Ortho.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(orthoTemplate));
            Directory.CreateDirectory(orthoFolder);
            File.WriteAllText(orthoTemplate, "<Project />");
            OrthoProject template = new OrthoProject();
            template.InitializeNewContent(orthoTemplate);
            plant.CreateProjectPart("Ortho", new OrthoPartFactory(), new CreateProjectSettings
            {
                Name = name, ProjectFolder = orthoFolder, DrawingFolder = orthoFolder, Template = template
            });
        }

        // The part's database goes to the server folder; its cache file becomes the link to it.
        private void MoveToServer(Project part)
        {
            string cache = part.DataCacheFile.Replace('\\', Path.DirectorySeparatorChar);
            string serverDb = Path.Combine(Folder, "Server", part.PartName + ".dcf");
            Directory.CreateDirectory(Path.GetDirectoryName(serverDb));
            part.Close();
            File.Move(cache, serverDb);
            PnPDatabaseLink link = new PnPDatabaseLink { DatabaseEngine = PnPDatabase.SQLiteEngineClass };
            link.Add("Data Source", serverDb);
            link.Add("Integrated Security", true);
            link.ToXmlFile(cache);
        }

        /// <summary>
        /// A drawing of the piping part at a path below the project folder (the stand-in's text drawing) holding one
        /// pipe tagged tag, linked to a row of the part's Pipe table.
        /// </summary>
        public PnPProjectDrawing AddDrawing(PlantProject plant, string relativePath, string tag)
        {
            Project part = plant.ProjectPart("Piping");
            string file = Path.Combine(part.ProjectDwgDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            System.IO.File.WriteAllText(file, "BlockTableRecord handle=100 name=NOZZLE\nBlockReference handle=2B block=NOZZLE position=20,0,0\n");
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(file, FileShare.Read, true, null);
            part.DataLinksManager.EnlistDrawing(db);
            int drawingId = part.DataLinksManager.GetDrawingId(db);
            PnPDatabase cache = part.CacheDatabase;
            cache.GetRow(drawingId)[Project.DWGRELATIVEPATHCOLUMN] = relativePath;
            PnPRow nozzle = cache.Tables["Pipe"].NewRow();
            nozzle["Tag"] = tag;
            cache.Tables["Pipe"].Rows.Add(nozzle);
            PnPRow link = cache.Tables["PnPDataLinks"].NewRow();
            link["DwgId"] = drawingId;
            link["RowId"] = nozzle.RowId;
            link["DwgHandle"] = "2B";
            cache.Tables["PnPDataLinks"].Rows.Add(link);
            cache.AcceptChanges();
            // The drawing carries the guid the part knows it by.
            System.IO.File.WriteAllText(file, "# fingerprint " + part.DataLinksManager.GetDrawingGuid(drawingId) + "\n" + System.IO.File.ReadAllText(file));
            return part.GetDwgFile(drawingId);
        }

        /// <summary>The vault server made and signed in as the wizard does: the registered factory's server, the vault's sign-in dialog.</summary>
        public VaultDocumentServer SignIn(string url = "MasterDbConnect=false")
        {
            PnPDocumentServerFactory factory = PnPDocumentServerFactoryRegistry.GetFactory("Vault");
            DocLogIn login = factory.CreateInstance().LogIn();
            VaultDocumentServer server = (VaultDocumentServer)factory.CreateInstance();
            server.SignIn(login, url);
            return server;
        }

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            foreach (PlantProject open in PlantProject.OpenProjects.ToList())
                open.Close();
            Environment.SetEnvironmentVariable("PLANT_VAULT_SIGNIN", null);
            Directory.Delete(Folder, true);
        }
    }
}
