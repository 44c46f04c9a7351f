// The host runner: plays the CAD host's part for plug-ins, and no more.
//   mono HostRunner.exe <drawing.txt> <plugin.dll>... <COMMAND>... < answers.txt
// Opens the drawing (the stand-in's text format; a missing file starts an empty drawing of that name), loads each
// plug-in assembly, calls every IExtensionApplication.Initialize, runs the commands by their [CommandMethod] global
// names (prompt answers on standard input, messages on standard output), then calls Terminate. At the end of the
// input a prompt is cancelled; a command that asks again after that is ended, as the host's user would cancel it.
// Host commands:
// QSAVE/SAVE write the drawing back to its file, REGEN prints what the screen would show (one line per primitive,
// after the drawable overrules), EDITDATAEXTRACTION is a table cell's "Edit Data Extraction" shortcut-menu item,
// TOOLPALETTES/TOOLPALETTESCLOSE show and hide the tool palette window (TPSTATE).
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace HostRunner
{
    public static class Program
    {
        public static int Main(string[] args) => Run(args, Console.In, Console.Out);

        /// <summary>Runs a session; returns 0 when every command was found and finished without an exception.</summary>
        public static int Run(string[] args, TextReader input, TextWriter output)
        {
            if (args.Length < 1)
            {
                output.WriteLine("usage: HostRunner <drawing.txt> <plugin.dll>... <COMMAND>... < answers.txt");
                return 2;
            }
            var answers = new Answers(input, output);
            HostConsole.In = answers;
            HostConsole.Out = output;
            var session = new Session(output, answers);
            int exit = session.Run(args[0], args.Skip(1).Where(IsAssemblyPath).ToList(), args.Skip(1).Where(a => !IsAssemblyPath(a)).ToList());
            HostConsole.In = input;
            return exit;
        }

        private static bool IsAssemblyPath(string arg) =>
            arg.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || arg.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The command ended by the runner: its input ended and it asked again.</summary>
    internal sealed class InputEndedException : System.Exception
    {
        public InputEndedException() : base("*Cancel*") { }
    }

    /// <summary>
    /// The user's answers: a line each; at their end the first prompt of a command is cancelled (null) and the next one
    /// ends the command (InputEndedException, which the runner takes as the command cancelled).
    /// </summary>
    internal sealed class Answers : TextReader
    {
        private readonly TextReader m_input;
        private readonly TextWriter m_output;
        private bool m_cancelled;

        public Answers(TextReader input, TextWriter output) { m_input = input; m_output = output; }

        /// <summary>A new command starts: it gets its own cancel at the end of the input.</summary>
        public void CommandStarts() => m_cancelled = false;

        public override string ReadLine()
        {
            string line = m_input.ReadLine();
            if (line != null || !m_cancelled)
            {
                m_cancelled = line == null;
                return line;
            }
            m_output.WriteLine("*Cancel*");
            throw new InputEndedException();
        }
    }

    internal sealed class Session
    {
        private readonly TextWriter m_output;
        private readonly Answers m_answers;
        private readonly Dictionary<string, MethodInfo> m_commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Type, object> m_commandObjects = new Dictionary<Type, object>();
        private readonly List<IExtensionApplication> m_applications = new List<IExtensionApplication>();
        private readonly List<string> m_searchFolders = new List<string>();
        private bool m_failed;

        public Session(TextWriter output, Answers answers) { m_output = output; m_answers = answers; }

        public int Run(string drawingPath, List<string> plugins, List<string> commands)
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPluginFolders;
            try
            {
                Document document;
                // As the host loads object enablers first: the plug-ins' native classes are known when the drawing is
                // read (Load below starts each plug-in and reports one that cannot load).
                foreach (string plugin in plugins)
                {
                    m_searchFolders.Add(Path.GetDirectoryName(Path.GetFullPath(plugin)));
                    try { Assembly.LoadFrom(Path.GetFullPath(plugin)); }
                    catch (System.Exception) { }
                }
                try
                {
                    document = CoreApplication.DocumentManager.Open(drawingPath);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception e)
                {
                    m_output.WriteLine("Cannot open drawing: " + e.Message);
                    return 1;
                }
                m_output.WriteLine("Drawing: " + document.Name);
                foreach (string plugin in plugins)
                    Load(plugin);
                foreach (string command in commands)
                {
                    RunCommand(document, command);
                    while (document.PendingInput.Count > 0)
                        RunCommand(document, document.PendingInput.Dequeue());
                }
                CoreApplication.OnQuitWillStart();
                foreach (IExtensionApplication application in m_applications)
                    Call("Terminate " + application.GetType().FullName, application.Terminate);
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= ResolveFromPluginFolders;
            }
            m_output.Flush();
            return m_failed ? 1 : 0;
        }

        private Assembly ResolveFromPluginFolders(object sender, ResolveEventArgs e)
        {
            string name = new AssemblyName(e.Name).Name;
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            foreach (string folder in m_searchFolders)
                foreach (string extension in new[] { ".dll", ".exe" })
                    if (File.Exists(Path.Combine(folder, name + extension)))
                        return Assembly.LoadFrom(Path.Combine(folder, name + extension));
            return null;
        }

        private void Load(string path)
        {
            string fullPath = Path.GetFullPath(path);
            m_searchFolders.Add(Path.GetDirectoryName(fullPath));
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(fullPath);
            }
            catch (System.Exception e)
            {
                m_output.WriteLine($"Cannot load {path}: {e.Message}");
                m_failed = true;
                return;
            }
            m_output.WriteLine("Loaded: " + assembly.GetName().Name);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            types = types.Where(CanLoad).ToArray();

            var applicationTypes = assembly.GetCustomAttributes<ExtensionApplicationAttribute>().Select(a => a.Type).ToList();
            if (applicationTypes.Count == 0)
                applicationTypes = types.Where(t => t.IsClass && !t.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(t)).ToList();
            foreach (Type type in applicationTypes)
            {
                var application = (IExtensionApplication)Activator.CreateInstance(type, true);
                if (Call("Initialize " + type.FullName, application.Initialize))
                    m_applications.Add(application);
            }

            foreach (Type type in types.Where(t => t.IsClass))
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    foreach (CommandMethodAttribute attribute in CommandsOf(type, method))
                    {
                        m_commands[attribute.GlobalName] = method;
                        if (!string.IsNullOrEmpty(attribute.GroupName))
                            m_commands[attribute.GroupName + "." + attribute.GlobalName] = method;
                    }
        }

        /// <summary>A class whose fields name an assembly this runtime lacks (WPF under Mono) cannot be used: reported, passed over.</summary>
        /// <summary>The method's command attributes; none when its signature names types that cannot load (WPF under Mono).</summary>
        private IEnumerable<CommandMethodAttribute> CommandsOf(Type type, MethodInfo method)
        {
            try
            {
                return method.GetCustomAttributes<CommandMethodAttribute>().ToList();
            }
            catch (System.Exception e) when (e is TypeLoadException || e is FileNotFoundException)
            {
                m_output.WriteLine($"Cannot load a method of {type.FullName}: {e.Message}");
                return Enumerable.Empty<CommandMethodAttribute>();
            }
        }

        private bool CanLoad(Type type)
        {
            try
            {
                typeof(IExtensionApplication).IsAssignableFrom(type);
                return true;
            }
            catch (System.Exception e) when (e is TypeLoadException || e is FileNotFoundException)
            {
                m_output.WriteLine($"Cannot load {type.FullName}: {e.Message}");
                return false;
            }
        }

        private bool Call(string what, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (System.Exception e)
            {
                System.Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                if (inner is InputEndedException)
                    return false;
                m_output.WriteLine($"\n; error in {what}: {inner.GetType().FullName}: {inner.Message}");
                m_output.WriteLine(inner.StackTrace);
                m_failed = true;
                return false;
            }
        }

        private void RunCommand(Document document, string name)
        {
            m_output.WriteLine("\nCommand: " + name);
            // "_" (untranslated name) and "." (built-in, not a redefinition) prefixes name the same command.
            name = name.TrimStart('_', '.');
            Action body;
            if (m_commands.TryGetValue(name, out MethodInfo method))
                body = () => method.Invoke(method.IsStatic ? null : CommandObject(method.DeclaringType), null);
            else if (name.Equals("QSAVE", StringComparison.OrdinalIgnoreCase) || name.Equals("SAVE", StringComparison.OrdinalIgnoreCase))
                body = () =>
                {
                    document.Database.SaveAs(document.Name, DwgVersion.Current);
                    m_output.WriteLine("Drawing saved: " + document.Name);
                };
            else if (name.Equals("REGEN", StringComparison.OrdinalIgnoreCase))
                body = () =>
                {
                    foreach (string line in Autodesk.AutoCAD.GraphicsSystem.DisplayList.Draw(document.Database, document.Database.CurrentSpaceId))
                        m_output.WriteLine(line);
                };
            else if (name.Equals("EDITDATAEXTRACTION", StringComparison.OrdinalIgnoreCase))
                body = () => EditDataExtraction(document);
            else if (name.Equals("TOOLPALETTES", StringComparison.OrdinalIgnoreCase) || name.Equals("TOOLPALETTESCLOSE", StringComparison.OrdinalIgnoreCase))
                body = () => CoreApplication.SetSystemVariable("TPSTATE", (short)(name.Length == "TOOLPALETTES".Length ? 1 : 0));
            else
            {
                m_output.WriteLine($"Unknown command \"{name.ToUpperInvariant()}\".");
                m_failed = true;
                return;
            }

            document.CommandInProgress = name.ToUpperInvariant();
            m_answers.CommandStarts();
            document.OnCommandWillStart(document.CommandInProgress);
            bool ok = Call("command " + name, body);
            if (ok)
                document.OnCommandEnded(document.CommandInProgress);
            else
                document.OnCommandCancelled(document.CommandInProgress);
            document.CommandInProgress = string.Empty;
        }

        /// <summary>
        /// The host's shortcut-menu item "Edit Data Extraction" on a table cell: asks for the table (handle) and the cell
        /// (row,column), makes them the pickfirst selection and its sub-selection, and calls the loaded data extraction
        /// wizard's Commands.EditDataExtraction.
        /// </summary>
        private void EditDataExtraction(Document document)
        {
            Autodesk.AutoCAD.EditorInput.Editor editor = document.Editor;
            var picked = editor.GetEntity("\nSelect a table");
            if (picked.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK || !(picked.ObjectId.Object is Table table))
                return;
            var cell = editor.GetString("\nCell (row,column)");
            if (cell.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return;
            int[] at = cell.StringResult.Split(',').Select(int.Parse).ToArray();
            table.SubSelection = CellRange.Create(table, at[0], at[1], at[0], at[1]);
            editor.SetImpliedSelection(new[] { picked.ObjectId });
            MethodInfo edit = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("Autodesk.AutoCAD.DataExtractionWizard.Commands")).FirstOrDefault(t => t != null)?.GetMethod("EditDataExtraction");
            if (edit == null)
                m_output.WriteLine("The data extraction wizard is not loaded.");
            else
                m_output.WriteLine("Edit Data Extraction: " + ((bool)edit.Invoke(null, null) ? "done" : "not done"));
            editor.SetImpliedSelection(new ObjectId[0]);
            table.SubSelection = null;
        }

        /// <summary>One instance of a command class per document, as the host keeps it.</summary>
        private object CommandObject(Type type)
        {
            if (!m_commandObjects.TryGetValue(type, out object instance))
                m_commandObjects[type] = instance = Activator.CreateInstance(type, true);
            return instance;
        }
    }
}
