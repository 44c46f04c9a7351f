/*
 * Edits the piping part's joint definitions in memory and writes them to its XML file on request.
 * Initialize finds the part, loads the file (or starts an empty configuration), makes sure the
 * shared end-condition list is loaded, and fills the list. Every change then goes through
 * EditJoint or DeleteJoint, which alter m_config.Joints in place, set m_modified and refill the
 * list. SaveConfiguration writes only when m_modified is set, so the host must call it for changes
 * to reach the file. For the simple joint dialog, stored match queries are parsed into
 * MatchStrings on the way in and rebuilt into query text on the way out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.P3dConnectionManagerUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The project setup page of the piping part's joints (its DefaultConnectorsConfig.xml): lists them and adds,
    /// modifies and deletes them through the simple and complex joint dialogs; SaveConfiguration writes the file.
    /// A joint's match rules are kept in P3dJoint.MatchCondition/OptionalMatchCondition as the query text of their
    /// MatchConditions joined by AND.
    /// </summary>
    public class JointsUserCtrl : UserControl
    {
        /// <summary>
        /// Combined with the part's project directory in Initialize to give the file that is both
        /// read and saved.
        /// </summary>
        public const string JointsConfigXmlFileName = "DefaultConnectorsConfig.xml";
        /// <summary>
        /// Looked up under the roamable root's Support folder, and only while no end-condition list
        /// is loaded yet.
        /// </summary>
        private const string EndCodesConfigFileName = "EndCodesConfig.xml";
        /// <summary>
        /// Base table of the piping database; its non-abstract derived tables are offered to the
        /// simple dialog as fastener classes.
        /// </summary>
        private const string FastenersTable = "Fasteners";

        private readonly ListView m_listJoints = new ListView();
        private readonly Button m_btnAdd = new Button();
        private readonly Button m_btnAddComplex = new Button();
        private readonly Button m_btnModify = new Button();
        private readonly Button m_btnDelete = new Button();
        /// <summary>
        /// Null until Initialize, which always sets it, either from the file or as an empty
        /// configuration; the dialogs receive its Joints collection and change it directly.
        /// </summary>
        private P3dConnectorsConfiguration m_config;
        /// <summary>
        /// Null when the project has no piping part; FillList and EditJoint then disable or refuse
        /// every change, and SaveConfiguration writes nothing.
        /// </summary>
        private string m_fileName;
        /// <summary>
        /// May be null; GetFasteners then returns an empty list and MatchCondition objects are
        /// built with a null database.
        /// </summary>
        private PnPDatabase m_db;
        /// <summary>
        /// Set by every confirmed edit or delete, and cleared by Initialize and by a completed
        /// SaveConfiguration.
        /// </summary>
        private bool m_modified;

        public JointsUserCtrl()
        {
            m_listJoints.View = View.Details;
            m_listJoints.FullRowSelect = true;
            m_listJoints.MultiSelect = false;
            m_listJoints.HideSelection = false;
            m_listJoints.Columns.Add("Joint", 150);
            m_listJoints.Columns.Add("End 1", 150);
            m_listJoints.Columns.Add("End 2", 150);
            m_listJoints.Columns.Add("Description", 200);
            m_listJoints.Dock = DockStyle.Fill;
            // Same path as the Modify button; ModifyJoint does nothing when no row is selected.
            m_listJoints.DoubleClick += (s, e) => ModifyJoint();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            m_btnAdd.Text = "Add...";
            m_btnAdd.Click += (s, e) => AddJoint(false);
            m_btnAddComplex.Text = "Add Compound...";
            m_btnAddComplex.AutoSize = true;
            m_btnAddComplex.Click += (s, e) => AddJoint(true);
            m_btnModify.Text = "Modify...";
            m_btnModify.Click += (s, e) => ModifyJoint();
            m_btnDelete.Text = "Delete";
            m_btnDelete.Click += (s, e) => DeleteJoint();
            buttons.Controls.AddRange(new Control[] { m_btnAdd, m_btnAddComplex, m_btnModify, m_btnDelete });
            Controls.Add(m_listJoints);
            Controls.Add(buttons);
        }

        /// <summary>Reads the joints of the current project's piping part (none when it has no file yet).</summary>
        public void Initialize(TreeNode node)
        {
            Project part = PlantApplication.ProjectPart("Piping");
            m_fileName = part == null ? null : Path.Combine(part.ProjectDirectory, JointsConfigXmlFileName);
            m_db = part?.DataLinksManager?.GetPnPDatabase();
            // A missing file yields an empty configuration that can still be edited; saving then
            // writes it to m_fileName.
            m_config = m_fileName != null && File.Exists(m_fileName) ? P3dConnectorsConfiguration.FromXmlFile(m_fileName) : new P3dConnectorsConfiguration();
            m_modified = false;
            // The end-condition list is a shared instance loaded at most once here; when its file
            // is missing it stays null and EditJoint falls back to an empty collection.
            if (P3dEndConditionsUtils.Instance == null)
            {
                string endCodes = Path.Combine(HostApplicationServices.Current.RoamableRootFolder, "Support", EndCodesConfigFileName);
                if (File.Exists(endCodes))
                    P3dEndConditionsUtils.LoadAndSetInstance(endCodes);
            }
            FillList();
        }

        /// <summary>Writes the joints back when they were changed.</summary>
        public void SaveConfiguration()
        {
            // Nothing is written when unchanged, never initialised, or when no file path is known.
            if (!m_modified || m_config == null || string.IsNullOrEmpty(m_fileName))
                return;
            m_config.ToXmlFile(m_fileName);
            // Cleared only after the write, so a ToXmlFile that throws leaves the changes marked
            // as pending.
            m_modified = false;
        }

        private void FillList()
        {
            m_listJoints.Items.Clear();
            if (m_config == null)
                return;
            foreach (P3dJoint joint in m_config.Joints)
            {
                ListViewItem item = new ListViewItem(joint.Name);
                // The end conditions of each side are joined with commas, e.g. two codes A and B
                // show as "A, B".
                item.SubItems.Add(string.Join(", ", (string[])joint.EndConditions1.ToArray(typeof(string))));
                item.SubItems.Add(string.Join(", ", (string[])joint.EndConditions2.ToArray(typeof(string))));
                item.SubItems.Add(joint.Description);
                m_listJoints.Items.Add(item);
            }
            // Adding needs a file to save to.
            bool canEdit = !string.IsNullOrEmpty(m_fileName);
            m_btnAdd.Enabled = m_btnAddComplex.Enabled = canEdit;
            // Modify and Delete follow only whether any joint exists, not the selection; their
            // handlers return when nothing is selected.
            m_btnModify.Enabled = m_btnDelete.Enabled = canEdit && m_listJoints.Items.Count > 0;
        }

        /// <summary>
        /// MultiSelect is off, so there is at most one index; -1 means none.
        /// </summary>
        private int SelectedIndex => m_listJoints.SelectedIndices.Count > 0 ? m_listJoints.SelectedIndices[0] : -1;

        private void AddJoint(bool complex)
        {
            EditJoint(-1, complex);
        }

        private void ModifyJoint()
        {
            int index = SelectedIndex;
            if (index < 0)
                return;
            // A joint with fitting elements is compound and reopens in the compound dialog; any
            // other opens in the simple one.
            EditJoint(index, m_config.Joints[index].FittingElements.Count > 0);
        }

        /// <summary>
        /// Opens the dialog for the joint at index, or for a new joint when index is -1; a cancel
        /// returns before anything is marked modified.
        /// </summary>
        private void EditJoint(int index, bool complex)
        {
            if (m_config == null || string.IsNullOrEmpty(m_fileName))
                return;
            P3dEndConditionCollection endConditions = P3dEndConditionsUtils.Instance?.EndConditions ?? new P3dEndConditionCollection();
            // Counted before the dialog so that an add can be told apart from an OK that appended
            // nothing.
            int count = m_config.Joints.Count;
            if (complex)
            {
                // The compound dialog gets the whole collection and the index and makes all its
                // changes itself; only the modified flag and the list refresh follow.
                using (AddModifyComplexJointDlg dlg = new AddModifyComplexJointDlg(m_config.Joints, endConditions, string.Empty, index))
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                        return;
                }
            }
            else
            {
                // For an add there is no joint yet, so both match lists start empty
                // (ToMatchStrings returns an empty set for null).
                P3dJoint joint = index < 0 ? null : m_config.Joints[index];
                using (AddModifySimpleJointDlg dlg = new AddModifySimpleJointDlg(m_config.Joints, endConditions, GetFasteners(),
                    ToMatchStrings(joint?.MatchCondition), ToMatchStrings(joint?.OptionalMatchCondition), index, m_db))
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                        return;
                    // After an add the new joint is taken to be the last one in the collection.
                    joint = index < 0 ? m_config.Joints[m_config.Joints.Count - 1] : joint;
                    // Match rules are written back for an edited joint, or for an add only when
                    // the count grew; e.g. 3 joints before and 4 after stores them on Joints[3].
                    if (index >= 0 || m_config.Joints.Count > count)
                    {
                        joint.MatchCondition = ToQueryString(dlg.RequiredMatches);
                        joint.OptionalMatchCondition = ToQueryString(dlg.OptionalMatches);
                    }
                }
            }
            // Any OK marks the page changed, even when the dialog altered nothing.
            m_modified = true;
            FillList();
        }

        private void DeleteJoint()
        {
            int index = SelectedIndex;
            if (index < 0)
                return;
            string name = m_config.Joints[index].Name;
            // The prompt warns when the joint type is in use in the project; the delete itself is
            // the same either way.
            string message = ConnectionHelper.IsJointTypeInUse(name)
                ? "The joint " + name + " is used in the project. Delete it anyway?"
                : "Delete the joint " + name + "?";
            if (MessageBox.Show(this, message, "Joints", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // Removed in memory only; the file changes when SaveConfiguration runs.
            m_config.Joints.RemoveAt(index);
            m_modified = true;
            FillList();
        }

        /// <summary>The fastener classes: the tables derived from Fasteners in the piping database, by name.</summary>
        private List<FastenerInfo> GetFasteners()
        {
            List<FastenerInfo> fasteners = new List<FastenerInfo>();
            // No database or no Fasteners table gives an empty list.
            PnPTable table = m_db?.Tables[FastenersTable];
            if (table == null)
                return fasteners;
            foreach (string name in table.DerivedTables)
            {
                PnPTable derived = m_db.Tables[name];
                // Unknown and abstract tables are left out.
                if (derived == null || derived.IsAbstract)
                    continue;
                string displayName = derived.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
                // The display name falls back to the table name.
                fasteners.Add(new FastenerInfo(name, string.IsNullOrEmpty(displayName) ? name : displayName, string.Empty));
            }
            // Sorted by Name ignoring case, whatever order the database lists them in.
            fasteners.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            return fasteners;
        }

        /// <summary>
        /// The rules of a stored query, read back in the form MatchCondition.ToQueryString writes them:
        /// "E1.P=E2.P" (equal ends) or "(E1.P IN (v) AND E2.P IN (v))" per value, several values ORed in parentheses,
        /// rules joined by AND. Each becomes the MatchString its MatchCondition.ToMatchString gives.
        /// </summary>
        private MatchStrings ToMatchStrings(string query)
        {
            MatchStrings matches = new MatchStrings();
            if (string.IsNullOrEmpty(query))
                return matches;
            // Only ANDs outside brackets split rules, so the AND inside each value's "(E1.P IN (v)
            // AND E2.P IN (v))" stays with its rule.
            foreach (string rule in SplitTopLevel(query, " AND "))
            {
                string text = Unwrap(rule.Trim());
                MatchCondition condition = new MatchCondition(m_db);
                string name = null;
                foreach (string alternative in SplitTopLevel(text, " OR "))
                {
                    // Example: the rule "((E1.P IN (a) AND E2.P IN (a)) OR (E1.P IN (b) AND E2.P
                    // IN (b)))" is unwrapped once, split into two alternatives, and each is
                    // unwrapped to "E1.P IN (a) AND E2.P IN (a)".
                    string part = Unwrap(alternative.Trim());
                    int eq = part.IndexOf('=');
                    int inPos = part.IndexOf(" IN ", StringComparison.OrdinalIgnoreCase);
                    // The IN form is tested first, so a part holding both " IN " and "=" is read
                    // as a value list; the property name is the text between "E1." and " IN ".
                    if (inPos > 0 && part.StartsWith("E1.", StringComparison.Ordinal))
                    {
                        name = part.Substring(3, inPos - 3);
                        string first = SplitTopLevel(part, " AND ")[0];
                        // Only the E1 half is read: its value list from the first bracket on,
                        // brackets included (e.g. "(a)"), is added, one value per OR alternative.
                        condition.AddValue(first.Substring(first.IndexOf('(')).Trim());
                    }
                    else if (eq > 3 && part.StartsWith("E1.", StringComparison.Ordinal))
                    {
                        // equal ends: the alternative ToQueryString adds again
                        name = part.Substring(3, eq - 3);
                    }
                }
                // A rule with no recognised alternative is dropped rather than kept as an empty
                // condition.
                if (name == null)
                    continue;
                // Quotes around the property name are removed before it becomes the condition's
                // property.
                condition.Prop = new PnP3dPropNamePair(name.Trim('"'));
                matches.Add(condition.ToMatchString());
            }
            return matches;
        }

        /// <summary>As 025's MatchConditionUtils.ComposeMatchQueryString: each rule with an equality alternative added.</summary>
        private string ToQueryString(MatchStrings matches)
        {
            StringBuilder query = new StringBuilder();
            if (matches == null)
                return string.Empty;
            foreach (MatchString match in matches)
            {
                // Match strings that cannot be turned back into a condition are skipped, so they
                // vanish from the stored query.
                MatchCondition condition = MatchCondition.FromMatchString(match, m_db, true);
                if (condition == null)
                    continue;
                // AND goes only between rules, so a single rule gives its query text with no
                // joiner.
                if (query.Length > 0)
                    query.Append(" AND ");
                query.Append(condition.ToQueryString());
            }
            return query.ToString();
        }

        /// <summary>Drops brackets around the whole text when they pair with each other.</summary>
        private static string Unwrap(string text)
        {
            // Example: "((x))" becomes "(x)" and then "x"; "(a) OR (b)" stays whole because its
            // inner text "a) OR (b" dips below depth 0.
            while (text.Length > 1 && text[0] == '(' && text[text.Length - 1] == ')' && Depth(text.Substring(1, text.Length - 2)) >= 0)
                text = text.Substring(1, text.Length - 2).Trim();
            return text;
        }

        /// <summary>Lowest bracket depth reached inside the text (below 0: the outer brackets don't pair).</summary>
        private static int Depth(string text)
        {
            // Depth starts at 0 and only its minimum is kept, e.g. "a) (b" gives -1 while "(a)(b)"
            // gives 0.
            int depth = 0, lowest = 0;
            foreach (char c in text)
            {
                depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                lowest = Math.Min(lowest, depth);
            }
            return lowest;
        }

        /// <summary>
        /// Splits at each case-insensitive occurrence of separator lying outside all brackets; e.g.
        /// "A and (B AND C)" with " AND " gives "A" and "(B AND C)".
        /// </summary>
        private static List<string> SplitTopLevel(string text, string separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (depth == 0 && string.Compare(text, i, separator, 0, separator.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    // Jumps past the separator; the loop's own increment supplies the last step.
                    i += separator.Length - 1;
                    start = i + 1;
                }
            }
            // The text after the last separator is always added, so text with no separator, or
            // empty text, gives one part.
            parts.Add(text.Substring(start));
            return parts;
        }
    }
}
