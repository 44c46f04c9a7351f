/*
 * Hosts a web browser that shows the intake report page and lets the page's script call back into
 * the form through a ScriptInterface. ReadFormData then turns the page's fields into readable text
 * and stores it in formData. The flag canceled starts true and is cleared only when the page calls
 * the submit method on ScriptInterface. ReadFormData works on whatever page is loaded at that
 * moment, so it must run after the page has finished loading.
 */
using Newtonsoft.Json;
using PerfMonAgent.DataContract;
using PerfMonAgent.Properties;
using PerfMonAgent.Utility;
using System;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;

namespace PerfMonAgent
{
    public partial class BrowserForm : Form
    {
        /// <summary>
        /// Defaults to true, so closing the window any way other than the page's submit call counts
        /// as a cancel; ScriptInterface sets and clears it.
        /// </summary>
        public bool canceled { get; set; } = true;
        /// <summary>
        /// Filled in by ReadFormData; a field stays null when its element is not on the page.
        /// </summary>
        public PerfMonFormData formData = new PerfMonFormData();
        /// <summary>
        /// authen is sent as a bearer token in the request headers of the first navigation only.
        /// </summary>
        public BrowserForm(string userid, string vernum, string authen)
        {
            InitializeComponent();
            UserId = userid;
            Vernum = vernum;
            // Set before navigating so the page's script can already reach the ScriptInterface
            // methods through window.external.
            m_browser.ObjectForScripting = new ScriptInterface(this);

            UriBuilder webUri = null;
            try
            {
                // Host and path come from application settings; by default the path is
                // /Report/Create on the configured intake host.
                webUri = new UriBuilder(Settings.Default.IntakeHost);
                webUri.Path = Settings.Default.IntakePath;
            }
            catch (Exception e)
            {
                // A bad host setting is only logged; the form still opens, pointing at a default
                // UriBuilder address.
                Logging.ReportException(e);
                // Best effort to create a uri. Intake will make sure eventually.
                webUri = new UriBuilder();
            }

            // WebBrowser needs each extra header line to end with CRLF, or the header is not sent.
            var header = "Authorization: Bearer " + authen + "\r\n";
            // An empty target frame keeps the page in this control, and null post data makes the
            // request a GET.
            m_browser.Navigate(webUri.Uri, "", null, header);
        }

        /// <summary>
        /// Navigates with no authorization header, and leaves UserId and Vernum null;
        /// ScriptInterface uses this for the terms popup.
        /// </summary>
        public BrowserForm(Uri uri)
        {
            InitializeComponent();
            m_browser.ObjectForScripting = new ScriptInterface(this);
            m_browser.Navigate(uri);
        }

        public WebBrowser Browser { get { return m_browser; } }
        public string UserId { get; private set; }
        public string Vernum { get; private set; }

        /// <summary>
        /// Null, empty or "0" means no release was picked and becomes "Unknown"; any other value is
        /// passed through unchanged, so "2019" stays "2019".
        /// </summary>
        private string GetReleaseStringFromEnum(string releaseEnum)
        {
            if (releaseEnum == null || releaseEnum == "" || releaseEnum == "0")
            {
                return ("Unknown");
            }
            else
            {
                return releaseEnum;
            }
        }

