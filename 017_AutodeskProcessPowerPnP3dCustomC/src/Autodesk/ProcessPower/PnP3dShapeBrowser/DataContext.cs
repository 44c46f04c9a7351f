/*
 * Base for the browser view models: raises PropertyChanged for a given property name, reading the
 * handler under a lock and invoking it outside that lock.
 */
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dShapeBrowser
{
    public abstract class DataContext : INotifyPropertyChanged
    {
        public void NotifyPropertyChanged(string info)
        {
            PropertyChangedEventHandler h;
            lock (this)
            { h = PropertyChanged; }
            if (null != h)
                h(this, new PropertyChangedEventArgs(info));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
