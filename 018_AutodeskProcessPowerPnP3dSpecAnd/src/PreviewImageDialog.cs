using System.Drawing;
using System.Windows;
using System.Windows.Media;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Image = System.Windows.Controls.Image;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The large preview of a part size's picture (PartSizeProps opens it from its preview): the picture set in
    /// PreviewSizeImage, shown to fit the window.
    /// </summary>
    public class PreviewImageDialog : Window
    {
        private readonly Image m_image = new Image { Stretch = Stretch.Uniform };
        private Bitmap m_previewSizeImage;

        public PreviewImageDialog()
        {
            Width = 480;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            Content = m_image;
        }

        public Bitmap PreviewSizeImage
        {
            get { return m_previewSizeImage; }
            set
            {
                m_previewSizeImage = value;
                m_image.Source = value == null ? null : HelperUtils.loadBitmap(value);
            }
        }
    }
}
