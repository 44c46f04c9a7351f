using System.Diagnostics;
using System.Resources;

/// <summary>The module's managed helpers its C# classes call (Module1.cs itself is the C++ module's start-up).</summary>
internal partial class Module1
{
    /// <summary>The interop errors' resource strings.</summary>
    internal enum ValidationResourceType
    {
        PIDPROPNAME,
        PIDSIZENAME,
        MISMATCHEDLINK,
        MISMATCHED_HELPER,
        MISMATCHED_HELPER_NEWLINEGROUP,
        MISMATCHEDPROPS,
        MISMATCHINGPROPS1,
        MISMATCHINGPROPS2,
        MISMATCHEDTYPE,
        MISMATCHEDTYPE_HELPER,
        UNMATCHED3DMODEL,
        UNMATCHED3DMODELINFO,
        UNMATCHEDMODEL,
        UNMATCHEDMODELINFO
    }

    private static readonly ResourceManager s_resources = new ResourceManager("Autodesk.ProcessPower.Interop.InteropResources", typeof(Module1).Assembly);

    /// <summary>The module's ASSERT: the object is there.</summary>
    internal static void Assert(object value)
    {
        Debug.Assert(value != null);
    }

    internal static string ResourceString(ValidationResourceType type)
    {
        return s_resources.GetString(type.ToString());
    }

    /// <summary>The module's string resource of that id (102 the rule group's name, 103 its description).</summary>
    internal static string ResourceString(uint id)
    {
        return s_resources.GetString(id.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
