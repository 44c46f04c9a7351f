/*
 * Defines BackupUIStatus with three stages and CheckStatus, a tri-state result whose default value
 * is Unchecked.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ACADPP = Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.ProjectManagerUI
{ 
    public enum BackupUIStatus { Check, Create, Complete }
    public enum CheckStatus { Unchecked, True, False }
}
