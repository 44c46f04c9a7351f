using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MisaVia.PnP3dWorkspace
{
  // TextStyle class
    public class TextStyle: DependencyObject
    {
         // static text value of RibbonControl.
        private string mStaticTextt;

        public TextStyle()
        {

        }
        
        // static text value of RibbonControl.
        public string StaticText
        {
            get
            {
                return mStaticTextt;
            }
            set
            {
                mStaticTextt = value;
            }
        }
    }

    // LinkStyle class
    public class LinkStyle : Control
    {
        
        /// <summary>
        /// Texts placed before and after the link; plain fields, so changes do not notify bindings.
        /// </summary>
        private string mPreText = null;
        private string mBehText = null;

        public LinkStyle()
        {

        }

        // static text value of RibbonControl.
        public string PreText
        {
            get
            {
                return mPreText;
            }
            set
            {
                mPreText = value;
            }
        }

        // static text value of RibbonControl.
        public string BehText
        {
            get
            {
                return mBehText;
            }
            set
            {
                mBehText = value;
            }
        }
    }
    
    // MyHyperLink class
    public class MyHyperLink : Hyperlink
    {
        public MyHyperLink()
        {
            Click += MyHyperLink_Click;
        }

        /// <summary>
        /// MdiActiveDocument is null when no drawing is open, and the click then does nothing. The
        /// trailing return ends the command, and the leading "_." keeps the English command name
        /// under any language.
        /// </summary>
        private void MyHyperLink_Click(object sender, RoutedEventArgs e)
        {
            // execute the line list command.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            doc.SendStringToExecute("_.PLANTPIDLINELIST\r", true, false, false);
        }
    }
}
