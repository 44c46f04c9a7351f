using System.Reflection;
using System.Runtime.CompilerServices;

// Versioning Configuration 
[assembly: AssemblyVersion("15.0.6100.2")]
[assembly: AssemblyFileVersion("15.0.6100.2")]
