/*
 * Holds the text of the custom scale box and raises PropertyChanged named "ValueInBox" on every
 * set, so WPF bindings to it refresh.
 */
using System.ComponentModel;
using Autodesk.ProcessPower.DataObjects;
using System.Windows;
using Colors = System.Windows.Media.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public class ViewModel : INotifyPropertyChanged
    {
        private string _valueInBox;
        public string ValueInBox
        {
            get
            {
                return _valueInBox;
            }
            set
            {
                _valueInBox = value;
                // The event is raised even when the new value equals the old one; with no
                // subscribers the setter only stores the value.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ValueInBox"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
