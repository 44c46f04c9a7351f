/*
 * Routes equipment and pipe-support requests to UI code. Equipment entry points call
 * UIWrapper.initialize and proceed only when UIWrapper.equipmentUICommands is set, then either run
 * a selection step on UIWrapper or invoke a named public static method on that type by reflection.
 * The dialog-based modify and convert paths invoke their reflected command only if the selection
 * step returns true. A context-menu flag is stored on UIWrapper between calls. The support helpers
 * ask SupportHelper whether a script can flip and build a one-table DataSet listing support
 * scripts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Autodesk.ProcessPower.PnP3dPipeSupport;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dSpecUI;

internal static partial class Module1
{
    /// <summary>
    /// Calls a parameterless public static method by name. Nothing happens if the type is missing,
    /// and any exception from the call is swallowed, so callers get no sign that it failed.
    /// </summary>
    internal static void invokeEquipmentCommand(string member)
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null)
        {
            try
            {
                // The target is null because the member is static, and the args array is null
                // because it takes no parameters.
                UIWrapper.equipmentUICommands.InvokeMember(member, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
            }
            catch (Exception)
            {
            }
        }
    }

    internal static void createEquipmentUI()
    {
        invokeEquipmentCommand("eqCreateUI");
    }

    internal static void modifyEquipmentUI()
    {
        UIWrapper.initialize();
        // Short-circuit order matters: selection runs only when the command type exists, and the
        // dialog opens only if selection returns true.
        if (UIWrapper.equipmentUICommands != null && UIWrapper.selectEquipmentForModify())
            invokeEquipmentCommand("eqModifyUI");
    }

    internal static void convertEquipment()
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null && UIWrapper.selectEquipmentForConvert(false))
            invokeEquipmentCommand("eqConvertUI");
    }

    internal static void convertEquipmentCLI()
    {
        UIWrapper.initialize();
        // Unlike convertEquipment, no reflected command follows, and the selection result is
        // ignored.
        if (UIWrapper.equipmentUICommands != null)
            UIWrapper.selectEquipmentForConvert(true);
    }

    internal static void equipmentAttach()
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null)
            UIWrapper.selectEquipmentForAttach();
    }

    internal static void equipmentDetach()
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null)
            UIWrapper.selectEquipmentForDetach();
    }

    internal static void createModifyEquipmentCLI()
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null)
            invokeEquipmentCommand("eqCreateModifyCLI");
    }

    internal static void createEquipmentCLI()
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null)
            invokeEquipmentCommand("eqCreateCLI");
    }

    internal static void modifyEquipmentCLI()
    {
        UIWrapper.initialize();
        if (UIWrapper.equipmentUICommands != null)
            invokeEquipmentCommand("eqModifyCLI");
    }

    internal static void acppSetContextMenuFlag(bool bContextMenuCall)
    {
        UIWrapper.initialize();
        UIWrapper.m_contextMenuCall = bContextMenuCall;
    }

    internal static bool acppGetContextMenuFlag()
    {
        UIWrapper.initialize();
        return UIWrapper.m_contextMenuCall;
    }

    /// <summary>
    /// Reads scriptName as a null-terminated UTF-16 string.
    /// </summary>
    internal static unsafe bool canFlipSupport(char* scriptName)
    {
        SupportInfo info = SupportHelper.FindSupportInfo(new string(scriptName));
        // An unknown script name is treated as flippable rather than rejected.
        if (info == null)
            return true;
        return info.CanFlip;
    }

    internal static DataSet getSupportScripts(bool bForElbow)
    {
        DataSet dataSet = new DataSet();
        DataTable table = new DataTable("ScriptGroup");
        table.Columns.Add(new DataColumn("ScriptName"));
        table.Columns.Add(new DataColumn("Group"));
        table.Columns.Add(new DataColumn("FirstPortEndtypes"));
        table.Columns.Add(new DataColumn("Description"));
        dataSet.Tables.Add(table);

        List<SupportInfo> scripts = SupportHelper.Scripts;
        // If Scripts is null, the DataSet still holds an empty ScriptGroup table with all four
        // columns.
        if (scripts != null)
        {
            foreach (SupportInfo info in scripts)
            {
                // With bForElbow false, every script is listed. With true, only dummy-leg and
                // base-support scripts are, so a script of any other type is left out.
                if (!bForElbow || info.Type == SupportType.eDummyLeg || info.Type == SupportType.eBaseSupport)
                {
                    // FirstPortEndtypes is always left null here.
                    table.Rows.Add(new object[] { info.ScriptName, info.GroupDescription, null, info.ScriptDescription });
                }
            }
        }
        return dataSet;
    }

    internal static unsafe bool isPartPlaceholder(AcDbObjectId* objId)
    {
        return cjo(objId, 0L, 0);
    }
}
