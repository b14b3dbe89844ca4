using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    /// <summary>
    /// Accepts a YAML timestamp, which starts with a year-month-day date, as DateTime.TryParse
    /// reads it under the invariant culture; it is tried last, after the numeric resolvers.
    /// </summary>
    class DateTimeTypeResolver : DataTypeResolverBase
    {
        public override Type GetResolverType()
        {
            return typeof(DateTime);
        }

        public override object GetValue(object inputValue)
        {
            try
            {
                string value = inputValue as string;
                if (value == null)
                {
                    return null;
                }
                DateTime dateTimeValue;
                if (Regex.IsMatch(value, @"^\d{4}-\d{1,2}-\d{1,2}") && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue))
                {
                    return dateTimeValue;
                }
            }
            catch (ArgumentException)
            { }
            catch (NotSupportedException)
            { }
            return null;
        }
    }
}
