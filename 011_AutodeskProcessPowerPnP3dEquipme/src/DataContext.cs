/*
 * Base for bindable view models: subclasses call NotifyPropertyChanged with a property name to
 * raise PropertyChanged for that name.
 */
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public abstract class DataContext : System.ComponentModel.INotifyPropertyChanged
    {
        public void NotifyPropertyChanged(string info) 
        {
            PropertyChangedEventHandler handler;
            // Reading the handler once keeps the null check and the call on the same delegate.
            lock (this)
            {
                handler = PropertyChanged;
            }
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
