using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml;

using Autodesk.ProcessPower.Common;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Per-session usage cache for the isometric style configurator. Counters and choices gather in
    /// one dictionary until WriteCIPInfo hands them to the logger and clears them.
    /// </summary>
    public class PnP3dCIPIsometric
    {
        #region Data Members

        /// <summary>
        /// Created on demand by GetInstance and reset to null after each successful write.
        /// </summary>
        private static PnP3dCIPIsometric s_Instance = null;         // Singleton instance
        private Dictionary<string, object> m_CIPInfoDic = null;     // Data cache of the CIP data entries

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of the singleton class.
        /// </summary>
        private PnP3dCIPIsometric()
        {
            m_CIPInfoDic = new Dictionary<string, object>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Collects data for button "Copy" and "Create" in Isometric Style Configurator Dialog.
        /// </summary>
        /// <param name="sender">Control sender.</param>
        /// <param name="e">Event data.</param>
        public void CollectCIPData(object sender, EventArgs e)
        {
            // Only Windows Forms controls are handled here. Events from any other sender are
            // ignored.
            System.Windows.Forms.Control control = sender as System.Windows.Forms.Control;
            if (control == null)
                return;
            string controlname = control.Name;

            switch (controlname)
            {
                case "radioButton_CopyStyle":
                    DuplicateStyleCntIncrease();
                    break;
                case "radioButton_CreateNewStyle":
                    ConfigratorStyleCntIncrease();
                    break;
                case "button_Create":
                    // Create logs and clears the cache only when the dialog put the style name in
                    // the tag. Without it, the collected counts remain for a later write.
                    if (control.Tag != null)
                    {
                        DuplicateStyleNameCollect(control.Tag.ToString());
                        // Write out CIP data here
                        WriteCIPInfo();
                    }
                    break;
                case "button_Cancel":
                    ConfigratorCanceledCntIncrease();
                    if (control.Tag != null)
                        StyleDlgCanceledStateCollect(control.Tag.ToString());
                    // Cancel writes the cache whether or not a state tag was supplied.
                    WriteCIPInfo();
                    break;
                case "button_Help":
                    ConfigratorHelpCntIncrease();
                    break;
            }
        }

        /// <summary>
        /// Collects common data for elements created in Isometric Style Configurator.
        /// </summary>
        /// <param name="sender">Control sender.</param>
        /// <param name="e">Event data.</param>
        public void CollectConfiguratorCommonCIPData(object sender, RoutedEventArgs e)
        {
            ContentControl control = sender as ContentControl;
            if (control == null)
                return;
            string controlname = control.Name;
            switch (controlname)
            {
                case "btn_NextOption":
                case "btn_PreviousOption":
                    if (control.Tag != null)
                    {
                        string tag = control.Tag.ToString();
                        string[] splitsep = new string[] { "Group", "Style" };
                        // The tag is cut at every "Group" or "Style" and only the first piece is
                        // kept. For example, "RibbonPlaneGroupX" gives "RibbonPlane", which is
                        // renamed "DIMENSION" and counted under PLNT3D.ISOCONFIG.DIMENSION.CNT.
                        string[] strTemp = tag.Split(splitsep, StringSplitOptions.None);
                        // Split returns at least one element, so this holds for every non-null
                        // tag.
                        if (strTemp.Length >= 1)
                        {
                            string strGroup = strTemp[0];
                            if (strGroup.Equals("RibbonPlane"))
                                strGroup = "DIMENSION";
                            // handling some of the attributes from iso style cfg dialog
                            if (strGroup.ToUpper().Equals("FITTINGTOFITTINGPIPING"))
                                strGroup = strGroup + "Style";
                            ConfigratorOptionChangedCntIncrease(strGroup);
                        }
                        // The tag is cleared once counted, so a later click counts only if the
                        // dialog sets a new tag.
                        control.Tag = null;
                    }
                    break;
                case "btn_Confirm":
                    // Confirm writes only when the dialog marked it through the tag.
                    if (control.Tag != null)
                        WriteCIPInfo();
                    break;
                case "btn_Cancel":
                    // The cancel counter is raised before the write, so the write includes that
                    // cancel.
                    ConfigratorCanceledCntIncrease();
                    WriteCIPInfo();
                    break;
                case "btn_Help":
                    ConfigratorHelpCntIncrease();
                    break;
            }
        }

        /// <summary>
        /// CIP data collector: total Count of Isometric Style Configurator.
        /// </summary>
        public void ConfiguratorDlgCntIncrease()
        {
            string keyname = "PLNT3D.ISOCONFIG.DIALOG.CNT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, 0);
            // Values are stored as object, so the counter is read back by parsing its text before
            // incrementing. The first hit stores 0 and then becomes 1.
            m_CIPInfoDic[keyname] = int.Parse(m_CIPInfoDic[keyname].ToString()) + 1;
        }

        #endregion

        #region Private Member Functions

        /// <summary>
        /// Total Count increase for duplicating Style.
        /// </summary>
        private void DuplicateStyleCntIncrease()
        {
            string keyname = "PLNT3D.ISOCONFIG.DUPLICATING.CNT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, 0);
            m_CIPInfoDic[keyname] = int.Parse(m_CIPInfoDic[keyname].ToString()) + 1;
        }

        /// <summary>
        /// Record Style Name that was duplicated.
        /// </summary>
        /// <param name="StyleName">style Name.</param>
        private void DuplicateStyleNameCollect(string StyleName)
        {
            string keyname = "PLNT3D.ISOCONFIG.DUPLICATING.STYNAME";
            // The first name recorded stays until the cache is cleared; later calls do not replace
            // it.
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, StyleName);
        }

        /// <summary>
        /// Total Count increase for create new Style.
        /// </summary>
        private void ConfigratorStyleCntIncrease()
        {
            string keyname = "PLNT3D.ISOCONFIG.CONGIGURATOR.CNT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, 0);
            m_CIPInfoDic[keyname] = int.Parse(m_CIPInfoDic[keyname].ToString()) + 1;
        }

        /// <summary>
        /// Total Count increase for Cancel User Command.
        /// </summary>
        private void ConfigratorCanceledCntIncrease()
        {
            string keyname = "PLNT3D.ISOCONFIG.CANCEL.CNT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, 0);
            m_CIPInfoDic[keyname] = int.Parse(m_CIPInfoDic[keyname].ToString()) + 1;
        }

        /// <summary>
        /// CIP data Record for Configurator Cancel: Context.
        /// </summary>
        /// <param name="Context">Context.</param>
        /// <param name="Option">Option.</param>
        public void ConfigratorOptionsRecordForCancel(string Context, string Option)
        {
            string keyname = "PLNT3D.ISOCONFIG.CANCEL.CONTEXT";
            // As with other one-time records, only the first context and option after a clear are
            // kept.
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, Context);
            keyname = "PLNT3D.ISOCONFIG.CANCEL.OPT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, Option);
        }

        /// <summary>
        /// Record canceled state of Create/Copy Style dialog.
        /// </summary>
        /// <param name="StyleDlgStateStr">State ID.</param>
        private void StyleDlgCanceledStateCollect(string StyleDlgStateStr)
        {
            if (string.Empty == StyleDlgStateStr)
                return;
            // The state is expected as "CopyOpt,value" or "CreateOpt,value". A value containing a
            // comma yields more than two parts and is not recorded.
            string[] temp = StyleDlgStateStr.Split(',');
            if (2 == temp.Length)
            {
                if (temp[0].Equals("CopyOpt"))
                {
                    string keyname = "PLNT3D.ISOCONFIG.CANCEL.COPYOPT";
                    if (!m_CIPInfoDic.Keys.Contains(keyname))
                        m_CIPInfoDic.Add(keyname, temp[1]);
                }
                else if (temp[0].Equals("CreateOpt"))
                {
                    string keyname = "PLNT3D.ISOCONFIG.CANCEL.CREATEOPT";
                    if (!m_CIPInfoDic.Keys.Contains(keyname))
                        m_CIPInfoDic.Add(keyname, temp[1]);
                }
            }
        }

        /// <summary>
        /// Total Count increase for &Help User Command.
        /// </summary>
        private void ConfigratorHelpCntIncrease()
        {
            string keyname = "PLNT3D.ISOCONFIG.HELP.CNT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, 0);
            m_CIPInfoDic[keyname] = int.Parse(m_CIPInfoDic[keyname].ToString()) + 1;
        }

        /// <summary>
        /// Total Count increase for different options.
        /// </summary>
        /// <param name="Context">Context.</param>
        private void ConfigratorOptionChangedCntIncrease(string Context)
        {
            // The context is upper-cased, so option names differing only in case share one
            // counter. A null context throws here.
            string keyname = "PLNT3D.ISOCONFIG." + Context.ToUpper() + ".CNT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, 0);
            m_CIPInfoDic[keyname] = int.Parse(m_CIPInfoDic[keyname].ToString()) + 1;
        }

        /// <summary>
        /// Records the latest Option.
        /// </summary>
        /// <param name="Context">Context.</param>
        /// <param name="Option">Option.</param>
        public void ConfigratorOptionsRecord(string Context, string Option)
        {
            // Unlike the one-time records, this key keeps the most recent option.
            string keyname = "PLNT3D.ISOCONFIG." + Context.ToUpper() + ".OPT";
            if (!m_CIPInfoDic.Keys.Contains(keyname))
                m_CIPInfoDic.Add(keyname, Option);
            else
                m_CIPInfoDic[keyname] = Option;
        }

        /// <summary>
        /// Record configurator cvf data.
        /// </summary>
        /// <param name="XmlFile">configurator cfg file.</param>
        private void ConfigratorXmlRecord(String XmlFile)
        {
            if (!System.IO.File.Exists(XmlFile))
                return;

            try
            {
                string cmdname = "PLNT3D.ISOCONFIG.CFG.CMD";
                if (!m_CIPInfoDic.Keys.Contains(cmdname))
                    m_CIPInfoDic.Add(cmdname, "CONFIGURATOR");

                string keyname = "PLNT3D.ISOCONFIG.CFG.DATA";
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external entities or DTDs referenced by
                // the file.
                doc.XmlResolver = null;
                doc.Load(XmlFile);
                if (!m_CIPInfoDic.Keys.Contains(keyname))
                    m_CIPInfoDic.Add(keyname, doc.InnerXml);
            }
            catch(Exception)
            {                
                return;
            }
        }

        /// <summary>
        /// Write out Isometric Style Configurator command CIP data.
        /// Should be called only at the end of the command.
        /// </summary>
        public void WriteCIPInfo()
        {
            // When disabled, nothing is logged and the cache is not cleared, so counts keep
            // growing across calls.
            if (!IsIsometricCIPEnabled())
                return;

            // Write out CIP data here
            PnPCIPLogger logger = new PnPCIPLogger(m_CIPInfoDic);
            logger.LogCIPData();

            // Clear Data Cache
            ClearDataCache();
        }

        /// <summary>
        /// Clear the data cache.
        /// </summary>
        private void ClearDataCache()
        {
            if (s_Instance != null)
            {
                if(m_CIPInfoDic != null)
                    m_CIPInfoDic.Clear();   
                // Dropping the singleton means the next GetInstance builds a new instance with an
                // empty cache. A caller still holding the old reference writes into a dictionary
                // that GetInstance no longer returns.
                s_Instance = null;
            }
        }

        #endregion

        #region Static Method

        /// <summary>
        /// Get Singleton instance.
        /// </summary>
        /// <returns>Singleton instance.</returns>
        public static PnP3dCIPIsometric GetInstance()
        {
            // Not synchronized, so it assumes calls come from the UI thread.
            if (s_Instance == null)
                s_Instance = new PnP3dCIPIsometric();
            return s_Instance;
        }

        /// <summary>
        /// Query the value of Isometric CIP Enabled flag.
        /// 
        ///   Valid (case insensitive).
        ///     1
        ///   Non-Valid
        ///     0
        ///     
        /// </summary>
        /// <returns>true means enabled.</returns>
        public static bool IsIsometricCIPEnabled()
        {
            try
            {
                // A missing value, any value other than "0", or a lookup that throws all leave
                // collection enabled. Only the exact string "0" turns it off.
                string strValue = RegUtils.GetAcadRegKeyValueString("HKEY_CURRENT_USER", "","PlantEnableISOCIP");

                if (strValue != null)
                {
                    if (strValue.Equals("0"))
                        return false;
                }
            }
            catch (System.Exception)
            {
            }
            return true;
        }

        #endregion
    }
}
