using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnPCommonUiUtils;

/// <summary>
/// The native functions behind the common UI helpers: the host's tool palette state, document
/// title, command prompt and views.
/// </summary>
internal static unsafe class Module1
{
    // The active tool palette group and palette, as native UTF-16 strings (empty until set).
    private static IntPtr s_activePaletteGroup = Marshal.StringToHGlobalUni(string.Empty);
    private static IntPtr s_activePalette = Marshal.StringToHGlobalUni(string.Empty);

    internal static void* AcPpGetActivePaletteGroup()
    {
        return s_activePaletteGroup.ToPointer();
    }

    /// <summary>Makes the named group the active tool palette group; false for an empty name.</summary>
    internal static bool AcPpSetActivePaletteGroup(string group)
    {
        if (string.IsNullOrEmpty(group))
            return false;
        IntPtr old = s_activePaletteGroup;
        s_activePaletteGroup = Marshal.StringToHGlobalUni(group);
        Marshal.FreeHGlobal(old);
        return true;
    }

    internal static void* AcPpGetActivePalette()
    {
        return s_activePalette.ToPointer();
    }

    private static readonly IntPtr s_toolPaletteWindow = Marshal.AllocHGlobal(sizeof(CAdUiPaletteSet));

    /// <summary>The tool palette window (never rolled up here) while the host shows it (TPSTATE 1), else null.</summary>
    internal static void* AcTcUiGetToolPaletteWindow()
    {
        if (Convert.ToInt32(Application.GetSystemVariable("TPSTATE")) != 1)
            return null;
        ((CAdUiPaletteSet*)s_toolPaletteWindow)->RolledUp = 0;
        return s_toolPaletteWindow.ToPointer();
    }

    /// <summary>Whether the palette set is rolled up (non-zero).</summary>
    internal static int GetPaletteSetRolledUp(CAdUiPaletteSet* paletteSet)
    {
        return paletteSet->RolledUp;
    }

    /// <summary>Sets the flags the document's title shows.</summary>
    internal static void SetDocumentTitleFlags(AcApDocument* document, int titleFlags)
    {
        document->TitleFlags = titleFlags;
    }

    /// <summary>Shows the command prompt again on the active document's command line.</summary>
    internal static void acedPostCommandPrompt()
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        if (doc != null)
            doc.Editor.WriteMessage("\nCommand: ");
    }

    /// <summary>Makes the viewport show the view.</summary>
    internal static Acad.ErrorStatus acedSetCurrentView(AcDbViewTableRecord* view, AcDbViewport* viewport)
    {
        if (view == null)
            return Acad.ErrorStatus.InvalidInput;
        if (viewport == null)
            return Acad.ErrorStatus.NullObjectPointer;
        viewport->View = *view;
        return Acad.ErrorStatus.OK;
    }
}
