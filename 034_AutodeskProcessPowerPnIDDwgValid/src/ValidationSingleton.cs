/*
 * Builds the one shared validation setup on first access. It registers fifteen predefined rules
 * with the manager, enables twelve of them by default, and fills the two top-level rule groups
 * with their rule GUIDs. It then passes the manager to a native interop library. The static
 * accessors all read from the single instance held by the nested class, so whichever accessor is
 * used first runs the whole setup.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dPid;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.Validation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// ValidationSingleton
    /// </summary>
    /// <remarks>
    /// This class registers the client validator provider and the
    /// predefined rules, top-level rule groups, and rule within
    /// top-level rule groups.
    /// </remarks>
    public sealed class ValidationSingleton
    {
        #region static members
        /// <summary>
        /// The validation manager held by this class's only instance
        /// </summary>
        public static AcPpValidationManager Manager
        {
            // Reading any of these properties forces creation of the single instance, and so the
            // full rule and group registration.
            get { return Nested.instance.m_manager; }
        }

        internal static ValidationErrorHistory ErrorHistory
        {
            get { return Nested.instance.m_veh; }
        }

        internal static DrawingRuleSet RuleSet
        {
            get { return Nested.instance.m_ruleSet; }
        }
        #endregion

        #region Nested classes
        /// <summary>
        /// The explicit static constructor keeps the runtime from initializing instance early, so
        /// the singleton is built only when Nested is first touched, and only once.
        /// </summary>
        private class Nested
        {
            // explicit static constructor
            static Nested() { }

            internal static readonly ValidationSingleton instance = new ValidationSingleton();
        }
        #endregion

        #region private members
        private readonly AcPpValidationManager m_manager;
        private readonly DrawingRuleSet m_ruleSet;
        private readonly ValidationErrorHistory m_veh;

        private ValidationSingleton()
        {
            m_manager = AcPpValidationManager.Instance;
            m_ruleSet = new DrawingRuleSet();
            // The error history is given the same manager that the rules and groups are registered
            // on.
            m_veh = new ValidationErrorHistory(m_manager);

            // populate rules
            AcPpValidationGuidCollection<AcPpValidationRule> rules = m_manager.Rules;
            rules.Add(Rules.LinesTerminated);
            rules.Add(Rules.SizeSpecMatch);
            rules.Add(Rules.SizeMismatch);
            rules.Add(Rules.SpecMismatch);
            rules.Add(Rules.AcadPrimitives);
            rules.Add(Rules.AcadAllEntities);
            rules.Add(Rules.AcadLines);
            rules.Add(Rules.AcadPolylines);
            rules.Add(Rules.AcadCircles);
            rules.Add(Rules.AcadAnnotations);
            rules.Add(Rules.AcadBlocks);
            rules.Add(Rules.OffPageResolved);
            rules.Add(Rules.ValidFlowDirection);
            rules.Add(Rules.AssetsFullyConnected);
            rules.Add(Rules.ValidAnnotations);

            // rules enabled by default
            m_manager.Settings.EnabledRuleGuids.Add(Rules.AcadAnnotations.Guid);
            // SizeSpecMatch, AcadPrimitives and AcadAllEntities are registered above but left out
            // of this list, so they start disabled.
            m_manager.Settings.EnabledRuleGuids.Add(Rules.AcadBlocks.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.AcadCircles.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.AcadLines.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.AcadPolylines.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.AssetsFullyConnected.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.LinesTerminated.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.OffPageResolved.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.SizeMismatch.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.SpecMismatch.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.ValidAnnotations.Guid);
            m_manager.Settings.EnabledRuleGuids.Add(Rules.ValidFlowDirection.Guid);

            // populate groups - there are only two defined for this implementation
            AcPpValidationGuidCollection<AcPpValidationRuleGroup> groups = m_manager.Settings.RuleGroups;

            // RuleGroups hands out shared static instances, so this adds the GUIDs to those
            // objects directly; it runs once because the constructor runs once.
            AcPpValidationRuleGroup group = RuleGroups.PnIDObjects;
            group.RuleGuids.Add(Rules.SizeMismatch.Guid);
            group.RuleGuids.Add(Rules.SpecMismatch.Guid);
            group.RuleGuids.Add(Rules.LinesTerminated.Guid);
            group.RuleGuids.Add(Rules.AssetsFullyConnected.Guid);
            group.RuleGuids.Add(Rules.ValidFlowDirection.Guid);
            group.RuleGuids.Add(Rules.ValidAnnotations.Guid);
            group.RuleGuids.Add(Rules.OffPageResolved.Guid);
            // PnIDObjects ends up with seven rule GUIDs; BaseAutoCADObjects below gets six.
            groups.Add(group);

            group = RuleGroups.BaseAutoCADObjects;
            group.RuleGuids.Add(Rules.AcadAllEntities.Guid);
            group.RuleGuids.Add(Rules.AcadLines.Guid);
            group.RuleGuids.Add(Rules.AcadPolylines.Guid);
            group.RuleGuids.Add(Rules.AcadCircles.Guid);
            group.RuleGuids.Add(Rules.AcadAnnotations.Guid);
            group.RuleGuids.Add(Rules.AcadBlocks.Guid);
            groups.Add(group);

            // register client validator provider

            RegisterClients(m_manager);
        }

        /// <summary>
        /// The library is loaded by its file name; the path found in RegisterClients only decides
        /// whether the call is attempted.
        /// </summary>
        [DllImport("PnP3dInterop.dll")]
        extern private static void PnP3dInteropValidationManagerRegisterCallback(IntPtr manager);

        private void RegisterClients(AcPpValidationManager manager)
        {
            String interopPath = string.Empty;

            try
            {
                // Looks first in the registry-based vertical install path; a path to a missing
                // file is treated the same as not found.
                interopPath = ProcessPower.Common.RegUtils.GetAcadVerticalPath("PnP3dInterop.dll");

                // Ensure that the file is there
                if (!File.Exists(interopPath))
                    interopPath = string.Empty;
            }
            catch { }

            // Couldn't find it in the registry, Search AutoCAD Search paths
            if (String.IsNullOrEmpty(interopPath))
            {
                try
                {
                    // Falls back to the host's search paths; AutoCAD runtime exceptions are caught
                    // and only written to the debug output.
                    interopPath = HostApplicationServices.Current.FindFile("PnP3dInterop.dll", null, FindFileHint.Default);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Can't find the file
                    System.Diagnostics.Debug.Write(ex.ErrorStatus);
                }
            }

            // With no path found, registration is skipped silently and validation runs without the
            // native client.
            if (interopPath.Length > 0)
            {
                // The GCHandle turns the managed manager into an IntPtr for native code; it is
                // freed right after the call, so the pointer is only valid during that call.
                GCHandle handle = GCHandle.Alloc(manager);
                IntPtr ptrManager = GCHandle.ToIntPtr(handle);

                try
                {
                    // Exceptions from the native call are swallowed, so a failed registration does
                    // not stop the singleton from being built.
                    PnP3dInteropValidationManagerRegisterCallback(ptrManager);
                }
                catch (Exception) { }

                handle.Free();
            }
        }
        #endregion
    }
}
