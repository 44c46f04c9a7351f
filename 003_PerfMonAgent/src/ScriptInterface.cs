/*
 * This object is handed to a BrowserForm as its scripting object, so script on the loaded page can
 * call these methods. Each method acts on the form that owns the browser: it closes it, reads its
 * answers, or opens the terms page. Cancel and UrsaPlusClient set the form's canceled flag in
 * opposite directions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using PerfMonAgent.Utility;
using PerfMonAgent.Command;
using PerfMonAgent.Properties;

namespace PerfMonAgent
{
    /// <summary>
    /// ComVisible is needed for WebBrowser to expose this object to page script.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public class ScriptInterface
    {
        public ScriptInterface(BrowserForm form)
        {
            m_form = form;
            m_popupForm = null;
        }

        /// <summary>
        /// Sets both the form's flag and the static flag on Monitor.EtlProcessor before closing.
        /// </summary>
        public void Cancel()
        {
            m_form.canceled = true;
            Monitor.EtlProcessor.wasCanceled = true;
            m_form.Close();
        }

        /// <summary>
        /// The argument is ignored; this clears canceled, reads the page answers, and leaves the
        /// form open.
        /// </summary>
        public void UrsaPlusClient(string unused)
        {
            m_form.canceled = false;
            m_form.ReadFormData();
        }
        
        public void Close()
        {
            m_form.Close();
        }

        public void ShowTermsPopup()
        {
            UriBuilder webUri = null;
            try
            {
                webUri = new UriBuilder(Settings.Default.IntakeHost);
                webUri.Path = Settings.Default.IntakeTermsPath;

                // Each call replaces m_popupForm, so a popup opened earlier is left open.
                m_popupForm = new BrowserForm(webUri.Uri);
                m_popupForm.Width = 730;
                m_popupForm.Height = 715;
                m_popupForm.Show();
                // Setting TopMost on and then off brings the popup to the front without keeping it
                // above other windows.
                m_popupForm.TopMost = true;
                m_popupForm.BringToFront();
                m_popupForm.TopMost = false;
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                // Not being able to get intake host is not critical.
            }
        }

        public string UserId()
        {
            return m_form.UserId;
        }
        
        public string Vernum()
        {
            return m_form.Vernum;
        }

        BrowserForm m_form;
        BrowserForm m_popupForm;
    }

}
