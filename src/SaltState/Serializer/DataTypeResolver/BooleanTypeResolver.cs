/*
 * Reads a YAML scalar string as a boolean. bool.TryParse's true and false, in any case, are tried
 * first, then yes and no. Any other text, or input that is not a string, gives null so the next
 * resolver can try.
 */
using System;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    public class BooleanTypeResolver : DataTypeResolverBase
    {
        public override Type GetResolverType()
        {
            return typeof(bool);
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
                bool booleanValue;
                if (bool.TryParse(value, out booleanValue))
                {
                    return booleanValue;
                }
                // The comparison ignores case, so YES and No also match. Forms such as on, off, y
                // and n stay unresolved.
                if (string.Compare(value, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                if (string.Compare(value, "no", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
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
