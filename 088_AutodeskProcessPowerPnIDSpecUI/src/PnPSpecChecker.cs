/*
 * Runs a project spec update check and lets subclasses supply the comparisons. StartCheck calls
 * CheckUpdate, which splits the specs reported as in use into those the piping project part knows
 * and those it does not, and flags the unknown ones in the tray. It then asks which specs need
 * updating, opens each spec file, and runs virtual hooks to compare non-graphic and graphic
 * properties. Depending on the silent and auto-update settings it shows dialogs, prompts the user,
 * reloads the specs and stamps sync times. Shared state lives on PnPSpecUIHelper, and the base
 * class defaults mostly do nothing.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using PlantGeometry = Autodesk.ProcessPower.PartsRepository.Specification.PlantGeometry;
    using SectionType = Autodesk.ProcessPower.PartsRepository.Specification.SectionType;
    using PipePartSpecification = Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification;
    using ISpecificationSection = Autodesk.ProcessPower.PartsRepository.Specification.ISpecificationSection;
    using CDataLink = Autodesk.ProcessPower.PartsRepository.Specification.DataLink;
    using PileTType = Autodesk.ProcessPower.PartsRepository.Specification.PileTType;
    using DynamicPropertyInfo = Autodesk.ProcessPower.PartsRepository.DynamicPropertyInfo;
    using PnPCommonUIMgdCs = Autodesk.ProcessPower.PnPCommonUIMgdCs;
    using Acad = Autodesk.AutoCAD.ApplicationServices.Core;

    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.ProcessPower.PartsRepository;
    using Autodesk.ProcessPower.PnP3dDataLinks;
    using Autodesk.ProcessPower.PnP3dObjects;
    using Autodesk.ProcessPower.PDnPartsUi3d;
    using Autodesk.ProcessPower.PnIDUi;
    using Autodesk.AutoCAD.EditorInput;
    using System.Collections.Specialized;

    /// <summary>
    /// Subclasses override the hooks below. With only the base defaults, GetSpecsInUse returns
    /// false, so a check ends before doing anything.
    /// </summary>
    public abstract class PnPSpecChecker
    {
        #region Private Fields

        #endregion

        #region Public functions
        /// <summary>
        /// The whole check runs synchronously inside CheckUpdate. EndCheck is an empty hook in the
        /// base class.
        /// </summary>
        public virtual void StartCheck()
        {
            CheckUpdate();
        }

        public virtual void EndCheck()
        {
        }

        /// <summary>
        /// In CheckUpdate, a true result stores true as that spec's value in the dictionary passed
        /// to UpdateDwgSpecSyncTimes.
        /// </summary>
        public virtual bool CheckGraphicProps(string specName, Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification specPartsRepository)
        {
            return true;
        }
        /// <summary>
        /// While this returns false, CheckUpdate skips the graphic reset, CheckGraphicProps and
        /// ShowGraphicPropsCheckResult.
        /// </summary>
        public virtual bool NeedsGraphicPropsCheck()
        {
            return false;
        }

        public virtual void ResetGraphicsPropsCheckResult()
        {
        }
        public virtual void ShowGraphicPropsCheckResult()
        {
        }

        /// <summary>
        /// When this count and NonGraphicPropsCount are both zero after the comparisons,
        /// CheckUpdate reports the specs as up to date.
        /// </summary>
        public virtual int GraphicPropsCount()
        {
            return 0;
        }

        public virtual void ResetNonGraphicPropsCheckResult()
        {
        }

        /// <summary>
        /// A nonzero count makes CheckUpdate call EndCheckingNonGraphicUpdate, which decides
        /// whether the reload step runs.
        /// </summary>
        public virtual int NonGraphicPropsCount()
        {
            return 0;
        }

        public virtual void UpdateNonGraphicData()
        {
        }

        /// <summary>
        /// Returns true only when UpdateNonGraphicData ran, either through auto-update with no
        /// dialog or through eApplyUpdate. eNotApplyUpdate also calls DoNotApplyChange, and any
        /// other dialog result returns false with no further action.
        /// </summary>
        public virtual bool EndCheckingNonGraphicUpdate()
        {
            if (PnPSpecUIHelper.IsAutoUpdate())
            {
                UpdateNonGraphicData();
                return true;
            }

            SpecCheckUpdateAvailableDlgResult rslt = SpecCheckUpdateAvailableDlg.Show();
            if (rslt == SpecCheckUpdateAvailableDlgResult.eApplyUpdate)
            {
                UpdateNonGraphicData();
                return true;
            }
            else if (rslt == SpecCheckUpdateAvailableDlgResult.eNotApplyUpdate)
            {
                //do not apply change
                PnPSpecUIHelper.DoNotApplyChange();
                return false;
            }

            return false;
        }

        /// <summary>
        /// Defaults to true, so if the settings or the project repository are null, every property
        /// is updated. The result is false when propName is in the part type's unchecked list, or
        /// when it is a custom property and user-added property updates are off.
        /// </summary>
        public virtual bool DoesPropertyNeedUpdateFromSpec(string partType, string propName)
        {
            PnPCommonUIMgdCs.SpecUpdateSettings updateSetting = PnPSpecUIHelper.UpdateSettings;
            PartsRepository projectPipingRepository = PnPSpecUIHelper.ProjectPipingRepository;
            if (updateSetting != null && projectPipingRepository != null)
            {
                if (updateSetting.getPartClassUncheckedProps(partType, projectPipingRepository).Contains(propName))
                {
                    return false;
                }
                if (!updateSetting.BeUpdateUserAddedProperty && updateSetting.getPartClassCustomProps(partType, projectPipingRepository).Contains(propName))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void CheckPartsInOffSpecState()
        {
        }

        /// <summary>
        /// The base class returns true. In CheckUpdate, a false result for a spec whose dictionary
        /// value is false drops that spec from the update.
        /// </summary>
        public virtual bool CheckNonGraphicProperties(string specFileName, Autodesk.ProcessPower.PartsRepository.PartsRepository tgtSpecRepository, Autodesk.ProcessPower.PartsRepository.PartsRepository tgtAcadRepository)
        {
            return true;
        }

        private PartsRepository GetProjectRepository()
        {
            DataLinksManager3d manager3d = PnPSpecUIHelper.ProjectDataLinksManager3d;
            // Returns null when no 3D data links manager is available, and CheckUpdate passes that
            // null on as the comparison target.
            return (manager3d == null) ? null : manager3d.ProjectPartsRepository;
        }

        /// <summary>
        /// The piping test comes first, so a piping document with no 3D manager returns false
        /// without trying the P&amp;ID branch.
        /// </summary>
        private bool CheckDataLinksManager()
        {
            Document activeDocument = Acad.Application.DocumentManager.MdiActiveDocument;
            if (activeDocument == null)
            {
                return false;
            }
            if (PnPSpecUIHelper.IsPipingProjectPart(activeDocument))
            {
                if (PnPSpecUIHelper.ProjectDataLinksManager3d != null)
                {
                    return true;
                }
            }
            else if (PnPSpecUIHelper.IsPnIdProjectPart(activeDocument) && PnPSpecUIHelper.PnIdDataLinksManager != null)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Protected functions
        /// <summary>
        /// The out value stays null on false. CheckUpdate uses the collection only after a true
        /// return.
        /// </summary>
        public virtual bool GetSpecsInUse(out StringCollection usedSpecs)
        {
            usedSpecs = null;
            return false;
        }

        /// <summary>
        /// Keys are spec names and values are the non-graphic update flags. CheckUpdate treats null
        /// or an empty result as nothing to update.
        /// </summary>
        public virtual Dictionary<string, bool> GetSpecsNeedUpdate(StringCollection usedSpecs)
        {
            return null;
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Writes the up-to-date text to the command line. It returns quietly when there is no
        /// active document or editor.
        /// </summary>
        private void ShowNoUpdateMessage()
        {
            Document activeDoc = Acad.Application.DocumentManager.MdiActiveDocument;
            if (activeDoc == null)
            {
                return;
            }

            Editor editor = activeDoc.Editor;
            if (editor == null)
            {
                return;
            }
            
            editor.WriteMessage("\n" + LocalResources.IDS_SPECCHECK_UP_TO_DATE + "\r\n");
        }
        #endregion

        #region Main Check Flow

        private void CheckUpdate()
        {
            //get specs used in this project
            StringCollection usedSpecs = null;
            if (!GetSpecsInUse(out usedSpecs))
            {
                return; 
            }

            bool isSilentlyUpdate = SpecCheckConfiguration.IsUpdateSilent;
            bool isAutoApplyUpdate = PnPSpecUIHelper.IsAutoUpdate();
            //get extra part manager specs
            ArrayList extraSpecs = new ArrayList();
            ArrayList rightSpecs = new ArrayList();
            P3dProjectParts.PipingProject pipingProjectPart = PnPSpecUIHelper.PipingProjectPart;
            foreach (string specName in usedSpecs)
            {
                // With no piping project part, every used spec counts as extra. Both lists store
                // file names with ".pspx" appended.
                if (pipingProjectPart == null || !pipingProjectPart.SpecExists(specName))
                {
                    extraSpecs.Add(specName + ".pspx");
                }
                else
                {
                    rightSpecs.Add(specName + ".pspx");
                }
            }
            if (extraSpecs.Count != 0)
            {
                PnPSpecUIHelper.UpdateSpecCheckTrayIcon(false);
                PnPSpecUIHelper.UpdateSpecCheckTrayToolTip();
                // Extra specs turn the tray icon off, and they are listed in a tray item only when
                // updates are not auto-applied.
                if (!isAutoApplyUpdate)
                {
                    PnPSpecUIHelper.InitialSpecCheckTrayItem(false, extraSpecs);
                }
            }
            // The comparison below needs at least one spec the project part knows.
            if (rightSpecs.Count == 0)
            {
                return;
            }

            //get specs that need updating
            Dictionary<string, bool> specsNeedUpdateDic;
            try
            {
                specsNeedUpdateDic = GetSpecsNeedUpdate(usedSpecs);
            }
            catch
            {
                specsNeedUpdateDic = null;
            }
            bool needsUpdate = (specsNeedUpdateDic != null && specsNeedUpdateDic.Count != 0);
            
            //no update check
            if (!isSilentlyUpdate && !needsUpdate && !isAutoApplyUpdate)
            {
                PnPSpecUIHelper.ShowNoUpdateResultsDlg(usedSpecs);
                ShowNoUpdateMessage();

                PnPSpecUIHelper.SetProjectEnvUpdateTimeStamp();
                PnPSpecUIHelper.UpdateSpecCheckTrayToolTip();
                PnPSpecUIHelper.UpdateSpecCheckTrayIcon(needsUpdate);
                return;
            }

            //silent check
            if (isSilentlyUpdate && needsUpdate && !isAutoApplyUpdate)
            {
                PnPSpecUIHelper.UpdateSpecCheckTrayToolTip();
                PnPSpecUIHelper.UpdateSpecCheckTrayIcon(needsUpdate);
                PnPSpecUIHelper.InitialSpecCheckTrayItem(true, rightSpecs);
                return;
            }

            
            //start checking
            if (needsUpdate)
            {
                //start progress dialog
                if (!isAutoApplyUpdate)
                {
                    PnPSpecUIHelper.StartProgressDialogModeless();
                }

                //reset previous check results
                if (NeedsGraphicPropsCheck())
                {
                    ResetGraphicsPropsCheckResult();
                    
                }
                ResetNonGraphicPropsCheckResult();

                if (!CheckDataLinksManager())
                {
                    return;
                }

                CheckPartsInOffSpecState();

                //Get project parts repository used for compare
                PartsRepository tgtAcadRepository = GetProjectRepository();

                //open spec files
                ArrayList openedPipingSpecs = new ArrayList();
                if (specsNeedUpdateDic.Count > 0)
                {
                    PnPSpecUIHelper.LoadUpdateSettings();
                }

                Dictionary<string, bool> updateSpecDic = new Dictionary<string, bool>();
                foreach (KeyValuePair<string, bool> specNameAndNGProp in specsNeedUpdateDic)
                {
                    // After a cancel, specs already processed stay in updateSpecDic and are still
                    // reloaded below.
                    if (PnPSpecUIHelper.IsProgressDlgCanceled) break;
                    string specName = specNameAndNGProp.Key;
                    bool nonGraphicNeedsUpdate = specNameAndNGProp.Value;
                    if (PnPSpecUIHelper.ProgressDialog != null && !PnPSpecUIHelper.IsProgressDlgCanceled)
                    {
                        //Set specname in progress dialog
                        PnPSpecUIHelper.ProgressDialog.SetSpecName(specName); 
                    }

                    // With no piping project part, the spec file name is an empty string.
                    string specFileName = pipingProjectPart == null ? string.Empty : pipingProjectPart.GetSpecFileName(specName);

                    PipePartSpecification specPartsRepository = null;
                    try
                    {
                        specPartsRepository = PipePartSpecification.OpenSpecification(specFileName, false);
                        // A spec whose flag is true skips the non-graphic comparison. A spec whose
                        // flag is false is compared and skipped if that comparison returns false,
                        // and finally then disposes it.
                        if (!nonGraphicNeedsUpdate && !CheckNonGraphicProperties(specName, specPartsRepository, tgtAcadRepository))
                        {
                            continue;
                        }

                        // From here the flag records only whether graphic differences were found.
                        // For example, an incoming true with graphic checks off is stored as
                        // false.
                        nonGraphicNeedsUpdate = false;
                        if (NeedsGraphicPropsCheck() && CheckGraphicProps(specName, specPartsRepository))
                        {
                            nonGraphicNeedsUpdate = true;
                        }
                        updateSpecDic[specName] = nonGraphicNeedsUpdate;
                        // Ownership moves to openedPipingSpecs. Setting the variable to null stops
                        // finally from disposing a spec that is still in use.
                        openedPipingSpecs.Add(specPartsRepository);
                        specPartsRepository = null;
                    }
                    catch (System.Exception) { }
                    finally
                    {
                        if (specPartsRepository != null)
                        {
                            specPartsRepository.Dispose();
                        }
                        specPartsRepository = null;
                    }
                }

                //Close Thread Window
                if (PnPSpecUIHelper.ProgressDialog != null && !PnPSpecUIHelper.IsProgressDlgCanceled) 
                {
                    PnPSpecUIHelper.ProgressDialog.CloseProgressDlg();
                }

                //Show graphic properties that need updateing
                if (NeedsGraphicPropsCheck())
                {
                    ShowGraphicPropsCheckResult();
                }

                // Starts as true, so with no non-graphic differences the reload runs without
                // asking.
                bool applyChange = true;
                if (NonGraphicPropsCount() != 0)
                {
                    //Ask user whether change settings or not
                    applyChange = EndCheckingNonGraphicUpdate();
                }

                if (applyChange)
                {
                    //Do caches synchronized
                    {
                        // Every spec kept in updateSpecDic is reloaded, and then its sync time is
                        // written to the active drawing's database.
                        foreach (string updatedSpec in updateSpecDic.Keys)
                        {
                            PnIDUi.SpecUtils.ReloadSpec(updatedSpec);
                        }

                        PnPSpecUIHelper.PipingProjectPart.UpdateDwgSpecSyncTimes(updateSpecDic, Acad.Application.DocumentManager.MdiActiveDocument.Database);
                        PnPSpecUIHelper.SetProjectEnvUpdateTimeStamp();

                        PnPSpecUIHelper.UpdateSpecCheckTrayToolTip();
                        PnPSpecUIHelper.UpdateSpecCheckTrayIcon(false);
                    }
                }

                // Both counts being zero means the comparisons found no differences, even though
                // specs were flagged. The results dialog is skipped under auto-update.
                if (GraphicPropsCount() == 0 && NonGraphicPropsCount() == 0)
                {
                    ShowNoUpdateMessage();
                    if (!isAutoApplyUpdate)
                    {
                        PnPSpecUIHelper.ShowNoUpdateResultsDlg(usedSpecs);
                    }
                }

                //Dispose spec files
                foreach (PipePartSpecification specPartsRep in openedPipingSpecs)
                {
                    specPartsRep.Dispose();
                }
            }
            else
            {
                // Reached when no update is needed in silent or auto-update mode, and only the
                // message, timestamp and tray are updated.
                ShowNoUpdateMessage();

                PnPSpecUIHelper.SetProjectEnvUpdateTimeStamp();
                PnPSpecUIHelper.UpdateSpecCheckTrayToolTip();
                PnPSpecUIHelper.UpdateSpecCheckTrayIcon(false);
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs a row id with a collection of P&amp;ID property names and a collection of spec
    /// property values, and has no behavior of its own.
    /// </summary>
    public class PnIDNonGraphicDiffItem
    {
        public int rowId;
        public StringCollection pidPropNames;
        public StringCollection specPropVals;
    }
}
