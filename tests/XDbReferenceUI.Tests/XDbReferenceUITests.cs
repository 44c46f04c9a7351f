/*
 * Drives the external-reference user interface (the reference dialog, class mapping editor, data
 * source list and expression builder), the query parser and the reload helpers against the piping
 * part of a freshly made plant. Controls are reached by their private field names through Field
 * and used as a user would: buttons clicked, boxes set, grid rows added, with Application.DoEvents
 * letting queued events run. A timer closes any message box the controls show and keeps its text
 * in m_messages, so a test can check messages after its form is gone. Each test adds to m_db the
 * data sources it needs; Dispose stops the timer, closes the project and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataObjects.Expression;
using Autodesk.ProcessPower.PnPDataManager;
using Microsoft.Data.Sqlite;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using XDbReferenceUI;
using Xunit;

namespace XDbReferenceUI.Tests
{
    public class XDbReferenceUITests : IDisposable
    {
        /// <summary>
        /// This one folder holds the plant, the roaming root, the outside SQLite file and any
        /// definition file a test writes.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "xdbui-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The message-box texts read by the timer, in the order the boxes were closed.
        /// </summary>
        private readonly List<string> m_messages = new List<string>();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and only while messages are pumped,
        /// as by DoEvents or a message box's own loop; it checks every 50 ms.
        /// </summary>
        private readonly Timer m_messageCloser = new Timer { Interval = 50 };
        private readonly Project m_part;
        private readonly PnPDatabase m_db;

        public XDbReferenceUITests()
        {
            // The roaming root is set before the project is opened.
            HostApplicationServices.Current.RoamableRootFolder = Path.Combine(m_folder, "Roaming");
            PlantApplication.OpenProject(PipingPlant.Create(m_folder));
            // The part named Piping is the only part PipingPlant.Create makes.
            m_part = PlantApplication.CurrentProject.ProjectParts["Piping"];
            m_db = m_part.DataLinksManager.GetPnPDatabase();

            // Message boxes the controls show are read and closed (they would wait for a user).
            m_messageCloser.Tick += (sender, e) =>
            {
                // ToList takes a copy first, because closing a form changes Application.OpenForms
                // during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (form.GetType().Name == "MessageBoxForm")   // Mono's message box window
                    {
                        // The text is read from the window's private field before it closes; Field
                        // gives null when no such field exists.
                        m_messages.Add(Field<string>(form, "msgbox_text"));
                        form.Close();
                    }
            };
            m_messageCloser.Start();
        }

        public void Dispose()
        {
            m_messageCloser.Stop();
            PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Only instance fields declared on the owner's runtime type are found, since private
        /// fields of a base class are not returned by this lookup; a missing field gives
        /// default(T), and a field of another type makes the cast throw.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return field == null ? default(T) : (T)field.GetValue(owner);
        }

        [Fact]
        public void ClassMappingEditor_AddsVirtualExtensionToClass()
        {
            // The data source is added before the dialog is made; the referencing editor selects
            // it by name further down.
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Vendors")
            {
                ConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,1;Initial Catalog=Vendors;Connect Timeout=1"
            });
            using (XDbReferenceDialog form = new XDbReferenceDialog(m_db, false))   // as the host opens it
            {
                XDbReferenceManagerControl manager = Field<XDbReferenceManagerControl>(form, "m_xDbReferenceManagerControl");
                form.Show();
                // DoEvents lets the shown form finish loading before its tab is switched.
                Application.DoEvents();
                Field<TabControl>(manager, "m_tabCtrlSelection").SelectedTab = Field<TabPage>(manager, "m_tabClasses");   // Property Mapping

                XDbClassView classView = Field<XDbClassView>(manager, "m_xDbClassView");
                Field<ToolStripButton>(classView, "m_tsBtnToggleShowWithExtension").PerformClick();   // show all classes
                classView.SelectedItem = "PnPDrawings";
                XDbExtension extension = Field<XDbExtension>(manager, "m_exteditor");
                // A new virtual extension is named after its class plus _Virtual_ and a counter,
                // so the first one on PnPDrawings is PnPDrawings_Virtual_1.
                Field<Button>(extension, "m_btnCreateVirtual").PerformClick();
                Assert.Equal("PnPDrawings_Virtual_1", Field<TextBox>(extension, "m_txtExtName").Text);

                XDbReferencing referencing = Field<XDbReferencing>(extension, "m_xDbReferencing");
                Field<ComboBox>(referencing, "m_comboBoxDataSource").SelectedItem = "Vendors";
                Field<ComboBox>(referencing, "m_comboBoxReferencedTable").Text = "Pumps";
                // Each key row pairs a local column with an outside column: here Dwg Name on
                // PnPDrawings with Drawing on Pumps, as the checks on ForeignKey and PrimaryKey
                // confirm.
                DataTable keys = Field<DataTable>(referencing, "m_dtab");
                keys.Rows.Add("Dwg Name", "Drawing");
                Button apply = Field<Button>(extension, "m_btnApply");
                Assert.False(apply.Enabled);   // no column mapped yet

                DataTable columns = Field<DataTable>(extension, "m_colmap");
                // A column row pairs the local property Vendor with the outside column VendorName.
                columns.Rows.Add("Vendor", "VendorName");
                Field<CheckBox>(extension, "m_chkUse").Checked = true;
                // With a key row and a complete column row in place, Apply is enabled.
                Assert.True(apply.Enabled);
                apply.PerformClick();
                Application.DoEvents();
            }

            // The reference outlives the disposed dialog because it was stored in the part
            // database's reference manager.
            PnPXDbReference added = m_db.XDbReferenceManager.References["PnPDrawings_Virtual_1"];
            Assert.True(added.IsExtension);
            Assert.Equal(new[] { "Dwg Name" }, Enumerable.Cast<string>(added.Referencing.ForeignKey));
            Assert.Equal("Vendors", added.Referenced.DatasourceName);
            Assert.Equal("Pumps", added.Referenced.TableName);
            Assert.Equal(new[] { "Drawing" }, Enumerable.Cast<string>(added.Referenced.PrimaryKey));
            Assert.Equal("VendorName", added.ColumnMap[0].ExternalColumn);

            // the definition file keeps it
            string edf = Path.Combine(m_folder, "Piping.edf");
            // Writing and reading back the definition file checks that the column map and primary
            // key survive a round trip.
            m_db.XDbReferenceManager.ToXmlFile(edf);
            PnPXDbReference read = PnPXDbReferenceManager.FromXmlFile(edf).References[added.Name];
            Assert.Equal("Vendor", read.ColumnMap[0].LocalColumn);
            Assert.Equal("Drawing", read.Referenced.PrimaryKey[0]);
        }

        // Opens the dialog's class mapping on PnPDrawings and starts a reference (the given button) keyed on a table of Vendors.
        private static XDbExtension NewReferenceToVendors(XDbReferenceDialog form, string button, string table, out XDbReferencing referencing)
        {
            XDbReferenceManagerControl manager = Field<XDbReferenceManagerControl>(form, "m_xDbReferenceManagerControl");
            form.Show();
            Application.DoEvents();
            Field<TabControl>(manager, "m_tabCtrlSelection").SelectedTab = Field<TabPage>(manager, "m_tabClasses");
            XDbClassView classView = Field<XDbClassView>(manager, "m_xDbClassView");
            Field<ToolStripButton>(classView, "m_tsBtnToggleShowWithExtension").PerformClick();
            classView.SelectedItem = "PnPDrawings";
            XDbExtension extension = Field<XDbExtension>(manager, "m_exteditor");
            // The button picks what is made: m_btnCreateVirtual starts a new virtual extension,
            // m_btnCreateSource a mapping onto existing properties.
            Field<Button>(extension, button).PerformClick();
            referencing = Field<XDbReferencing>(extension, "m_xDbReferencing");
            Field<ComboBox>(referencing, "m_comboBoxDataSource").SelectedItem = "Vendors";
            Field<ComboBox>(referencing, "m_comboBoxReferencedTable").Text = table;
            Field<DataTable>(referencing, "m_dtab").Rows.Add("Dwg Name", "Drawing");
            return extension;
        }

        [Fact]
        public void ClassMappingEditor_DropsTheColumnMapWhenTheOutsideTableChanges()
        {
            // Two data sources, so the reference can be moved from Vendors to Catalog later.
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Vendors") { ConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,1;Connect Timeout=1" });
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Catalog") { ConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,1;Connect Timeout=1" });
            using (XDbReferenceDialog form = new XDbReferenceDialog(m_db, false))
            {
                XDbExtension extension = NewReferenceToVendors(form, "m_btnCreateVirtual", "Pumps", out XDbReferencing referencing);
                Field<DataTable>(extension, "m_colmap").Rows.Add("Vendor", "VendorName");
                Button apply = Field<Button>(extension, "m_btnApply");
                apply.PerformClick();
                Application.DoEvents();
                Assert.Single(Field<DataTable>(extension, "m_colmap").Rows);   // the stored reference is shown again

                // the reference now reads another outside table: its old column map goes with the old table
                Field<ComboBox>(referencing, "m_comboBoxDataSource").SelectedItem = "Catalog";
                Field<ComboBox>(referencing, "m_comboBoxReferencedTable").Text = "Motors";
                Field<DataTable>(referencing, "m_dtab").Rows.Add("Dwg Name", "Drawing");
                Assert.False(apply.Enabled);   // no column of Motors mapped yet
                // PerformClick does nothing on a disabled button, so the stored reference keeps
                // Pumps and its VendorName mapping.
                apply.PerformClick();
                Application.DoEvents();
            }
            PnPXDbReference stored = m_db.XDbReferenceManager.References["PnPDrawings_Virtual_1"];
            Assert.Equal("Pumps", stored.Referenced.TableName);
            Assert.Equal("VendorName", stored.ColumnMap[0].ExternalColumn);
        }

        [Fact]
        public void ClassMappingEditor_KeepsApplyOffWhileAMappedRowIsIncomplete()
        {
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Vendors") { ConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,1;Connect Timeout=1" });
            using (XDbReferenceDialog form = new XDbReferenceDialog(m_db, false))
            {
                // The referencing editor is not needed here, so it is discarded.
                XDbExtension extension = NewReferenceToVendors(form, "m_btnCreateVirtual", "Pumps", out _);
                DataTable columns = Field<DataTable>(extension, "m_colmap");
                // Three complete rows, each pairing a local property with an outside column.
                columns.Rows.Add("Vendor", "VendorName");
                columns.Rows.Add("Maker", "MakerName");
                columns.Rows.Add("Size", "SizeName");
                Button apply = Field<Button>(extension, "m_btnApply");
                Assert.True(apply.Enabled);

                // the second row's outside column is emptied: nothing can be applied until it is filled again
                columns.Rows[1][1] = DBNull.Value;
                Assert.False(apply.Enabled);
                Field<CheckBox>(extension, "m_chkUse").Checked = true;   // a later change leaves it off too
                Assert.False(apply.Enabled);
                // Apply is off, so this click stores nothing, as the check below confirms.
                apply.PerformClick();
                Application.DoEvents();
                Assert.False(m_db.XDbReferenceManager.References.Contains("PnPDrawings_Virtual_1"));

                // Filling the cell again makes every row complete; the next click stores all three
                // rows in their grid order.
                columns.Rows[1][1] = "MakerName";
                apply.PerformClick();
                Application.DoEvents();
            }
            PnPXDbReference stored = m_db.XDbReferenceManager.References["PnPDrawings_Virtual_1"];
            Assert.Equal(new[] { "VendorName", "MakerName", "SizeName" }, stored.ColumnMap.Select(entry => entry.ExternalColumn));
        }

        [Fact]
        public void SourceMapping_IsFilledByTheDataManagersRefreshAndReload()
        {
            // the outside data: an SQLite file reached through the OLE DB provider for ODBC drivers
            string outside = Path.Combine(m_folder, "Vendors.db");
            // The outside table Drawings has rows D1 and D2, each with a title.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + outside))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE Drawings (Drawing TEXT, Title TEXT); INSERT INTO Drawings VALUES ('D1', 'Pump skid'), ('D2', 'Tank farm')";
                command.ExecuteNonQuery();
            }
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Vendors")
            {
                ConnectionString = "Provider=MSDASQL.1;Persist Security Info=False;Extended Properties=\"Driver=SQLite3;Database=" + outside + "\""
            });
            PnPTable drawings = m_db.Tables["PnPDrawings"];   // Title: a drawing property of the project
            // D1 has a matching outside row and D3 has none, so after the fill D1 gets a title and
            // D3 keeps none; D2 has no local row to fill.
            foreach (string name in new[] { "D1", "D3" })
            {
                PnPRow row = drawings.NewRow();
                row["Dwg Name"] = name;
                drawings.Rows.Add(row);
            }
            // Committing the new rows here means the later HasChanges check sees only what the
            // refresh leaves behind.
            m_db.AcceptChanges();

            using (XDbReferenceDialog form = new XDbReferenceDialog(m_db, false))
            {
                XDbExtension extension = NewReferenceToVendors(form, "m_btnCreateSource", "Drawings", out _);   // map onto existing properties
                // Title is mapped onto the drawing property of the same name.
                Field<DataTable>(extension, "m_colmap").Rows.Add("Title", "Title");
                Field<Button>(extension, "m_btnApply").PerformClick();
                Application.DoEvents();
            }
            // Single also checks that exactly one reference was stored; a source mapping is not an
            // extension.
            PnPXDbReference reference = m_db.XDbReferenceManager.References.Single();
            Assert.False(reference.IsExtension);
            // An extension reference on the same table is added, so the refresh meets both kinds.
            m_db.XDbReferenceManager.References.Add(new PnPXDbReference("Vendor") { IsExtension = true, Referencing = { TableName = "PnPDrawings" } });

            // The Data Manager's Refresh (its frame's UpdateXDBReferences: extensions drop their cache, the others fill). The frame's constructor themes it with WPF
            // colours, which Mono lacks, so the frame is taken unconstructed with its project part set.
            PnPDataGridMainFrame frame = (PnPDataGridMainFrame)FormatterServices.GetUninitializedObject(typeof(PnPDataGridMainFrame));
            // The object was made without its constructor, so its finalizer is kept from running
            // on fields that were never set.
            GC.SuppressFinalize(frame);
            // The project part is the only state set on the frame.
            typeof(PnPDataGridMainFrame).GetField("m_ProjectPart", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(frame, m_part);
            Type dataManagerType = typeof(PnPDataGridMainFrame).Assembly.GetType("Autodesk.ProcessPower.PnPDataManager.InternalPnPDataManager");
            // The internal data manager is built through its non-public constructor, passing a
            // single null argument.
            object dataManager = Activator.CreateInstance(dataManagerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null);
            // The data manager is pointed back at the frame, linking the two before the refresh
            // runs.
            dataManagerType.GetProperty("MainFrame").SetValue(dataManager, frame);
            // The private refresh is called with the data manager and the table whose references
            // it should update.
            typeof(PnPDataGridMainFrame).GetMethod("UpdateXDBReferences", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frame, new[] { dataManager, "PnPDrawings" });

            // D1 matched Drawing D1 in the outside table and got its title.
            Assert.Equal("Pump skid", drawings.Select("[Dwg Name]='D1'").Single()["Title"]);
            Assert.Null(drawings.Select("[Dwg Name]='D3'").Single()["Title"]);
            Assert.False(m_db.HasChanges());   // the filled rows are saved

            // the tree's reload of that reference reads the outside table again
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + outside))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "UPDATE Drawings SET Title = 'Pump skid B' WHERE Drawing = 'D1'";
                command.ExecuteNonQuery();
            }
            // Only the source mapping is offered for reload on PnPDrawings; the Vendor extension
            // is not in the list.
            Assert.Equal(new[] { reference.Name }, XDbReferenceLoader.GetReloadRefNames((PnPDataManager)dataManager, "PnPDrawings"));
            XDbReferenceLoader.ReloadXDbReference((PnPDataManager)dataManager, "PnPDrawings", reference.Name);
            // The reload read the changed outside row, so D1 now shows the new title.
            Assert.Equal("Pump skid B", drawings.Select("[Dwg Name]='D1'").Single()["Title"]);
        }

        [Fact]
        public void DataSourceList_DeletesSelectedDatasource()
        {
            // Two data sources, so that after one is deleted the list still has an item to select.
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Vendors") { ConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,1" });
            m_db.XDbReferenceManager.Datasources.Add(new PnPXDbDatasource("Catalog") { ConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,1" });
            using (Form form = new Form())
            {
                XDbReferenceManagerControl manager = new XDbReferenceManagerControl();
                form.Controls.Add(manager);
                // The control is hosted in a plain form and initialized with the part directly,
                // without the dialog.
                manager.Initialize(m_part, false);
                form.Show();
                TabControl tabs = Field<TabControl>(manager, "m_tabCtrlSelection");
                tabs.SelectedTab = Field<TabPage>(manager, "m_tabDataSources");
                Application.DoEvents();

                XDbDataSources list = Field<XDbDataSources>(manager, "m_xDbDataSources");
                list.SelectedItem = "Vendors";
                // The delete button's field name is used exactly as the control declares it.
                Field<Button>(list, "m_btmDelete").PerformClick();
                Application.DoEvents();
                // After the delete the list selects the remaining data source.
                Assert.Equal("Catalog", list.SelectedItem);
            }
            Assert.Equal(new[] { "Catalog" }, Enumerable.Select(m_db.XDbReferenceManager.Datasources, d => d.Name));
        }

        [Fact]
        public void ExpressionBuilder_AddsComputedPropertyAndRejectsBadFormula()
        {
            using (Form form = new Form())
            {
                ExpressionBuilderControl builder = new ExpressionBuilderControl();
                form.Controls.Add(builder);
                // The builder is opened on PnPDrawings for a property named Label that does not
                // yet exist.
                builder.Initalize(m_db, "PnPDrawings", "Label");
                form.Show();
                Application.DoEvents();

                // the name typed into the property box is taken when the box is left
                TextBox expression = Field<TextBox>(builder, "m_expressionText");
                // Focus moves to the name box and then away from it, so its leave handling takes
                // Label before the formula is applied.
                Field<ComboBox>(builder, "m_cmbPropName").Focus();
                expression.Focus();
                Application.DoEvents();
                // "Dwg Name" in double quotes names a column, single quotes make text, and the
                // nested calls and arithmetic must all parse.
                expression.Text = "ToUpper(\"Dwg Name\") || ' rev ' || ToString(2 * (1 + 3))";
                Field<Button>(builder, "m_btnAppy").PerformClick();
                Application.DoEvents();
                PnPColumn title = m_db.Tables["PnPDrawings"].Columns["Label"];
                Assert.True(title.IsExpression);
                // The property's type comes out as string, the result of the || joins.
                Assert.Equal(typeof(string), title.ColumnType);

                // This unfinished formula is rejected, and the property keeps its earlier formula,
                // as the check below shows.
                expression.Text = "ToUpper(\"Dwg Name\" ||";
                Field<Button>(builder, "m_btnAppy").PerformClick();
                Application.DoEvents();
                Assert.Equal("ToUpper(\"Dwg Name\") || ' rev ' || ToString(2 * (1 + 3))", title.Expression);
            }
            // The error message box was shown during the click; the timer read and closed it, so
            // its text can still be checked here.
            Assert.Contains(m_messages, m => m.Contains("Expression is unvalid. Error detected close to position 21"));
        }

        [Fact]
        public void ExpressionBuilder_OpensAnExistingComputedPropertyWithItsFormula()
        {
            // A computed property with its formula already exists before the builder opens.
            m_db.Tables["PnPDrawings"].Columns.Add(new PnPColumn("Label", typeof(string), 255, "ToUpper(\"Dwg Name\")"));
            using (Form form = new Form())
            {
                ExpressionBuilderControl builder = new ExpressionBuilderControl();
                form.Controls.Add(builder);
                builder.Initalize(m_db, "PnPDrawings", "Label");
                form.Show();
                Application.DoEvents();

                Assert.Equal("ToUpper(\"Dwg Name\")", Field<TextBox>(builder, "m_expressionText").Text);
                // The builder selects the opened property in its name box, and the formula box
                // shows its formula.
                Assert.Equal("Label", (Field<ComboBox>(builder, "m_cmbPropName").SelectedItem as PnPColumn)?.Name);
            }
        }

        [Fact]
        public void QueryParser_ReportsWhereAnExpressionBreaks()
        {
            PnPQryParser parser = new PnPQryParser();
            // Two quotes inside a text literal stand for one quote, so 'it''s' is valid.
            parser.ParseExpression("Substring(\"Line Number\", 1, 3) || '-' || 'it''s'");
            // Unary minus, a decimal number and a function call on a column all parse.
            parser.ParseExpression("-(Weight * 2.5) / ToNumber(Size)");
            // The expected position is the zero-based index where parsing fails: "A +" fails at 3,
            // the end of the text; "F(1,)" at 4, the closing parenthesis; "(A" at 2, the end; "A
            // B" at 2, the B; and "", "'abc" and "1.2.3" at 0.
            foreach (var bad in new[] { Tuple.Create("", 0), Tuple.Create("A +", 3), Tuple.Create("'abc", 0), Tuple.Create("F(1,)", 4),
                                        Tuple.Create("(A", 2), Tuple.Create("A B", 2), Tuple.Create("1.2.3", 0) })
                Assert.Equal(bad.Item2, Assert.Throws<PnPExpressionException>(() => parser.ParseExpression(bad.Item1)).SyntaxErrorPosition);
        }

        [Fact]
        public void ReloadMapping_AttachesTheProjectsExtensionsToTheirTables()
        {
            // The file sits in the project folder and groups its references under the Piping part:
            // one extension, one plain reference and one extension on a table the database lacks.
            File.WriteAllText(Path.Combine(m_folder, "XDB.edf"),
                "<XDbReferences><XDbProjectReference ProjectPart=\"Piping\">" +
                "<XDbReference Name=\"Vendor\" IsExtension=\"true\"><Referencing TableName=\"PnPDrawings\" /></XDbReference>" +
                "<XDbReference Name=\"Catalog\" IsExtension=\"false\"><Referencing TableName=\"PnPDrawings\" /></XDbReference>" +
                "<XDbReference Name=\"Stale\" IsExtension=\"true\"><Referencing TableName=\"NoSuchTable\" /></XDbReference>" +
                "</XDbProjectReference></XDbReferences>");

            // Reloading reads the project's file into the part database and attaches its
            // extensions.
            XDbUtils.ReloadMapping();

            // Only Vendor is attached: Catalog is not an extension, and Stale names a table that
            // is not there.
            Assert.Equal(new[] { "Vendor" }, Enumerable.Cast<string>(m_db.Tables["PnPDrawings"].RuntimeExtensions));
            // After the reload, IsNewXDb is set on the part's reference manager.
            Assert.True(m_db.XDbReferenceManager.IsNewXDb);
        }
    }
}