        public void ReadFormData()
        {
            // When no document is loaded, formData keeps its current values.
            var doc = m_browser.Document;
            if (doc != null)
            {
                if (doc.All["Title"] != null)
                {
                    formData.Title = doc.All["Title"].GetAttribute("value");
                }
                if (doc.All["Reproducible"] != null)
                {
                    // The checked attribute comes back as text such as "True" or "False" and is
                    // stored as that text.
                    formData.Reproducible = doc.All["Reproducible"].GetAttribute("checked");
                }
                if (doc.All["Description"] != null)
                {
                    formData.Description = doc.All["Description"].GetAttribute("value");
                }
                // Checked boxes are joined into a comma list; the null checks keep a separator off
                // the front, so Slow plus Jumpy gives "slowness, jumpiness".
                if (doc.All["NatureSlow"] != null && doc.All["NatureSlow"].GetAttribute("checked") == "True")
                {
                    formData.Nature = "slowness";
                }
                if (doc.All["NatureLaggy"] != null && doc.All["NatureLaggy"].GetAttribute("checked") == "True")
                {
                    if (formData.Nature != null)
                    {
                        formData.Nature += ", ";
                    }
                    formData.Nature += "lagging";
                }
                if (doc.All["NatureJumpy"] != null && doc.All["NatureJumpy"].GetAttribute("checked") == "True")
                {
                    if (formData.Nature != null)
                    {
                        formData.Nature += ", ";
                    }
                    formData.Nature += "jumpiness";
                }
                if (doc.All["NatureOther"] != null)
                {
                    string natureValue = doc.All["NatureOther"].GetAttribute("value");
                    // The free-text answer is added only when it is not empty.
                    if (natureValue != "")
                    {
                        if (formData.Nature != null)
                        {
                            formData.Nature += ", ";
                        }
                        formData.Nature += natureValue;
                    }
                }

                // For the radio group, the first checked item decides the answer: values 0 to 3
                // map to fixed phrases, and any other value leaves Frequency as it was and stops
                // the scan.
                var elementsFrequency = doc.All.GetElementsByName("Frequency");
                foreach (HtmlElement item in elementsFrequency)
                {
                    // This test lowercases the attribute, while the checkbox tests above need
                    // exactly "True".
                    if (item.GetAttribute("checked").ToLower() == "true")
                    {
                        string value = item.GetAttribute("value");
                        if (value == "0")
                        {
                            formData.Frequency = "This is my first time";
                            break;
                        }
                        else if (value == "1")
                        {
                            formData.Frequency = "Occasionally";
                            break;
                        }
                        else if (value == "2")
                        {
                            formData.Frequency = "Most of the time";
                            break;
                        }
                        else if (value == "3")
                        {
                            formData.Frequency = "Every time I use the product";
                            break;
                        }
                        break;
                    }
                }

                // Same scan as Frequency, but values 2 and 3 add the release picked in the
                // matching drop-down, so value 3 with ReleaseWorse set to "0" gives "...worse
                // since release Unknown"; without that element the text ends with "release ".
                var elementsRegression = doc.All.GetElementsByName("Regression");
                foreach (HtmlElement item in elementsRegression)
                {
                    if (item.GetAttribute("checked").ToLower() == "true")
                    {
                        string value = item.GetAttribute("value");
                        if (value == "0")
                        {
                            formData.Regression = "I don't know";
                            break;
                        }
                        else if (value == "1")
                        {
                            formData.Regression = "It is new to this release";
                            break;
                        }
                        else if (value == "2")
                        {
                            formData.Regression = "It existed before but is better since release ";
                            if (doc.All["ReleaseBetter"] != null)
                            {
                                var releaseEnum = doc.All["ReleaseBetter"].GetAttribute("value");
                                formData.Regression += GetReleaseStringFromEnum(releaseEnum);
                            }
                            break;
                        }
                        else if (value == "3")
                        {
                            formData.Regression = "It existed before but is worse since release ";
                            if (doc.All["ReleaseWorse"] != null)
                            {
                                var releaseEnum = doc.All["ReleaseWorse"].GetAttribute("value");
                                formData.Regression += GetReleaseStringFromEnum(releaseEnum);
                            }
                            break;
                        }
                        else if (value == "4")
                        {
                            formData.Regression = "I've never used a previous release";
                            break;
                        }
                        break;
                    }
                }

                // Builds a comma list the same way as Nature; all four boxes checked gives the
                // four phrases joined by ", ".
                if (doc.All["AffectUnusable"] != null && doc.All["AffectUnusable"].GetAttribute("checked") == "True")
                {
                    formData.Affecting = "Makes the program unusable";
                }
                if (doc.All["AffectSpeed"] != null && doc.All["AffectSpeed"].GetAttribute("checked") == "True")
                {
                    if (formData.Affecting != null)
                    {
                        formData.Affecting += ", ";
                    }
                    formData.Affecting += "Affects my productivity (speed)";
                }
                if (doc.All["AffectFeature"] != null && doc.All["AffectFeature"].GetAttribute("checked") == "True")
                {
                    if (formData.Affecting != null)
                    {
                        formData.Affecting += ", ";
                    }
                    formData.Affecting += "Interferes only with specific functionality";
                }
                if (doc.All["AffectFeel"] != null && doc.All["AffectFeel"].GetAttribute("checked") == "True")
                {
                    if (formData.Affecting != null)
                    {
                        formData.Affecting += ", ";
                    }
                    formData.Affecting += "Just doesn't seem right";
                }
                if (doc.All["Workaround"] != null)
                {
                    formData.Workaround = doc.All["Workaround"].GetAttribute("value");
                }
                if (doc.All["DrawingDescription"] != null)
                {
                    formData.DrawingDescription = doc.All["DrawingDescription"].GetAttribute("value");
                }
                if (doc.All["ContributingFactors"] != null)
                {
                    formData.ContributingFactors = doc.All["ContributingFactors"].GetAttribute("value");
                }
            }
        }

        /// <summary>
        /// Holds the answers as display strings; ReadFormData sets only the fields whose elements
        /// it finds, so the rest stay null.
        /// </summary>
        public class PerfMonFormData
        {
            public string Title;
            public string Reproducible;
            public string Description;
            public string Nature;
            public string Frequency;
            public string Regression;
            public string Affecting;
            public string Workaround;
            public string DrawingDescription;
            public string ContributingFactors;

            public PerfMonFormData()
            { }
        }
    }
}
