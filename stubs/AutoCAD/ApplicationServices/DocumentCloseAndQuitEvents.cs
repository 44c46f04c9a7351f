// Stand-in for the host's document-close and quit notices (DocumentBeginCloseEventArgs, BeginQuitEventArgs): a
// handler may veto; the stand-in records the veto (Vetoed) and, having no user to ask, closes and quits anyway.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);

    public class DocumentBeginCloseEventArgs : EventArgs
    {
        public bool Vetoed { get; private set; }

        public void Veto() { Vetoed = true; }
    }

    public delegate void BeginQuitEventHandler(object sender, BeginQuitEventArgs e);

    public class BeginQuitEventArgs : EventArgs
    {
        public bool Vetoed { get; private set; }

        public void Veto() { Vetoed = true; }
    }
}
