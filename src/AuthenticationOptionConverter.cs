using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
  /// <summary>
  /// A type converter that displays the nested structure members in 
  /// a property grid.
  /// </summary>
  internal class AuthenticationOptionConverter : ExpandableObjectConverter
  {
    /// <summary>
    /// Holds 1 while ConvertFrom is writing into the option, so a nested ConvertFrom call skips the
    /// update.
    /// </summary>
    private int reentrancyLock;  // State variable: 0 = unlocked, 1 = locked
    private static readonly ResourceManager
        RM = LonWorksInterfaces.RM;

    public override bool CanConvertTo(ITypeDescriptorContext context,
        Type destinationType)
    {
      if (destinationType == typeof(AuthenticationOption))
      {
        return true;
      }

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context,
        CultureInfo culture, object value, Type destinationType)
    {
      var lAuthenOption = value as AuthenticationOption;
      if (destinationType == typeof(string) && lAuthenOption != null)
      {
        // Display text for our grid item
        return lAuthenOption.AuthenticationType + ": " + lAuthenOption.AuthenticationString;
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context,
        Type sourceType)
    {
      // Allow conversion only from string
      if (sourceType == typeof(string))
      {
        return true;
      }

      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context,
        CultureInfo culture, object value)
    {
      var lValueStr = value as string;
      if (lValueStr != null && context != null)
      {
        // Get access to our object's properties
        GridItem lGridItem = context as GridItem;
        if (lGridItem != null)
        {
          AuthenticationOption lAuthOption = lGridItem.Value as AuthenticationOption;

          // Process the event interlocked so we don't reenter if the user is editing text
          if (Interlocked.Exchange(ref reentrancyLock, 1) == 0)
          {
            try
            {
              // Convert the input and update our authentication parts
              string[] lFields = lValueStr.Split(new string[] { ": " }, 2, StringSplitOptions.None);
              // Text without the separator names the type alone and keeps the string.
              lAuthOption.AuthenticationType = lFields[0];
              if (lFields.Length > 1)
                lAuthOption.AuthenticationString = lFields[1];
            }
            finally
            {
              // Reset the lock
              Interlocked.Exchange(ref reentrancyLock, 0);
            }
          }

          // The grid's own instance is changed in place and returned, not replaced with a new
          // object.
          return lAuthOption;
        }
      }

      return base.ConvertFrom(context, culture, value);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(
        ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      PropertyDescriptorCollection propDesc = 
          TypeDescriptor.GetProperties(typeof(AuthenticationOption), attributes);

      // List the items for display in the order that you prefer here
      string[] propNames = new string[] {
                                            "AuthenticationType",
                                            "AuthenticationString"
                                        };

      // Update the Type description with a string resource based on which profile
      // list item this description belongs to
      PropertyDescriptor propAuthType = propDesc["AuthenticationType"];
      if (propAuthType != null)
      {
        // The description text depends on which kind of profile holds this option, so it is chosen
        // for each call.
        if (context.Instance is RniBaseProperties)
          SetDescription(propAuthType, RM.GetString("RNI_AuthType_Description"));
        else
          SetDescription(propAuthType, RM.GetString("IP852_AuthType_Description"));
      }

      // Update the Authentication description with a string resource based on which profile
      // list item this description belongs to
      PropertyDescriptor propAuthString = propDesc["AuthenticationString"];
      if (propAuthString != null)
      {
        if (context.Instance is RniBaseProperties)
          SetDescription(propAuthString, RM.GetString("RNI_AuthString_Description"));
        else
          SetDescription(propAuthString, RM.GetString("IP852_AuthString_Description"));
      }

      // This fixes the display order to the order of propNames instead of the grid's alphabetical
      // order.
      return propDesc.Sort(propNames);
    }

    /// <summary>
    /// Uses reflection to update the property description text
    /// </summary>
    /// <param name="property">Property to update Description for</param>
    /// <param name="value">Description of the property to be displayed</param>
    public static void SetDescription(PropertyDescriptor property, string value)
    {
      // Get the Description attribute in the MemberDescriptor class for editing
      FieldInfo descriptionFieldInfo = (typeof(MemberDescriptor)).GetField("description",
          BindingFlags.NonPublic | BindingFlags.Instance);

      // Change the description to our new value
      descriptionFieldInfo.SetValue(property, value);
    }
  }
}
