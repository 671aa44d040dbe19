using System;
using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A property grid category named by a resource key. The grid sorts categories by name, so
    /// each name gets one leading zero-width space per place it must move up: a lower order comes
    /// first. (A tab would sort the same, but Mono draws it as a wide gap.)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class GlobalizedCategoryAttribute : CategoryAttribute
    {
        private const int MaxOrder = 10;

        private readonly int order;

        public GlobalizedCategoryAttribute(string resourceKey, int order)
            : base(resourceKey)
        {
            this.order = order;
        }

        protected override string GetLocalizedString(string value)
        {
            string name = LonWorksInterfaces.RM.GetString(value) ?? value;
            return new string(GlobalizedObject.SortMark, Math.Max(0, MaxOrder - order)) + name;
        }
    }
}
