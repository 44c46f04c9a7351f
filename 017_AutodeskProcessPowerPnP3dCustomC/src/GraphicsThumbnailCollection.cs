/*
 * Bindable thumbnail items for a gallery. GraphicsThumbnail carries a description, a main image
 * and a size image that notify on change, plus plain properties for a part family id, a port count
 * and script data. GraphicsThumbnailCollection is an observable list of these items.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System.ComponentModel;

    public class GraphicsThumbnail : INotifyPropertyChanged
    {
        private string m_description;
        private ImageSource m_image;
        private ImageSource m_sizeimage;

        public GraphicsThumbnail()
        {
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                // Setting the same value returns early, so no notification fires; strings compare
                // by value and images by reference.
                if (m_description == value)
                    return;
                m_description = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Description"));
            }
        }

        public ImageSource Image
        {
            get { return m_image; }
            set
            {
                if (m_image == value)
                    return;
                m_image = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Image"));
            }
        }

        public ImageSource SizeImage
        {
            get { return m_sizeimage; }
            set
            {
                if (m_sizeimage == value)
                    return;
                m_sizeimage = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SizeImage"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if a handler is removed in between.
            var tmp = PropertyChanged;
            if (tmp != null)
            {
                tmp(this, e);
            }
        }

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so a change to them is not announced to
        /// bindings.
        /// </summary>
        public string P3dParametricScript { get; set; }

        public int PortCount { get; set; }

        public string P3dGeometryParamDefinition { get; set; }

        public string PartFamilyId { get; set; }
    }

    public class GraphicsThumbnailCollection : ObservableCollection<GraphicsThumbnail>
    {
        /// <summary>
        /// Only forwards to the base insert, which raises CollectionChanged as usual.
        /// </summary>
        protected override void InsertItem(int index, GraphicsThumbnail item)
        {
            base.InsertItem(index, item);
        }
    }
}
