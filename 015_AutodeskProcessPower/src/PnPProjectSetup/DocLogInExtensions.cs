using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>The vault folder the create project wizard puts a new vault project in.</summary>
    public static class DocLogInExtensions
    {
        /// <summary>
        /// Asks for the folder of the signed-in service, as a path from its root ("$/Projects/Plant1"); empty when the
        /// user cancels, the path does not start at the root, or the login is not signed in.
        /// </summary>
        public static string SelectDocFolder(this DocLogIn login, string title)
        {
            if (login == null || !login.LoggedIn)
                return string.Empty;
            using (Form form = new Form())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(360, 75);
                TextBox text = new TextBox { Location = new Point(10, 10), Width = 340, Text = "$/" };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(194, 42), Width = 75 };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 42), Width = 75 };
                form.Controls.AddRange(new Control[] { text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK)
                    return string.Empty;
                string path = text.Text.Trim().TrimEnd('/');
                return path.StartsWith("$/") && path.Length > 2 ? path : string.Empty;
            }
        }
    }
}
