/*
 * Reflection and shape-checking helpers. Two methods map properties marked with
 * DisplayNameAttribute to and from string keys, and AssertSize checks that a dictionary or array
 * has an exact element count.
 */
namespace NationalInstruments.Skyline.SystemsStateManager.SaltState
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Helper Classes for Systems State Manager service.
    /// </summary>
    internal static class Utilities
    {
        internal static T GetSpecificType<T>(object obj)
        {
            // Plain cast: it throws InvalidCastException on a wrong type, and
            // NullReferenceException for null when T is a value type.
            return (T)obj;
        }

        internal static void AssignValueToProperty(object propertyClass, string propertyKey, object propertyValue)
        {
            // Searches only public instance properties. The first one whose display name equals
            // propertyKey exactly (case-sensitive) is set, and the method returns.
            foreach (var property in propertyClass.GetType().GetProperties())
            {
                var element = property.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false).FirstOrDefault() as System.ComponentModel.DisplayNameAttribute;
                if (element != null)
                {
                    if (element.DisplayName.Equals(propertyKey))
                    {
                        property.SetValue(propertyClass, propertyValue);
                        return;
                    }
                }
            }

            // Reached when no property has a matching display name; the key becomes the exception
            // message.
            throw new ArgumentException(propertyKey);
        }

        internal static Dictionary<object, object> GetObjectMetadataItemsAndPropertyValues(object propertyObject)
        {
            var result = new Dictionary<object, object>();

            foreach (var property in propertyObject.GetType().GetProperties())
            {
                var element = property.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false).FirstOrDefault() as System.ComponentModel.DisplayNameAttribute;
                if (element != null)
                {
                    var propertyValue = property.GetValue(propertyObject);

                    // Null values are skipped, so the result holds only the properties that are
                    // set.
                    if (propertyValue != null)
                    {
                        result.Add(element.DisplayName, propertyValue);
                    }
                }
            }

            return result;
        }

        internal static void AssertSize(object entry, int desiredSize)
        {
            int count = 0;

            // Uses an exact type comparison, so a derived dictionary or a List is rejected. For
            // example, an object[] of length 3 with desiredSize 2 fails the size check below.
            if (entry.GetType() == typeof(Dictionary<object, object>))
            {
                count = ((Dictionary<object, object>)entry).Count;
            }
            else if (entry.GetType() == typeof(object[]))
            {
                count = ((object[])entry).Length;
            }
            else
            {
                throw new ArgumentException("Invalid type passed", nameof(entry));
            }

            if (desiredSize != count)
            {
                throw new ArgumentException("The size does not match with expected one", nameof(entry));
            }
        }
    }
}
