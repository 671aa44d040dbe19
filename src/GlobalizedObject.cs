using System;
using System.ComponentModel;
using System.Linq;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// An object shown in the property grid with the display names and descriptions that the
    /// resources hold under each property's name and its name + "Description", in the order of
    /// GetSortOrder.
    /// </summary>
    internal class GlobalizedObject : ICustomTypeDescriptor
    {
        /// <summary>
        /// A zero-width space: it orders the names that the grid sorts, and is not seen.
        /// </summary>
        public const char SortMark = '\u200B';

        /// <summary>
        /// Property names in display order; null keeps the declared order.
        /// </summary>
        public virtual string[] GetSortOrder()
        {
            return null;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
            string[] sortOrder = GetSortOrder();
            if (sortOrder != null)
            {
                properties = properties.Sort(sortOrder);
            }

            // Mono's grid lists the rows of a category sorted by their names, so each name gets one
            // leading SortMark per place it must move up.
            PropertyDescriptor[] globalized = properties
                .Cast<PropertyDescriptor>()
                .Select((descriptor, index) => (PropertyDescriptor) new GlobalizedPropertyDescriptor(descriptor, properties.Count - index))
                .ToArray();
            return new PropertyDescriptorCollection(globalized);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        /// <summary>
        /// A property whose display name and description come from the resources.
        /// </summary>
        private class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor basePropertyDescriptor;
            private readonly string sortPrefix;

            public GlobalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor, int rank)
                : base(basePropertyDescriptor)
            {
                this.basePropertyDescriptor = basePropertyDescriptor;
                sortPrefix = new string(SortMark, rank);
            }

            public override string DisplayName
            {
                get { return sortPrefix + (LonWorksInterfaces.RM.GetString(Name) ?? basePropertyDescriptor.DisplayName); }
            }

            public override string Description
            {
                get { return LonWorksInterfaces.RM.GetString(Name + "Description") ?? basePropertyDescriptor.Description; }
            }

            public override Type ComponentType { get { return basePropertyDescriptor.ComponentType; } }
            public override bool IsReadOnly { get { return basePropertyDescriptor.IsReadOnly; } }
            public override Type PropertyType { get { return basePropertyDescriptor.PropertyType; } }
            public override bool CanResetValue(object component) { return basePropertyDescriptor.CanResetValue(component); }
            public override object GetValue(object component) { return basePropertyDescriptor.GetValue(component); }
            public override void ResetValue(object component) { basePropertyDescriptor.ResetValue(component); }
            public override void SetValue(object component, object value) { basePropertyDescriptor.SetValue(component, value); }
            public override bool ShouldSerializeValue(object component) { return basePropertyDescriptor.ShouldSerializeValue(component); }
        }
    }
}
