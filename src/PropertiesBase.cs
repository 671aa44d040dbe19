using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Base of the property grid objects of the interfaces. PropertyChanged tells the main window
    /// of an edit, with this object as the sender.
    /// </summary>
    internal abstract class PropertiesBase : GlobalizedObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each subclass keeps its own typed device information.
        /// </summary>
        protected PropertiesBase(DevInterfaceInfo devInfo)
        {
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
