using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Enum method extensions
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the description value for the specified enum value
        /// </summary>
        ///<param name="enumValue"></param>
        public static string ToDescription(
            this Enum enumValue)
        {
            return enumValue.ToDescription(true);
        }

        /// <summary>
        /// Gets the description value for the specified enum value
        /// </summary>
        /// <param name="enumValue"></param>
        /// <param name="useNameIfNoDescription">
        /// If no description, return the enum name or null.
        /// </param>
        public static string ToDescription(
            this Enum enumValue,
            bool useNameIfNoDescription)
        {
            // Looks up by the value's name, so a combined flags value or an undefined number
            // yields a name with no matching field.
            return GetDescription(enumValue.GetType(), enumValue.ToString(), useNameIfNoDescription);
        }

        /// <summary>
        /// If the enum value has a BrowsableAttribute set to false,
        /// then that enum value is not to be shown in the UI.
        /// </summary>
        /// <param name="enumValue"></param>
        public static bool IsBrowsable(
            this Enum enumValue)
        {
            return IsBrowsable(enumValue.GetType(), enumValue.ToString());
        }

        /// <summary>
        /// Gets the description value for the specified enum member name
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="enumName"></param>
        public static string GetDescription(
            Type enumType,
            string enumName)
        {
            return GetDescription(enumType, enumName, true);
        }


        /// <summary>
        /// Gets the description value for the specified enum member name
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="enumName"></param>
        /// <param name="useNameIfNoDescription">
        /// If no description, return the enum name or null.
        /// </param>
        public static string GetDescription(
            Type enumType,
            string enumName,
            bool useNameIfNoDescription)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            if (enumName == null)
            {
                throw new ArgumentNullException("enumName");
            }

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Argument is not an Enum.", "enumType");
            }

            // Returns null for a name that is not a member, such as "A, B" or "5".
            var field = enumType.GetField(enumName);
            if (field == null)
            {
                // An unknown name falls back to the name itself or null, with no exception.
                return useNameIfNoDescription == false ? null : enumName;
            }

            // Only the first DescriptionAttribute is used; inherited attributes are not searched.
            var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            if (attributes.Length <= 0)
            {
                return useNameIfNoDescription == false ? null : enumName;
            }

            return attributes[0].Description;
        }


        /// <summary>
        /// If the enum value has a BrowsableAttribute set to false,
        /// then that enum value is not to be shown in the UI.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="enumName"></param>
        public static bool IsBrowsable(
            Type enumType,
            string enumName)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            if (enumName == null)
            {
                throw new ArgumentNullException("enumName");
            }

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Argument is not an Enum.", "enumType");
            }

            // An unknown name is treated as not browsable, whereas a known member with no
            // attribute is browsable.
            var field = enumType.GetField(enumName);
            if (field == null)
            {
                return false;
            }

            var attributes =
                field.GetCustomAttributes(typeof(BrowsableAttribute), false) as BrowsableAttribute[];
            if (attributes.Length <= 0)
            {
                return true;
            }

            return attributes[0].Browsable;
        }

        /// <summary>
        /// Gets the descriptions of all browsable members of the enum type.
        /// </summary>
        /// <param name="enumType"></param>
        public static IList<string> GetDescriptions(
            Type enumType)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Argument is not an Enum.", "enumType");
            }

            // Keeps declaration order and drops members marked non-browsable; a member without a
            // description shows its name.
            return GetUnsortedNames(enumType)
                .Where(enumName => IsBrowsable(enumType, enumName))
                .ToList()
                .ConvertAll(enumName => GetDescription(enumType, enumName));
        }

        /// <summary>
        /// Get the names of a particular Enum type in an unordered collection.
        /// </summary>
        /// <param name="enumType"></param>
        public static string[] GetUnsortedNames(
            Type enumType)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Argument is not an Enum.", "enumType");
            }

            // Public static fields only, which skips the instance field that stores an enum's
            // underlying value.
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(field => field.Name).ToArray();
        }

        /// <summary>
        /// Gets the enum value whose description or name matches, case sensitive.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="description"></param>
        public static Enum ParseDescription(
            Type enumType,
            string description)
        {
            return ParseDescription(enumType, description, false);
        }

        /// <summary>
        /// Gets the enum value whose description or name matches.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="description"></param>
        /// <param name="ignoreCase"></param>
        public static Enum ParseDescription(
            Type enumType,
            string description,
            bool ignoreCase)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException("enumType");
            }

            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Argument is not an Enum.", "enumType");
            }

            foreach (var field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attributes =
                    field.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                // A description match and a name match are equally accepted, and the first field
                // in declaration order wins, so duplicated text picks the earliest member.
                if (attributes.Any(attribute => String.Compare(attribute.Description, description, ignoreCase) == 0) ||
                    String.Compare(field.Name, description, ignoreCase) == 0)
                {
                    // The argument is ignored for a static field; the member's boxed enum value is
                    // returned.
                    return field.GetValue(field.Name) as Enum;
                }
            }

            // Unlike GetDescription, a failed lookup throws instead of returning null.
            throw new ArgumentException(string.Format("Requested description or name '{0}' was not found.", description));
        }

        /// <summary>
        /// Gets the description value for the specified enum member name,
        /// and uses the enum name as the resulting description if there
        /// wasn't a description provided.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumName"></param>
        public static string GetDescription<T>(
            string enumName)
        {
            return GetDescription(typeof(T), enumName);
        }

        /// <summary>
        /// Gets the description value for the specified enum member name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumName"></param>
        /// <param name="useNameIfNoDescription">
        /// If no description, return the enum name or null.
        /// </param>
        public static string GetDescription<T>(
            string enumName,
            bool useNameIfNoDescription)
        {
            return GetDescription(typeof(T), enumName, useNameIfNoDescription);
        }

        /// <summary>
        /// Determines whether the specified enum member will be browsed
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumName"></param>
        public static bool IsBrowsable<T>(
            string enumName)
        {
            return IsBrowsable(typeof(T), enumName);
        }

        /// <summary>
        /// Gets the descriptions of all browsable members of the enum type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static IList<string> GetDescriptions<T>()
        {
            return GetDescriptions(typeof(T));
        }

        /// <summary>
        /// Gets the enum value whose description or name matches, case sensitive.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description"></param>
        public static T ParseDescription<T>(
            string description)
        {
            // The boxed enum is unboxed to T, so T must be the same enum type passed to the
            // lookup.
            return (T)(object)ParseDescription(typeof(T), description);
        }

        /// <summary>
        /// Gets the enum value whose description or name matches.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description"></param>
        /// <param name="ignoreCase"></param>
        public static T ParseDescription<T>(
            string description,
            bool ignoreCase)
        {
            return (T)(object)ParseDescription(typeof(T), description, ignoreCase);
        }
    }
}
