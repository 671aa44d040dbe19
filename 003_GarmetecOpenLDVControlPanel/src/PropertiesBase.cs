using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Base of the property grid objects of the interfaces. PropertyChanged tells the main window
    /// of an edit, with this object as the sender.
    /// </summary>
    internal abstract class PropertiesBase : GlobalizedObject, INotifyPropertyChanged
    {
        protected readonly DevInterfaceInfo devInfo;

        public event PropertyChangedEventHandler PropertyChanged;

        protected PropertiesBase(DevInterfaceInfo devInfo)
        {
            this.devInfo = devInfo;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
