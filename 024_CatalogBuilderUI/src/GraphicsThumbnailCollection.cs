/*
 * Holds the data shown for one graphics script thumbnail, and an observable list of such
 * thumbnails for WPF binding. ScriptName, Description and Image raise PropertyChanged only when
 * the new value differs, so bound views refresh for those three. The other auto properties raise
 * no notification. ToString returns the script name, which list controls show when no item
 * template is given.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace CatalogBuilderUI
{
    public class GraphicsThumbnail : INotifyPropertyChanged
    {
        public string P3dParametricScript { get; set; }
        public int PortCount { get; set; }
        public string P3dGeometryParamDefinition { get; set; }
        public List<string> ScriptParams { get; set; }
        private string m_scriptName;
        private string m_description;
        private ImageSource m_image;
        public GraphicsThumbnail()
        {
        }
        public string ScriptName
        {
            get { return m_scriptName; }
            set
            {
                // Strings compare by value here, while Image at its setter compares by reference.
                if (m_scriptName == value)
                    return;
                m_scriptName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ScriptName"));
            }
        }
        public string Description
        {
            get { return m_description; }
            set
            {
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
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call if the last subscriber detaches.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
        public override string ToString()
        {
            return m_scriptName;
        }
    }
    public class GraphicsThumbnailCollection : ObservableCollection<GraphicsThumbnail>
    {
        /// <summary>
        /// This only forwards to the base, so insertions raise the usual CollectionChanged events.
        /// </summary>
        protected override void InsertItem(int index, GraphicsThumbnail item)
        {
            base.InsertItem(index, item);
        }
    }
}
