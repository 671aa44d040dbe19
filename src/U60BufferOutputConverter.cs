/*
 * Converts a U60 output buffer option to and from text for the property grid, and lists its three
 * editable values when the entry is expanded. ConvertTo builds the display line, ConvertFrom
 * parses typed text into a new option, and GetProperties fixes the order of the child entries and
 * gives the priority count a localized label. Other types and values are passed to the shared base
 * converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The converter of U60BufferOutputOption: "Count: 3, Size: 66, Priority count: 1" for
    /// display, "3,66,1" typed.
    /// </summary>
    internal class U60BufferOutputConverter : U60BufferConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var option = value as U60BufferOutputOption;
            if (destinationType == typeof(string) && option != null)
            {
                // Only the priority label is localized; "Count" and "Size" are fixed English text.
                return "Count: " + option.Count + ", Size: " + option.Size + ", "
                       + LonWorksInterfaces.RM.GetString("RM_PriorityCount") + ": " + option.PriorityCount;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                // Exactly three comma-separated numbers are required, each from 0 to 255. "3,66,1"
                // gives Count 3, Size 66 and PriorityCount 1. "3,300,1" overflows and "3,66" has
                // the wrong number of parts; both end in an ArgumentException.
                string[] parts = text.Split(',');
                try
                {
                    if (parts.Length == 3)
                    {
                        // Parsing uses the grid's culture. The parts are not trimmed, but
                        // byte.Parse allows surrounding white space, so "3, 66, 1" is accepted
                        // too.
                        byte[] numbers = parts.Select(part => byte.Parse(part, culture)).ToArray();
                        // The new option has no change callback; the grid hands it to the property
                        // setter in U60Properties, which writes it.
                        return new U60BufferOutputOption(numbers[0], numbers[1], numbers[2], null);
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(string.Format(
                        "Failed to parse Text(\"{0}\") expected text in format \"Count,Size,PriorityCount\".", text), ex);
                }
                throw new ArgumentException(string.Format(
                    "Failed to parse Text(\"{0}\") expected text in format \"Count,Size,PriorityCount\".", text));
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(typeof(U60BufferOutputOption), attributes);
            PropertyDescriptor priorityCount = TypeDescriptor.CreateProperty(typeof(U60BufferOutputOption),
                descriptors["PriorityCount"], new DisplayNameAttribute(LonWorksInterfaces.RM.GetString("RM_PriorityCount")));
            // Only these three descriptors are returned, in this order, so the expanded entry
            // shows Count, Size and then the renamed PriorityCount.
            return new PropertyDescriptorCollection(new[] { descriptors["Count"], descriptors["Size"], priorityCount });
        }
    }
}
