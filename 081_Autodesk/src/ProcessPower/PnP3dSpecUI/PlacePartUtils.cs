#region Namespace Declarations

using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.P3dContentManager;
using Autodesk.ProcessPower.PnID3dObjects;
using Autodesk.ProcessPower.PnID3dObjects.Routing;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using PNPPartsRepository = Autodesk.ProcessPower.PartsRepository;
using Exception = System.Exception;

#endregion

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    using System.Windows;

    using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

    /// <summary>
    /// Helper methods for PlacePart classes.
    /// </summary>
    public class PlacePartUtils
    {
        /// <summary>
        /// Get the specification by the given name.
        /// </summary>
        /// <param name="specname">specification name</param>
        /// <returns>specification</returns>
        public static PipePartSpecification GetSpecification(string specname)
        {
            // A null or empty name yields null without touching the spec store, and so does any
            // failure to load the spec.
            if (string.IsNullOrEmpty(specname))
                return null;

            PipePartSpecification pipeSpec = null;
            Units unit = GetPipingProjectUnits();

            try
            {
                pipeSpec = PnP3dSpecCheckUpdateUtilMgd.GetSpec(specname);
                // The size units and the spec sheet units are both forced to the project units, so
                // sizes read from this spec line up with sizes shown elsewhere in the project.
                pipeSpec.SizeUnits = unit;
                pipeSpec.SpecSettings.SpecSheetUnits = unit;
            }
            catch (Exception)
            {
                pipeSpec = null;
            }

            return pipeSpec;
        }

        /// <summary>
        /// get the Engineering Units of current Piping Project.
        /// </summary>
        /// <returns>The Eng Units of Current Piping Project</returns>
        public static Units GetPipingProjectUnits()
        {
            PipingProject projMgr = PnP3dSpecUIHelper.PlantProjectPart;
            Units projUnit = ProcessPower.PartsRepository.Units.SAE;
            // Metric maps to Metric, and both SAE variants map to SAE; any other project unit type
            // falls back to Neutral. The SAE assignment before the switch is always overwritten.
            switch (projMgr.ProjectUnitsType)
            { 
                case ProcessPower.ProjectManager.ProjectUnitsType.MetricMM: 
                   projUnit = ProcessPower.PartsRepository.Units.Metric;
                   break;
                case ProcessPower.ProjectManager.ProjectUnitsType.ModelUnitsSAEFt: 
                case ProcessPower.ProjectManager.ProjectUnitsType.SAE:      
                   projUnit = ProcessPower.PartsRepository.Units.SAE; 
                   break;
                default:
                   projUnit = ProcessPower.PartsRepository.Units.Neutral;
                   break; 
            }
            return projUnit;
        }

        /// <summary>
        /// Get specification parts by size and end type.
        /// </summary>
        /// <param name="specName">specification name</param>
        /// <param name="size">part size</param>
        /// <param name="endType">part end type</param>
        /// <returns>an array of parts</returns>
        public static Part[] SelectSpecParts(string specName, string size, string endType)
        {
            PartQueryResults parts = null;
            // If the spec cannot be loaded it is null and the call on it throws; the empty catch
            // then leaves parts null, so an empty array is returned instead of an error.
            try
            {
                PipePartSpecification spec = GetSpecification(specName);

                NominalDiameter ND = GetNDFromDisplayString(spec, size);

                // The localized "all" label means no end-type filter, so that UI text is compared
                // directly against the value passed in.
                if (endType == LocalResources.IDS_ENDTYPE_ALL)
                    parts = spec.SelectParts("PipeRunComponent", ND);
                else
                    parts = spec.SelectParts("PipeRunComponent", ND, endType);
            }
            catch (Exception)
            {
            }

            Part p;
            List<Part> partList = new List<Part>();
            if (parts != null)
                while ((p = parts.NextPart()) != null)
                    partList.Add(p);

            return partList.ToArray();
        }

        /// <summary>
        /// Get all class types of the given parts.
        /// </summary>
        /// <param name="parts">a part array.</param>
        /// <returns>class type list</returns>
        public static StringCollection GetAllClassTypes(Part[] parts, string partCategory)
        {
            StringCollection list = new StringCollection();

            string desc;
            // Order of first appearance is kept, and duplicates are dropped by a linear Contains,
            // so cost grows with the square of the number of distinct class types.
            foreach (Part p in parts)
            {
                // Parts with a null category are skipped before the cast, because casting DBNull
                // to string would throw.
                if (p["PartCategory"] != System.DBNull.Value && (string)p["PartCategory"] == partCategory)
                {
                    desc = (string)p["ShortDescription"];
                    if (!list.Contains(desc))
                        list.Add(desc);
                }
            }

            return list;
        }

        /// <summary>
        /// Filter parts by class type.
        /// </summary>
        /// <param name="allParts">The parts with all class types.</param>
        /// <param name="partShortDesc">Class type.</param>
        /// <returns>A array of parts with the given class type.</returns>
        public static Part[] FilterPartsByClassType(Part[] allParts, string partShortDesc)
        {
            
            List<Part> partsFiltered = new List<Part>();
            foreach (Part p in allParts)
            {
                // No DBNull check here, so a part whose ShortDescription is null makes the cast
                // throw.
                if ((string)p["ShortDescription"] == partShortDesc)
                    partsFiltered.Add(p);
            }
            return partsFiltered.ToArray();
        }

        /// <summary>
        /// Filter all parts by Part Category.
        /// </summary>
        /// <param name="allParts">All Parts.</param>
        /// <param name="partCategory">Part Category.</param>
        /// <returns>A array of parts with the given part category.</returns>
        public static Part[] FilterAllPartsByPartCategory(Part[] allParts, string partCategory)
        {

            List<Part> partsFiltered = new List<Part>();
            foreach (Part p in allParts)
            {
                if (p["PartCategory"] != System.DBNull.Value && (string)p["PartCategory"] == partCategory) 
                    partsFiltered.Add(p);
            }
            return partsFiltered.ToArray();
        }

        /// <summary>
        /// Filter parts by class type and part Category.
        /// </summary>
        /// <param name="allParts">The parts array needs to filter.</param>
        /// <param name="partShortDesc">Class type.</param>
        /// <param name="partCategory">Part Category.</param>
        /// <returns>A array of parts.</returns>
        public static Part[] FilterPartsByClassTypeAndPartCategory(Part[] allParts, string partShortDesc, string partCategory)
        {

            List<Part> partsFiltered = new List<Part>();
            string classtype; //class type of parts in allParts
            foreach (Part p in allParts)
            {
                // Parts with no category are skipped before ShortDescription is read, so only
                // categorized parts reach that cast.
                if (p["PartCategory"] != System.DBNull.Value)
                {
                    classtype = (string)p["ShortDescription"];
                    if (((string)p["PartCategory"] == partCategory) && (classtype == partShortDesc))
                        partsFiltered.Add(p);
                }
            }
            return partsFiltered.ToArray();
        }


        /// <summary>
        /// Get Nominal Diameter by a display string.
        /// </summary>
        /// <param name="spec">specification</param>
        /// <param name="size">an string displayed in User Interface</param>
        /// <returns>a NominalDiameter object</returns>
        public static NominalDiameter GetNDFromDisplayString(
            PipePartSpecification spec, string size)
        {
            // The display string is parsed without units and then matched to the spec's own size
            // list, so the caller gets the spec's instance with its units and formatting; an
            // unmatched size returns the parsed value.
            NominalDiameter _size = NominalDiameter.FromDisplayString(null, size);

            foreach (NominalDiameter nd in spec.GetNominalSizes())
            {
                if (nd.CompareTo(_size) == 0)
                    return nd;
            }

            return _size;
        }

        private delegate bool InsertPartDelegate(Part part);

        /// <summary>
        /// Insert a specification part in the current 3DDWG.
        /// </summary>
        /// <param name="dlg">place part dialog</param>
        public static void InsertSpecPartInModel(PlacePartDialog dlg) 
        {
            // Nothing happens unless a list item is selected and that item wraps a part.
            PartDesc selectedPart = dlg.PartsListBox.SelectedItem as PartDesc;
            
            
            if (selectedPart != null && selectedPart.Part != null)
            {
                try 
                {
                    //Bring the MdiActive document to the focus
                    PnP3dSpecUIHelper.SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);

                    if (PnP3dInsertPartsWhileRouting.IsPipeRoutingActive())
                    {
                        // While routing is active, the insert is queued on the dispatcher rather
                        // than called right away, so it runs after this UI event returns instead
                        // of in the middle of it.
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                            new InsertPartDelegate(PnP3dInsertPartsWhileRouting.InsertFittingWhileRouting),
                            new object[] { selectedPart.Part });
                    }
                    else
                    {
                        PnP3dSpecUIHelper.InsertSpecPartIntoModel(selectedPart.Part);
                    }
                }
                catch(Exception)
                {
                }
            }
        }
    }
}
