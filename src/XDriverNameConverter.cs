using System;
using System.ComponentModel;
using System.Globalization;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Shows an xDriver name as the whole name, expanding to its profile and downlink key. A whole
    /// name typed into the row renames the interface.
    /// </summary>
    internal class XDriverNameConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            var xDriverName = value as XDriverName;
            if (destinationType == typeof(string) && xDriverName != null)
            {
                return xDriverName.RNI_Name;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            if (name != null && context != null && context.Instance != null && context.PropertyDescriptor != null)
            {
                // The grid's own object takes the new name; its setter shows any error.
                var xDriverName = (XDriverName) context.PropertyDescriptor.GetValue(context.Instance);
                xDriverName.RNI_Name = name;
                return xDriverName;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
