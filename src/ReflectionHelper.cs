using System;
using System.Reflection;

namespace Garmetec.OpenLDV.ControlPanel
{
    ///<summary>
    /// Provides helper methods for accessing and invoking members of
    /// dynamically bound assemblies.
    ///</summary>
    public static class ReflectionHelper
    {
        ///<summary>
        /// Gets the value of the specified field.
        ///</summary>
        ///<param name="obj"></param>
        ///<param name="fieldName"></param>
        ///<exception cref="ArgumentNullException">
        /// Thrown if <paramref name="obj"/> or <paramref name="fieldName"/> is null.
        ///</exception>
        ///<exception cref="ArgumentException">
        /// Thrown if <paramref name="fieldName"/> is empty.
        ///</exception>
        public static T GetField<T>(
            object obj,
            string fieldName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (fieldName == null)
            {
                throw new ArgumentNullException("fieldName");
            }

            // Only the empty case can reach here, since null was rejected above.
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentException("field name cannot be empty", "fieldName");
            }

            var type = obj.GetType();

            // Searches instance fields of the runtime type, public or not; private fields declared
            // on a base class are not found.
            var field = type.GetField(fieldName,
                BindingFlags.GetField | BindingFlags.NonPublic |
                BindingFlags.Public | BindingFlags.Instance);

            if (field == null)
            {
                throw new InvalidOperationException(string.Format(
                    "object does not contain a field named '{0}'", fieldName));
            }

            // Throws InvalidCastException when the stored value is not a T, and a null value
            // cannot be cast to a value type T.
            return (T)field.GetValue(obj);
        } // GetField

        ///<summary>
        /// Gets the value of the specified field.
        ///</summary>
        ///<param name="obj"></param>
        ///<param name="fieldName"></param>
        ///<exception cref="ArgumentNullException">
        /// Thrown if <paramref name="obj"/> or <paramref name="fieldName"/> is null.
        ///</exception>
        ///<exception cref="ArgumentException">
        /// Thrown if <paramref name="fieldName"/> is empty.
        ///</exception>
        public static object GetField(
            object obj,
            string fieldName)
        {
            // explicit type argument prevents recursion into this overload
            return GetField<object>(obj, fieldName);
        } // GetField

        ///<summary>
        /// Sets the value of the specified field.
        ///</summary>
        ///<param name="obj"></param>
        ///<param name="fieldName"></param>
        ///<param name="fieldValue"></param>
        ///<exception cref="ArgumentNullException">
        /// Thrown if <paramref name="obj"/> or <paramref name="fieldName"/> is null.
        ///</exception>
        ///<exception cref="ArgumentException">
        /// Thrown if <paramref name="fieldName"/> is empty.
        ///</exception>
        public static void SetField<T>(
            object obj,
            string fieldName,
            T fieldValue)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (fieldName == null)
            {
                throw new ArgumentNullException("fieldName");
            }

            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentException("field name cannot be empty", "fieldName");
            }

            var type = obj.GetType();

            var field = type.GetField(fieldName,
                BindingFlags.SetField | BindingFlags.NonPublic |
                BindingFlags.Public | BindingFlags.Instance);

            if (field == null)
            {
                throw new InvalidOperationException(string.Format("object does not contain a field named '{0}'",
                    fieldName));
            }

            // The value must be assignable to the field's type or SetValue throws.
            field.SetValue(obj, fieldValue);
        } // SetField

        ///<summary>
        /// Sets the value of the specified field.
        ///</summary>
        ///<param name="obj"></param>
        ///<param name="fieldName"></param>
        ///<param name="fieldValue"></param>
        ///<exception cref="ArgumentNullException">
        /// Thrown if <paramref name="obj"/> or <paramref name="fieldName"/> is null.
        ///</exception>
        ///<exception cref="ArgumentException">
        /// Thrown if <paramref name="fieldName"/> is empty.
        ///</exception>
        public static void SetField(
            object obj,
            string fieldName,
            object fieldValue)
        {
            // explicit type argument prevents recursion into this overload
            SetField<object>(obj, fieldName, fieldValue);
        } // SetField

        ///<summary>
        /// Calls the specified method on the given object.
        ///</summary>
        ///<param name="obj"></param>
        ///<param name="methodName"></param>
        ///<param name="args"></param>
        ///<exception cref="ArgumentNullException">
        /// Thrown if <paramref name="obj"/> or <paramref name="methodName"/> is null.
        ///</exception>
        ///<exception cref="ArgumentException">
        /// Thrown if <paramref name="methodName"/> is empty.
        ///</exception>
        public static object CallMethod(
            object obj,
            string methodName,
            params object[] args)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (methodName == null)
            {
                throw new ArgumentNullException("methodName");
            }

            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentException("method name cannot be empty", "methodName");
            }

            var type = obj.GetType();

            // Throws AmbiguousMatchException when the type has more than one overload with this
            // name, since no parameter types are given.
            var method = type.GetMethod(methodName,
                BindingFlags.InvokeMethod | BindingFlags.NonPublic |
                BindingFlags.Public | BindingFlags.Instance);

            if (method == null)
            {
                throw new InvalidOperationException(string.Format("object does not contain a method named '{0}'",
                    methodName));
            }

            // A null args array calls a method with no parameters; exceptions from the method come
            // back wrapped in TargetInvocationException.
            return method.Invoke(obj, args);
        } // CallMethod
    } // ReflectionHelper
} // namespace
