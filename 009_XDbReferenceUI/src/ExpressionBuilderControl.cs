/*
 * Lets a user create, edit and delete computed (expression) columns on one table of a PnPDatabase.
 * Initalize fills the property-name combo with the table's expression columns, then
 * InitializeControls builds the type list and the operand tree for the current column. Operator
 * buttons and double-clicks on tree nodes splice text into the expression box at the caret through
 * InsertText. Apply checks the text with PnPQryParser before it adds a new column or rewrites an
 * existing column's Expression, and Delete removes the column. The shared fields m_colname,
 * m_bNewProp and m_bModified decide which path Apply takes and whether Apply and Delete are
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Expression;

namespace XDbReferenceUI
{
    public class ExpressionBuilderControl : UserControl
    {

        /// <summary>
        /// The three function arrays are parallel: DescriptionForFunction pairs s_funcNames[ix]
        /// with s_funcSyntax[ix] and s_funcDesc[ix], so entries must be added or reordered
        /// together.
        /// </summary>
        private static string[] s_funcNames = new string[]{
            "Substring",
            "ToUpper",
            "ToLower",
            "ToString",
            "ToNumber"
        };

        private static string[] s_funcSyntax = new string[] {
            "Syntax: \nSubstring(<string>, <starting position>[,<length>])\n",
            "Syntax: \nToUpper(<string>)\n",
            "Syntax: \nToLower(<string>)\n",
            "Syntax: \nToString(<object>)\n",
            "Syntax: \nToNumber(<string>)\n"
        };

        private static string[] s_funcDesc = new string[] {
            "Description: \nRetrive a substring from <string>. The substring starts at position of <start position> with the length of <length>.",
            "Description: \nReturn a copy of <string> converted to upper case.",
            "Description: \nReturn a copy of <string> converted to lower case.",
            "Description: \nReturn a string representation of the <object>.",
            "Description: \nReturn a double value parsed from the <string>."
        };

        /// <summary>
        /// Parallel to s_type. Apply maps the type combo's chosen name back to the Type at the same
        /// index. Type.Name yields short names such as "String" and "Int32".
        /// </summary>
        private static string[] s_tnames = new string[] {
            typeof(string).Name,
            typeof(int).Name,
            typeof(double).Name,
            typeof(Guid).Name
        };

        private static Type[] s_type = new Type[] {
            typeof(string),
            typeof(int),
            typeof(double),
            typeof(Guid)
        };

        private PnPDatabase m_db;
        private string      m_tabname;
        private string      m_colname;
        /// <summary>
        /// InitializeControls only changes this when ColumnName is non-empty, so with no column
        /// selected it keeps its last value.
        /// </summary>
        private bool        m_bNewProp = true;  // Create a new computed property when it is true
        /// <summary>
        /// Once true it stays true until Apply, Delete or a reload clears it, because TextChanged
        /// only recomputes it while it is false.
        /// </summary>
        private bool        m_bModified;        // Is current expression modified?

        private IContainer components;
        private TextBox m_expressionText;
        private Button m_btnPlus;
        private Button m_btnMinus;
        private Button m_btnMultiply;
        private Button m_btnDivide;
        private Button m_btnConcat;
        private TreeView m_tvOperands;
        private Label m_textHelp;
        private Label label1;
        private Button m_btnAppy;
        private Button m_btnDelete;
        private Button m_btnOpenParen;
        private Button m_btnCloseParen;
        private ComboBox m_cmbType;
        private ComboBox m_cmbPropName;

        /// <summary>
        /// The fields start empty. Initalize must run before Load, because Load and the init
        /// helpers dereference m_db with no null check.
        /// </summary>
        public ExpressionBuilderControl()
        {
            m_db        = null;
            m_tabname   = string.Empty;
            m_colname   = string.Empty;
            InitializeComponent();
        }

        /// <summary>
        /// Calls the combo setup first because it clears the expression text, which
        /// InitializeControls then refills. An existing expression column is loaded for editing,
        /// and a name not in the table is set up as a new property.
        /// </summary>
        public void Initalize(PnPDatabase db, string tabname, string colname)
        {
            m_db        = db;
            m_tabname   = tabname;
            m_colname   = colname;

            InitializePropertyNamesCombo();
            InitializeControls();
        }

        /// <summary>
        /// With no column name, InitializeControls leaves m_bNewProp and the type selection as they
        /// were and only builds the type list and operand tree.
        /// </summary>
        public void Initalize(PnPDatabase db, string tabname)
        {
            m_db = db;
            m_tabname = tabname;
            m_colname = string.Empty;

            InitializePropertyNamesCombo();
            InitializeControls();
        }

        public PnPDatabase Database
        {
            get { return m_db; }
        }

        public string TableName
        {
            get { return m_tabname; }
        }

        public string ColumnName
        {
            get { return m_colname; }
        }

        /// <summary>
        /// Stores the PnPColumn objects themselves, and DisplayMember "Name" shows each column's
        /// Name. Only Columns entries with IsExpression set are listed, while InitializeControls
        /// walks AllColumns. A missing table disables every control and leaves the combo empty.
        /// </summary>
        private void InitializePropertyNamesCombo()
        {
            m_cmbPropName.Items.Clear();
            m_cmbType.Items.Clear();
            m_tvOperands.Nodes.Clear();

            m_cmbPropName.Text = string.Empty;
            m_expressionText.Text = string.Empty;

            if (!m_db.Tables.Contains(TableName))
            {
                EnableControls(false);
                return;
            }

            foreach ( PnPColumn col in m_db.Tables[TableName].Columns )
            {
                if (col.IsExpression)
                    m_cmbPropName.Items.Add(col);
            }

            m_cmbPropName.DisplayMember = "Name";
        }

        /// <summary>
        /// Returns early with controls disabled when the table is missing or when ColumnName names
        /// a non-expression column.
        /// </summary>
        private void InitializeControls()
        {
            m_cmbType.Items.Clear();
            m_tvOperands.Nodes.Clear();

            m_expressionText.Text = string.Empty;

            if (!m_db.Tables.Contains(TableName))
            {
                EnableControls(false);
                return;
            }

            EnableControls(true);

            PnPTable table = m_db.Tables[TableName];

            foreach (string tname in s_tnames)
            {
                m_cmbType.Items.Add(tname);
            }

            // Update property data type and expression if it is for existing properties
            if (!string.IsNullOrEmpty(ColumnName))
            {
                // An existing column loads its expression, locks the type combo and sets
                // m_bNewProp to false. A name not in the table becomes a new property with the
                // type defaulting to String.
                if (table.AllColumns.Contains(ColumnName))
                {
                    PnPColumn col = table.AllColumns[ColumnName];
                    if (!col.IsExpression)
                    {
                        EnableControls(false);
                        return;
                    }

                    Type ptype = col.ColumnType;

                    m_expressionText.Text = col.Expression;
                    m_cmbType.SelectedItem = ptype.Name;
                    m_cmbType.Enabled = false;
                    m_bNewProp = false;
                }
                else
                {
                    // New calculated property
                    m_cmbType.SelectedItem  = typeof(string).Name;
                    m_expressionText.Text   = string.Empty;
                    m_cmbType.Enabled       = true;
                    m_bNewProp              = true;
                }
            }

            TreeNode propertiesNode = new TreeNode("Properties");
            propertiesNode.Name = "Properties";
            m_tvOperands.Nodes.Add(propertiesNode);

            // Lists every column in AllColumns except the one being edited, matched with
            // CompareIdentifiers. Each node's Tag holds the help text that AfterSelect shows.
            foreach (PnPColumn col in table.AllColumns)
            {
                if (PnPDatabase.CompareIdentifiers(col.Name, ColumnName) == 0)
                    continue;  // Exclude current property

                TreeNode colNode = new TreeNode(string.Format("{0}", col.Name));
                colNode.Name = col.Name;
                colNode.Tag = DescriptionForProperty(col);
                propertiesNode.Nodes.Add(colNode);
            }

            // The node names must match s_funcNames for DescriptionForFunction to find their text.
            // An unmatched name gives an empty Tag and blank help.
            TreeNode functionsNode = new TreeNode("Functions");
            functionsNode.Name = "Functions";
            m_tvOperands.Nodes.Add(functionsNode);

            TreeNode funcNode = functionsNode.Nodes.Add("Substring");
            funcNode.Name = "Substring";
            funcNode.Tag = DescriptionForFunction(funcNode.Name);

            funcNode = functionsNode.Nodes.Add("ToUpper");
            funcNode.Name = "ToUpper";
            funcNode.Tag = DescriptionForFunction(funcNode.Name);

            funcNode = functionsNode.Nodes.Add("ToLower");
            funcNode.Name = "ToLower";
            funcNode.Tag = DescriptionForFunction(funcNode.Name);

            funcNode = functionsNode.Nodes.Add("ToString");
            funcNode.Name = "ToString";
            funcNode.Tag = DescriptionForFunction(funcNode.Name);

            funcNode = functionsNode.Nodes.Add("ToNumber");
            funcNode.Name = "ToNumber";
            funcNode.Tag = DescriptionForFunction(funcNode.Name);

            // A freshly loaded state counts as unmodified, so Apply for an existing property stays
            // disabled until the text differs.
            m_bModified = false;
            UpdateApplyDeleteButtonState();
        }

        /// <summary>
        /// Toggles all editing controls together. UpdateApplyDeleteButtonState later narrows Apply
        /// and Delete again when InitializeControls completes.
        /// </summary>
        private void EnableControls(bool bstat)
        {
            m_expressionText.Enabled = bstat;
            m_tvOperands.Enabled     = bstat;
            m_cmbPropName.Enabled    = bstat;
            m_btnAppy.Enabled        = bstat;
            m_btnDelete.Enabled      = bstat;
            m_cmbType.Enabled        = bstat;
            m_btnPlus.Enabled        = bstat;
            m_btnMinus.Enabled       = bstat;
            m_btnMultiply.Enabled    = bstat;
            m_btnDivide.Enabled      = bstat;
            m_btnConcat.Enabled      = bstat;
            m_btnOpenParen.Enabled   = bstat;
            m_btnCloseParen.Enabled  = bstat;
        }

        /// <summary>
        /// Replaces the current selection with txt, or inserts at the caret when the selection
        /// length is 0, then puts the caret just after txt. Example: with text "A B", caret at 1
        /// and txt " + ", the result is "A +  B" with the caret at 4.
        /// </summary>
        private void InsertText(string txt)
        {
            string expr     = m_expressionText.Text;

            int selStart    = m_expressionText.SelectionStart;
            int selLength   = m_expressionText.SelectionLength;

            StringBuilder sb = new StringBuilder(expr.Substring(0, selStart));
            sb.Append(txt);
            sb.Append( expr.Substring(selStart + selLength));

            // Setting Text resets the caret, so the caret is restored afterwards. Focus hands
            // keyboard input back to the box after a button click.
            m_expressionText.Text = sb.ToString();
            m_expressionText.SelectionStart = selStart + txt.Length;
            m_expressionText.Focus();
        }

        /// <summary>
        /// Builds multi-line help text: name, type name, the IsExpression flag and, for expression
        /// columns, the expression itself. A null column returns empty, which AfterSelect shows as
        /// blank help.
        /// </summary>
        private string DescriptionForProperty(PnPColumn col)
        {
            if (col == null)
                return string.Empty;

            string prop_name = string.Format("Property Name: {0}\n", col.Name);
            string prop_type = string.Format("Property Type: {0}\n", col.ColumnType.Name);
            string expression = string.Format("Is Expression: {0}\n", col.IsExpression.ToString());
            if (col.IsExpression)
            {
                expression += string.Format("Expression: {0}", col.Expression);
            }

            return prop_name + prop_type + expression;
        }

        /// <summary>
        /// Does a linear ordinal search of s_funcNames and returns the syntax followed by the
        /// description. Returns empty when funcName is null, empty or not found.
        /// </summary>
        private string DescriptionForFunction(string funcName)
        {
            if (string.IsNullOrEmpty(funcName))
                return string.Empty;

            int index = -1;

            for (int ix = 0; ix < s_funcNames.Length; ix++)
            {
                if (s_funcNames[ix] == funcName)
                {
                    index = ix;
                    break;
                }
            }

            string description = string.Empty;

            if (index != -1)
            {
                description = s_funcSyntax[index] + s_funcDesc[index];
            }
            return description;
        }

        /// <summary>
        /// Delete is enabled whenever the name combo has text. Apply also needs non-empty
        /// expression text and either a new property or a modified existing one.
        /// </summary>
        private void UpdateApplyDeleteButtonState()
        {
            bool applyEnabled  = false;
            bool deleteEnabled = false;

            if (!string.IsNullOrEmpty(m_cmbPropName.Text))
            {
                deleteEnabled = true;

                if (!string.IsNullOrEmpty(m_expressionText.Text))
                {
                    applyEnabled = m_bNewProp || m_bModified;
                }
            }

            m_btnAppy.Enabled = applyEnabled;
            m_btnDelete.Enabled = deleteEnabled;
        }

        /// <summary>
        /// Both strings are trimmed, so differences only in leading or trailing whitespace do not
        /// count, and an empty box never counts as a change. Returns false when no PnPColumn is
        /// selected.
        /// </summary>
        private bool IsCurrentExpressionModified()
        {
            PnPColumn col = m_cmbPropName.SelectedItem as PnPColumn;

            if (col != null)
            {
                string colExp = col.Expression.Trim();
                string exp = m_expressionText.Text.Trim();

                if (!string.IsNullOrEmpty(exp) && colExp != exp)
                    return true;
            }
            return false;
        }
        

        #region Event Handlers

        /// <summary>
        /// Operator buttons insert their token padded with spaces, while the parenthesis buttons
        /// insert bare characters.
        /// </summary>
        private void m_btnPlus_Click(object sender, EventArgs e)
        {
            InsertText(" + ");
        }

        private void m_btnMinus_Click(object sender, EventArgs e)
        {
            InsertText(" - ");
        }

        private void m_btnMultiply_Click(object sender, EventArgs e)
        {
            InsertText(" * ");
        }

        private void m_btnDivide_Click(object sender, EventArgs e)
        {
            InsertText(" / ");
        }

        private void m_btnConcat_Click(object sender, EventArgs e)
        {
            InsertText(" || ");
        }

        private void m_btnOpenParen_Click(object sender, EventArgs e)
        {
            InsertText("(");
        }

        private void m_btnCloseParen_Click(object sender, EventArgs e)
        {
            InsertText(")");
        }

        /// <summary>
        /// Re-selects the same range when focus leaves, keeping SelectionStart and SelectionLength
        /// in place for the next InsertText call from a button or the tree.
        /// </summary>
        private void m_expressionText_Leave(object sender, EventArgs e)
        {
            m_expressionText.Select(m_expressionText.SelectionStart, m_expressionText.SelectionLength);
        }

        /// <summary>
        /// For an existing property, the text is compared on each edit until a difference is found.
        /// For a new property m_bNewProp alone enables Apply.
        /// </summary>
        private void m_expressionText_TextChanged(object sender, EventArgs e)
        {
            if (!m_bNewProp && !m_bModified)
            {
                m_bModified = IsCurrentExpressionModified();
            }

            UpdateApplyDeleteButtonState();
        }

        /// <summary>
        /// Rebuilds the name combo and selects the entry matching ColumnName. That selection raises
        /// SelectedIndexChanged, which sets m_colname and calls InitializeControls, so the method
        /// returns there. InitializeControls is called directly only when no expression column
        /// matches.
        /// </summary>
        private void ExpressionBuilderControl_Load(object sender, EventArgs e)
        {
            InitializePropertyNamesCombo();
            m_cmbPropName.SelectedText = this.ColumnName;
            foreach (PnPColumn col in m_cmbPropName.Items)
            {
                if (PnPDatabase.CompareIdentifiers(col.Name, ColumnName) == 0)
                {
                    m_cmbPropName.SelectedItem = col;
                    return;
                }
            }
            InitializeControls();
        }

        /// <summary>
        /// Root nodes carry no Tag, so selecting one clears the help label.
        /// </summary>
        private void m_tvOperands_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string description = e.Node.Tag as string;
            if (string.IsNullOrEmpty(description))
            {
                m_textHelp.Text = string.Empty;
                return;
            }

            m_textHelp.Text = description;
        }

        /// <summary>
        /// Only child nodes insert text, because root nodes have no parent. A property name
        /// containing a space is quoted, so Line Number becomes "Line Number". A function inserts
        /// as Name(), and InsertText leaves the caret after the closing parenthesis.
        /// </summary>
        private void m_tvOperands_DoubleClick(object sender, EventArgs e)
        {
            TreeNode node = m_tvOperands.SelectedNode;
            if (node == null)
                return;

            TreeNode pnode = node.Parent;
            if (pnode == null)
                return;

            if ( string.Compare(pnode.Name, "Properties", StringComparison.Ordinal) == 0)
            {
                string name = node.Name.Contains(" ") ? "\"" + node.Name + "\"" : node.Name;
                InsertText(name);
                return;
            }

            if ( string.Compare(pnode.Name, "Functions", StringComparison.Ordinal) == 0 )
            {
                InsertText(node.Name + "()");
            }
        }

        /// <summary>
        /// Clearing the selected node on leave means a later click on the same node raises
        /// AfterSelect again and refreshes the help.
        /// </summary>
        private void m_tvOperands_Leave(object sender, EventArgs e)
        {
            m_tvOperands.SelectedNode = null;

            if (!string.IsNullOrEmpty(m_textHelp.Text))
                m_textHelp.Text = string.Empty;
        }

        /// <summary>
        /// Does nothing when the table is missing or no name is given. The text is parsed first,
        /// and a PnPExpressionException shows its reported position and stops before the table is
        /// touched.
        /// </summary>
        private void m_btnAppy_Click(object sender, EventArgs e)
        {
            if (!m_db.Tables.Contains(TableName) )
                return;

            PnPTable table = m_db.Tables[TableName];

            if (string.IsNullOrEmpty(m_cmbPropName.Text))
                return;

            try
            {
                PnPQryParser parser = new PnPQryParser();

                parser.ParseExpression(m_expressionText.Text);
            }
            catch (Autodesk.ProcessPower.DataObjects.Expression.PnPExpressionException exc)
            {
                MessageBox.Show(string.Format("Expression is unvalid. Error detected close to position {0}",
                    exc.SyntaxErrorPosition));
                return;
            }

            // The new-property path finds the Type at the matching s_tnames index. String columns
            // get size 255 and other types get -1. Selecting the added column raises
            // SelectedIndexChanged, which reloads the editor for it as an existing property.
            if ( m_bNewProp )
            {
                try
                {
                    // Create new compute property
                    string   strType = m_cmbType.SelectedItem as string;
                    if (strType == null)
                        return;

                    Type valueType = null;

                    for (int ix = 0; ix < s_tnames.Length; ix++)
                    {
                        if (string.Compare(s_tnames[ix], strType, StringComparison.Ordinal) == 0)
                        {
                            valueType = s_type[ix];
                            break;
                        }
                    }

                    if (strType == null)
                        return;

                    int typeSize = -1;
                    if (valueType == typeof(string))
                    {
                        typeSize = 255;
                    }

                    PnPColumn col = new PnPColumn(m_cmbPropName.Text,
                        valueType, typeSize,
                        m_expressionText.Text);

                    table.Columns.Add(col);
                    m_cmbPropName.Items.Add(col);
                    m_cmbPropName.SelectedItem = col;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
            else
            {
                // The existing-property path assigns the text to the column named by ColumnName,
                // and any exception the table throws is shown in a message box.
                try
                {
                    // Update expression of the existing calculated property
                    table.Columns[ColumnName].Expression = m_expressionText.Text;
                }
                catch(Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }

            // Clearing the flag disables Apply until the next edit changes the text again.
            m_bModified = false;
            UpdateApplyDeleteButtonState();
        }

        /// <summary>
        /// An existing property's column is removed from the table, while a never-applied new one
        /// has nothing to remove. In both cases m_colname is cleared, the combo is rebuilt and its
        /// first entry is selected if there is one, which reloads the editor through
        /// SelectedIndexChanged.
        /// </summary>
        private void m_btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (!m_bNewProp)
                {
                    // Remove existing calculated property when it is deleted
                    if (!m_db.Tables.Contains(TableName))
                        return;

                    m_db.Tables[TableName].Columns.Remove(ColumnName);
                }

                m_colname = string.Empty;
                InitializePropertyNamesCombo();

                m_cmbPropName.Text = string.Empty;
                if (m_cmbPropName.Items.Count > 0)
                    m_cmbPropName.SelectedItem = m_cmbPropName.Items[0];

                m_bModified = false;
                UpdateApplyDeleteButtonState();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// The selected column becomes the edited one, and the editor is rebuilt for it. A null
        /// selection leaves m_colname empty.
        /// </summary>
        private void m_cmbPropName_SelectedIndexChanged(object sender, EventArgs e)
        {
            PnPColumn col = m_cmbPropName.SelectedItem as PnPColumn;

            if (col == null)
            {
                m_colname = string.Empty;
            }
            else
            {
                m_colname = col.Name;
            }
            m_bModified = false;
            InitializeControls();
        }

        /// <summary>
        /// Runs after focus leaves the combo and takes the typed text as ColumnName.
        /// InitializeControls sets up a name not found in the table as a new property.
        /// </summary>
        private void m_cmbPropName_Validated(object sender, EventArgs e)
        {
            m_colname = m_cmbPropName.Text;
            InitializeControls();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, positions and wires the child controls. HideSelection false keeps the
        /// expression selection visible while buttons are clicked. The type combo is DropDownList,
        /// so only the listed names can be chosen, while the name combo also accepts typed text.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_expressionText = new TextBox();
            this.m_btnPlus = new Button();
            this.m_btnMinus = new Button();
            this.m_btnMultiply = new Button();
            this.m_btnDivide = new Button();
            this.m_btnConcat = new Button();
            this.m_tvOperands = new TreeView();
            this.m_textHelp = new Label();
            this.label1 = new Label();
            this.m_btnAppy = new Button();
            this.m_btnDelete = new Button();
            this.m_btnOpenParen = new Button();
            this.m_btnCloseParen = new Button();
            this.m_cmbType = new ComboBox();
            this.m_cmbPropName = new ComboBox();
            this.SuspendLayout();
            // 
            // m_expressionText
            // 
            this.m_expressionText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.m_expressionText.HideSelection = false;
            this.m_expressionText.Location = new Point(11, 43);
            this.m_expressionText.Multiline = true;
            this.m_expressionText.Name = "m_expressionText";
            this.m_expressionText.Size = new Size(557, 45);
            this.m_expressionText.TabIndex = 0;
            this.m_expressionText.Leave += new EventHandler(this.m_expressionText_Leave);
            this.m_expressionText.TextChanged += new EventHandler(this.m_expressionText_TextChanged);
            // 
            // m_btnPlus
            // 
            this.m_btnPlus.Location = new Point(10, 94);
            this.m_btnPlus.Name = "m_btnPlus";
            this.m_btnPlus.Size = new Size(29, 23);
            this.m_btnPlus.TabIndex = 1;
            this.m_btnPlus.Text = "+";
            this.m_btnPlus.UseVisualStyleBackColor = true;
            this.m_btnPlus.Click += new EventHandler(this.m_btnPlus_Click);
            // 
            // m_btnMinus
            // 
            this.m_btnMinus.Location = new Point(45, 94);
            this.m_btnMinus.Name = "m_btnMinus";
            this.m_btnMinus.Size = new Size(29, 23);
            this.m_btnMinus.TabIndex = 2;
            this.m_btnMinus.Text = "-";
            this.m_btnMinus.UseVisualStyleBackColor = true;
            this.m_btnMinus.Click += new EventHandler(this.m_btnMinus_Click);
            // 
            // m_btnMultiply
            // 
            this.m_btnMultiply.Location = new Point(80, 94);
            this.m_btnMultiply.Name = "m_btnMultiply";
            this.m_btnMultiply.Size = new Size(29, 23);
            this.m_btnMultiply.TabIndex = 3;
            this.m_btnMultiply.Text = "*";
            this.m_btnMultiply.UseVisualStyleBackColor = true;
            this.m_btnMultiply.Click += new EventHandler(this.m_btnMultiply_Click);
            // 
            // m_btnDivide
            // 
            this.m_btnDivide.Location = new Point(115, 94);
            this.m_btnDivide.Name = "m_btnDivide";
            this.m_btnDivide.Size = new Size(29, 23);
            this.m_btnDivide.TabIndex = 4;
            this.m_btnDivide.Text = "/";
            this.m_btnDivide.UseVisualStyleBackColor = true;
            this.m_btnDivide.Click += new EventHandler(this.m_btnDivide_Click);
            // 
            // m_btnConcat
            // 
            this.m_btnConcat.Location = new Point(150, 94);
            this.m_btnConcat.Name = "m_btnConcat";
            this.m_btnConcat.Size = new Size(29, 23);
            this.m_btnConcat.TabIndex = 5;
            this.m_btnConcat.Text = "||";
            this.m_btnConcat.UseVisualStyleBackColor = true;
            this.m_btnConcat.Click += new EventHandler(this.m_btnConcat_Click);
            // 
            // m_tvOperands
            // 
            this.m_tvOperands.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.m_tvOperands.Location = new Point(11, 127);
            this.m_tvOperands.Name = "m_tvOperands";
            this.m_tvOperands.Size = new Size(177, 232);
            this.m_tvOperands.TabIndex = 6;
            this.m_tvOperands.DoubleClick += new EventHandler(this.m_tvOperands_DoubleClick);
            this.m_tvOperands.AfterSelect += new TreeViewEventHandler(this.m_tvOperands_AfterSelect);
            this.m_tvOperands.Leave += new EventHandler(this.m_tvOperands_Leave);
            // 
            // m_textHelp
            // 
            this.m_textHelp.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right)));
            this.m_textHelp.BorderStyle = BorderStyle.FixedSingle;
            this.m_textHelp.Location = new Point(208, 127);
            this.m_textHelp.Name = "m_textHelp";
            this.m_textHelp.Size = new Size(368, 228);
            this.m_textHelp.TabIndex = 7;
            this.m_textHelp.Text = "<Description text for expression item>";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(105, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "Property name:";
            // 
            // m_btnAppy
            // 
            this.m_btnAppy.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_btnAppy.Location = new Point(501, 368);
            this.m_btnAppy.Name = "m_btnAppy";
            this.m_btnAppy.Size = new Size(75, 23);
            this.m_btnAppy.TabIndex = 10;
            this.m_btnAppy.Text = "Apply";
            this.m_btnAppy.UseVisualStyleBackColor = true;
            this.m_btnAppy.Click += new EventHandler(this.m_btnAppy_Click);
            // 
            // m_btnDelete
            // 
            this.m_btnDelete.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_btnDelete.Location = new Point(404, 368);
            this.m_btnDelete.Name = "m_btnDelete";
            this.m_btnDelete.Size = new Size(75, 23);
            this.m_btnDelete.TabIndex = 11;
            this.m_btnDelete.Text = "Delete";
            this.m_btnDelete.UseVisualStyleBackColor = true;
            this.m_btnDelete.Click += new EventHandler(this.m_btnDelete_Click);
            // 
            // m_btnOpenParen
            // 
            this.m_btnOpenParen.Location = new Point(185, 94);
            this.m_btnOpenParen.Name = "m_btnOpenParen";
            this.m_btnOpenParen.Size = new Size(29, 23);
            this.m_btnOpenParen.TabIndex = 12;
            this.m_btnOpenParen.Text = "(";
            this.m_btnOpenParen.UseVisualStyleBackColor = true;
            this.m_btnOpenParen.Click += new EventHandler(this.m_btnOpenParen_Click);
            // 
            // m_btnCloseParen
            // 
            this.m_btnCloseParen.Location = new Point(220, 94);
            this.m_btnCloseParen.Name = "m_btnCloseParen";
            this.m_btnCloseParen.Size = new Size(29, 23);
            this.m_btnCloseParen.TabIndex = 13;
            this.m_btnCloseParen.Text = ")";
            this.m_btnCloseParen.UseVisualStyleBackColor = true;
            this.m_btnCloseParen.Click += new EventHandler(this.m_btnCloseParen_Click);
            // 
            // m_cmbType
            // 
            this.m_cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cmbType.FormattingEnabled = true;
            this.m_cmbType.Location = new Point(310, 11);
            this.m_cmbType.Name = "m_cmbType";
            this.m_cmbType.Size = new Size(121, 24);
            this.m_cmbType.TabIndex = 14;
            // 
            // m_cmbPropName
            // 
            this.m_cmbPropName.FormattingEnabled = true;
            this.m_cmbPropName.Location = new Point(119, 11);
            this.m_cmbPropName.Name = "m_cmbPropName";
            this.m_cmbPropName.Size = new Size(185, 24);
            this.m_cmbPropName.TabIndex = 15;
            this.m_cmbPropName.SelectedIndexChanged += new EventHandler(this.m_cmbPropName_SelectedIndexChanged);
            this.m_cmbPropName.Validated += new EventHandler(this.m_cmbPropName_Validated);
            // 
            // ExpressionBuilderControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_cmbPropName);
            this.Controls.Add(this.m_cmbType);
            this.Controls.Add(this.m_btnCloseParen);
            this.Controls.Add(this.m_btnOpenParen);
            this.Controls.Add(this.m_btnDelete);
            this.Controls.Add(this.m_btnAppy);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_textHelp);
            this.Controls.Add(this.m_tvOperands);
            this.Controls.Add(this.m_btnConcat);
            this.Controls.Add(this.m_btnDivide);
            this.Controls.Add(this.m_btnMultiply);
            this.Controls.Add(this.m_btnMinus);
            this.Controls.Add(this.m_btnPlus);
            this.Controls.Add(this.m_expressionText);
            this.Name = "ExpressionBuilderControl";
            this.Size = new Size(589, 409);
            this.Load += new EventHandler(this.ExpressionBuilderControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
