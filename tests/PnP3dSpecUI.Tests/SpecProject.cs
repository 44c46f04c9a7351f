/*
 * Builds a piping project on disk for the spec UI tests. Open creates an Imperial template, a
 * plant and its piping part, then fills spec CS150 through a repository made by MakeRepository and
 * parts added by Add. After that it closes the plant, reopens it through PlantApplication as the
 * current project, and writes and enlists the model drawing. MakeRepository's schema is also used
 * for model part files, so tests can copy spec parts into a second repository with the same
 * columns.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

/// <summary>
/// A plant project in a temp folder with a piping part (Imperial) whose spec CS150 is made through the parts
/// repository: 4" pipe (BW), 4" flanged and welded elbows, a 6" flanged elbow. The project is opened as the
/// current one; its model Model1.dwg holds the given text and is enlisted in the piping part.
/// </summary>
internal static class SpecProject
{
    /// <summary>
    /// Tests also write this name as the drawing's CurrentSpec, so commands and checks look up this
    /// same spec.
    /// </summary>
    public const string Spec = "CS150";

    public static string Open(string folder, string drawingText)
    {
        new P3dProjectPartsApplication().Initialize();
        string templateFolder = Path.Combine(folder, "Template");
        Directory.CreateDirectory(templateFolder);
        // The template only sets Imperial units, which the tests later see as Units.SAE.
        File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project Units=\"Imperial\" />");
        PipingProject template = new PipingProject();
        template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
        string projectFolder = Path.Combine(folder, "Plant");
        PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "spec UI");
        PipingProject piping = (PipingProject)plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
        {
            Name = "P3D",
            ProjectFolder = Path.Combine(projectFolder, "Piping"),
            DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
            Template = template
        });
        // The spec path comes from the piping part, and its folder may not exist yet, so it is
        // created before the repository file is written.
        string specFile = piping.GetSpecFileName(Spec);
        Directory.CreateDirectory(Path.GetDirectoryName(specFile));
        // The repository file is created first with only the schema, then opened as a
        // specification to receive parts.
        MakeRepository(specFile, false);
        using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
        {
            Add(spec, "Pipe", "P1", 4, "BW", 10.0, "KG");
            // E1 is added at 4" and at 6" below, so one family spans two sizes. The palette shows
            // it as one tool with both sizes.
            Add(spec, "Elbow", "E1", 4, "FL", 5.0, "KG");
            Add(spec, "Elbow", "E2", 4, "BW", 4.0, "KG");
            Add(spec, "Elbow", "E1", 6, "FL", 9.0, "KG");
            // Changes are accepted inside the using block, before the specification is disposed,
            // so the parts are stored in the file.
            spec.AcceptChanges();
        }
        // The plant is closed and opened again through PlantApplication so that it becomes the
        // current project that the plug-in code reads.
        plant.Close();
        PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
        string drawing = Path.Combine(projectFolder, "Piping", "Models", "Model1.dwg");
        Directory.CreateDirectory(Path.GetDirectoryName(drawing));
        // The drawing is the caller's text, for example the Model constant with its CurrentSpec
        // Xrecord.
        File.WriteAllText(drawing, drawingText);
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(drawing);
        // The drawing is enlisted in the current project's piping part. The document is then
        // closed without saving, and only its path is returned.
        PlantApplication.ProjectPart("Piping").DataLinksManager.EnlistDrawing(doc.Database);
        doc.CloseAndDiscard();
        return drawing;
    }

    /// <summary>
    /// A repository file of the piping part types: engineering items with size, end type, weight and the columns
    /// a drawing's parts carry (Spec, SpecRecordId, ComponentDesignation), pipe run components, pipes and elbows.
    /// </summary>
    public static void MakeRepository(string fileName, bool readOnly)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        // SQLite is the engine, and the file name is the data source.
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", fileName);
        using (PnPDatabase db = PnPDatabase.Create(link))
        {
            PnPTable descriptor = new PnPTable("RepositoryDescriptor");
            descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
            descriptor.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(descriptor);
            // EngineeringItems is the base table, so the columns added to it here are inherited by
            // the tables derived below.
            PnPTable items = new PnPTable("EngineeringItems");
            foreach (string name in new[] { "PartFamilyId", "PartFamilyLongDesc", "NominalUnit", "EndType", "WeightUnit", "Spec", "ComponentDesignation" })
                items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            foreach (string name in new[] { "NominalDiameter", "Weight", "Length" })
                items.Columns.Add(new PnPColumn(name, typeof(double), 0));
            items.Columns.Add(new PnPColumn("SpecRecordId", typeof(int), 0));
            db.Tables.Add(items);
            // PipeRunComponent derives from EngineeringItems, and Pipe and Elbow derive from it.
            // The false argument makes each table concrete, so parts can be made for it.
            db.Tables.Add(new PnPTable("PipeRunComponent", items, false));
            db.Tables.Add(new PnPTable("Pipe", db.Tables["PipeRunComponent"], false));
            db.Tables.Add(new PnPTable("Elbow", db.Tables["PipeRunComponent"], false));
            db.AcceptChanges();
        }
    }

    /// <summary>
    /// Fills one new part's columns. The nominal unit is always "in" and the length is always 1.0.
    /// The long description is type and family, for example "Elbow E1", which later becomes the
    /// palette tool name. The caller must accept changes.
    /// </summary>
    public static Part Add(PartsRepository repository, string type, string family, double size, string endType, double weight, string weightUnit)
    {
        Part part = repository.NewPart(type);
        part["PartFamilyId"] = family;
        part["PartFamilyLongDesc"] = type + " " + family;
        part["NominalDiameter"] = size;
        part["NominalUnit"] = "in";
        part["EndType"] = endType;
        part["Weight"] = weight;
        part["WeightUnit"] = weightUnit;
        part["Length"] = 1.0;
        repository.AddPart(part);
        return part;
    }
}
