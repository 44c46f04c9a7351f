/*
 * The converter is tested with no server answering, so every conversion fails and the tests check
 * what is left on disk. The constructor writes a minimal project: Project.xml names one PnId part,
 * and that part's file names ProcessPower.dcf. That cache file is created as an empty SQLite
 * database. ConvertUtils and Program are reached only by reflection. Code that may show message
 * boxes runs through CloseMessages, which closes them and records their titles for the asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using PnPSQLServerConverter;
using Xunit;

// No SQL Server runs here: the target server is this machine (127.0.0.1), where nothing listens.
public class PnPSQLServerConverterTests : IDisposable
{
    private const string Server = "127.0.0.1";
    /// <summary>
    /// Loaded by assembly-qualified name; Call looks its public static methods up by name and
    /// invokes them with no instance.
    /// </summary>
    private static readonly Type ConvertUtils = Type.GetType("PnPSQLServerConverter.ConvertUtils, PnPSQLServerConverter");
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "sqlconverter-" + Guid.NewGuid().ToString("N"));

    public PnPSQLServerConverterTests()
    {
        Directory.CreateDirectory(Path.Combine(m_folder, "PnId"));
        File.WriteAllText(Path.Combine(m_folder, "Project.xml"),
            "<Project><ProjectName>Demo</ProjectName><ProjectParts>" +
            "<ProjectPart name='PnId' relativeFileName='PnId/PnIdPart.xml' fileName='' uncFileName='' /></ProjectParts></Project>");
        File.WriteAllText(Path.Combine(m_folder, "PnId", "PnIdPart.xml"),
            "<Project><ProjectFiles><DataCacheFile relativeFileName='ProcessPower.dcf' fileName='' uncFileName='' /></ProjectFiles></Project>");
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", DcfPath);
        // Creating the database writes the .dcf file the part refers to. Closing it releases the
        // file so tests can read, lock or move it.
        PnPDatabase.Create(link).Close();
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    private string DcfPath
    {
        get { return Path.Combine(m_folder, "PnId", "ProcessPower.dcf"); }
    }

    // Runs code that may show message boxes on an STA thread, closing each box and keeping its title.
    private static T CloseMessages<T>(Func<T> run, List<string> titles)
    {
        T result = default(T);
        Exception error = null;
        // Exceptions are caught on the worker thread and rethrown on the test thread after it
        // ends, so a failing call fails the test.
        Thread thread = new Thread(() => { try { result = run(); } catch (Exception ex) { error = ex; } });
        // Message boxes and forms need a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // While the call runs, visible forms are polled every 200 ms and closed through Invoke on
        // their own thread. This lets a blocking message box return.
        while (!thread.Join(200))
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.Visible && form.IsHandleCreated)
                {
                    titles.Add(form.Text);
                    form.Invoke(new Action(form.Close));
                }
            }
        }
        if (error != null)
            throw error;
        return result;
    }

    private static object Call(string method, params object[] args)
    {
        return ConvertUtils.GetMethod(method).Invoke(null, args);
    }

    [Fact]
    public void MainReportsTheFailedConnectionTestAndLeavesTheProjectAsItWas()
    {
        MethodInfo main = Type.GetType("PnPSQLServerConverter.Program, PnPSQLServerConverter").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        List<string> titles = new List<string>();
        string before = File.ReadAllText(DcfPath);

        // Main takes the project file, the action, the server and the database name. With no
        // server, the connection test fails, Main returns 1 and shows one box titled Error.
        int code = CloseMessages(() => (int)main.Invoke(null, new object[] { new[] { Path.Combine(m_folder, "Project.xml"), "eConvert", Server, "Demo" } }), titles);

        Assert.Equal(1, code);
        Assert.Equal(new[] { "Error" }, titles);
        Assert.Equal(before, File.ReadAllText(DcfPath));
        Assert.False(File.Exists(DcfPath + ".bak"));
    }

    [Fact]
    public void ConvertRefusesACacheFileInUse()
    {
        DatabaseParams target = new DatabaseParams { Server = Server, Database = "Demo_PnId", Security = false, UserID = "sa", Password = "pw" };
        // The third slot stands for the out parameter: after Invoke, reflection writes the error
        // message back into args[2].
        object[] args = { target, DcfPath, string.Empty };
        // Holding the file open with read-only sharing makes the converter see it as in use.
        using (new FileStream(DcfPath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            Assert.False((bool)Call("ConvertToSQLServerDatabase", args));
            Assert.Equal("The file ProcessPower.dcf is in use or missing.", args[2]);
        }

        Assert.True(File.Exists(DcfPath));
        Assert.False(File.Exists(DcfPath + ".bak"));
    }

    [Fact]
    public void RevertingAConversionRestoresTheBackedUpCacheFile()
    {
        // Reproduces the state after a conversion: the original cache moved to .bak and a plain
        // text file in its place. Reverting must move the backup back, which PnPDatabase.Open
        // proves by opening it.
        File.Move(DcfPath, DcfPath + ".bak");
        File.WriteAllText(DcfPath, "link");
        ProjectPart part = new ProjectPart("PnId") { ProjectPartFilePath = Path.Combine(m_folder, "PnId", "PnIdPart.xml") };
        part.TargetDatabase = new DatabaseParams { Server = Server, Database = "Demo_PnId", Security = true };
        List<string> titles = new List<string>();

        CloseMessages(() => Call("RevertChanges", new List<ProjectPart> { part }, 1), titles);

        Assert.Equal(new[] { "Convert Failed" }, titles);
        Assert.False(File.Exists(DcfPath + ".bak"));
        PnPDatabase.Open(DcfPath).Close();
    }
}
