using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel;

namespace Garmetec.OpenLDV.ControlPanel
{
    //used for the conversion to a List for a combo box list
    internal class StringListConverter : StringConverter
    {
        /// <summary>
        /// Holds the exact list passed in when built from an ArrayList, so later changes to that
        /// list show up in the drop-down; the string array constructor copies instead.
        /// </summary>
        public ArrayList listValues;

        public StringListConverter(string[] list)
        {
            listValues = new ArrayList(list);
        }

        public StringListConverter(ArrayList list)
        {
            listValues = list;
        }

        //constructor
        public StringListConverter()
        {
            //needed no parameters constructor
        }

        //standard values are supported
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        //return the list so it can be displayed
        public override StandardValuesCollection GetStandardValues(
            ITypeDescriptorContext context)
        {
            // Left null by the parameterless constructor, so this form only works when a list
            // constructor ran or a subclass overrides this method.
            return new StandardValuesCollection(listValues);
        }

        //return false and you can type a value, true and you can only use the list
        public override bool GetStandardValuesExclusive(
            ITypeDescriptorContext context)
        {
            // True makes the property grid accept only values from the list, with no free typing.
            return true;
        }
    }

    internal class AuthenticationList : StringListConverter
    {
        /// <summary>
        /// Static and hiding the base field, so the last list given to any AuthenticationList is
        /// shared by every instance, including ones built with no parameters.
        /// </summary>
        public static ArrayList listValues;

        public AuthenticationList()
        {
            //needed no parameters constructor
        }

        /// <summary>
        /// Replaces the shared list for all instances, not just this one.
        /// </summary>
        public AuthenticationList(ArrayList list)
        {
            listValues = list;
        }

        //return the list so it can be displayed
        public override StandardValuesCollection GetStandardValues(
            ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(listValues);
        }
    }

    internal abstract class DevInterfaceInfo
    {
        public string Description = "";

        /// <summary>
        /// One result pane shared by every interface.
        /// </summary>
        public static MonitorControlResultPane DiagnosticWindow;

        private bool isDirty;

        public DevInterfaceDataConfig DataConfig { get; private set; }

        public LonWorksInterfaces.AppImage ImageIndex;

        public bool TestInProgress;

        /// <summary>
        /// Virtual so a subclass can also react to, or derive, the dirty state; Save clears it
        /// through this property.
        /// </summary>
        public virtual bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        //what features are supported
        [ReadOnly(true)]
        public abstract LdvFeatureFlags Features { get; }

        //constructor
        public DevInterfaceInfo(DevInterfaceDataConfig dataConfig, LonWorksInterfaces.AppImage imageIndex)
        {
            DataConfig = dataConfig;
            ImageIndex = imageIndex;
        }

        public virtual void Wink()
        {
            //nothing to do
        }
        /// <summary>
        /// Zero means no repeated tests are offered unless a subclass overrides it.
        /// </summary>
        public virtual int GetMaxNumberTest()
        {
            return 0; 
        }

        /// <summary>
        /// A false result tells the caller the base class did nothing, so it should handle the test
        /// itself.
        /// </summary>
        public virtual bool Test()
        {
            //return handled if true
            return false;
        }

        public virtual void TestComplete()
        {
        }

        public virtual void KillTest()
        {
            //nothing to do
        }

        /// <summary>
        /// Same contract as Test: true only when a subclass handled it.
        /// </summary>
        public virtual bool Comm()
        {
            //return handled if true
            return false;
        }


        public virtual void QuitConfig()
        {
            //nothing to do
        }

        public virtual void Service()
        {
            //nothing to do
        }

        public virtual void Reset()
        {
            //nothing to do
        }

        public virtual void Restart()
        {
            //nothing to do
        }

        /// <summary>
        /// Deletes the stored device key through DataConfig, so DataConfig must not be null;
        /// reports success without checking the result.
        /// </summary>
        public virtual bool Remove()
        {
            DataConfig.DeleteMyDeviceKey();
            return true;
        }

        /// <summary>
        /// Only clears the dirty flag here; subclasses that persist data should call this after a
        /// successful write.
        /// </summary>
        public virtual bool Save()
        {
            IsDirty = false;
            return true;
        }

        /// <summary>
        /// False means the transceiver ID was not changed.
        /// </summary>
        public virtual bool SetTransceiverID(int xID)
        {
            return false;
        }
    }
}
