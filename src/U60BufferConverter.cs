/*
 * Lets a property grid show and edit a buffer input option both as one line of text and as
 * expandable Count and Size sub-properties. The abstract base turns on sub-property listing and
 * accepts strings as a source. The input converter formats an option as labelled text, parses
 * "Count,Size" text into a new option, and lists the option's properties with Count before Size.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Subclasses must supply the property list; returning true from GetPropertiesSupported is what
    /// lets the grid ask for it and show the value as expandable.
    /// </summary>
    public abstract class U60BufferConverter : ExpandableObjectConverter
    {
        public abstract override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes);
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted here so every subclass can be edited as text; any other source
            // type is left to the base check.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
    }

    internal class U60BufferInputConverter : U60BufferConverter
    {
        /// <summary>
        /// Order in which the sub-properties are listed under the expanded value.
        /// </summary>
        private static readonly string[] propertyNames = new[]{"Count", "Size"};
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(U60BufferInputOption))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="We are doing a lot of parsing here, making it impossible easily to catch only a subset of exceptions.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="2", Justification="We would earlier have parsed `context` as an U60BufferInputOption.")]
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is U60BufferInputOption)
            {
                var bufferInputOption = (U60BufferInputOption)value;
                // Example: Count 3 and Size 8 give "Count: 3, Size: 8".
                return "Count: " + bufferInputOption.Count + ", Size: " + bufferInputOption.Size;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="We are doing a lot of parsing here, making it impossible easily to catch only a subset of exceptions.  We are re-throwing a new exception containing the original exception as an innerException though.")]        
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="2", Justification="We would earlier have parsed `context` as an U60BufferInputOption.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="5", Justification="We would earlier have parsed `context` as an U60BufferInputOption.")]
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    var bufferInputOptionAsString = (string)value;
                    // Only the first comma splits the text; with "3,8,1" the size part "8,1" fails
                    // byte.Parse and ends in the ArgumentException below.
                    int commaIndex = bufferInputOptionAsString.IndexOf(',');
                    // Text without a comma skips parsing and falls through to the base conversion.
                    if (commaIndex != -1)
                    {
                        var bufferInputOption = new U60BufferInputOption();
                        string countAsString = bufferInputOptionAsString.Substring(0, commaIndex);
                        // byte.Parse uses the current culture and accepts surrounding whitespace,
                        // so "3, 8" gives Count 3 and Size 8; values above 255 overflow.
                        bufferInputOption.Count = byte.Parse(countAsString);
                        string sizeAsString = bufferInputOptionAsString.Substring(commaIndex + 1);
                        bufferInputOption.Size = byte.Parse(sizeAsString);
                        return bufferInputOption;
                    }
                }
                catch
                {
                    // Any parse failure, such as bad digits or an overflow like "3,300", is
                    // reported as an ArgumentException with the input text as its parameter name.
                    throw new ArgumentException(string.Format("Failed to parse Text(\"{0}\" expected text in format \"Count,Size\".", value), (string)value);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(typeof(U60BufferInputOption), attributes);
            // Sort places the named properties first in the given order, so Count shows above
            // Size.
            return descriptors.Sort(propertyNames);
        }
    }
}
