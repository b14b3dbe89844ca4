using System;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    /// <summary>
    /// Accepts whatever DateTime.TryParse accepts under the current culture; it is tried last,
    /// after the numeric resolvers.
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
                if (DateTime.TryParse(value, out dateTimeValue))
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
