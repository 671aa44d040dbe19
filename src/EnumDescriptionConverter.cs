/*
 * Lets the property grid show an enum value as its description text and turn typed or picked text
 * back into a member, through the EnumExtensions helpers; other conversions fall through to
 * EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Shows an enum by the Description of its members, offers only the browsable members and
    /// reads a description or a member name back.
    /// </summary>
    internal class EnumDescriptionConverter : EnumConverter
    {
        public EnumDescriptionConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            // Only an enum value going to a string uses its description; a null value or any other
            // target type goes to the base converter.
            if (destinationType == typeof(string) && value is Enum)
            {
                return ((Enum) value).ToDescription();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return EnumExtensions.ParseDescription(EnumType, (string) value);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Names that are not browsable are dropped, and each remaining name is parsed back to
            // its value, so the list holds enum members that ConvertTo then shows as descriptions.
            return new StandardValuesCollection(EnumExtensions.GetUnsortedNames(EnumType)
                .Where(name => EnumExtensions.IsBrowsable(EnumType, name))
                .Select(name => Enum.Parse(EnumType, name))
                .ToArray());
        }
    }
}
