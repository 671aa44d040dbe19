using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A drop-down of fixed string values; nothing else can be typed. Subclasses give the values.
    /// </summary>
    internal abstract class ExclusiveStaticStringList : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public abstract override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context);
    }
}
