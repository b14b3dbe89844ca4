/*
 * Resolves scalar strings as a 32-bit int. Int32Converter is tried first, reading decimal and 0x
 * hex, then a 0o octal prefix. Any failure gives null rather than an exception, so the manager
 * moves on to the double resolver.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    class IntegerTypeResolver : DataTypeResolverBase
    {
        public override Type GetResolverType()
        {
            return typeof(int);
        }

        public override object GetValue(object inputValue)
        {
            string value = inputValue as string;
            if (value == null)
            {
                return null;
            }
            // Example: 3000000000 is out of range and has no octal prefix, so both steps give null
            // and the double resolver takes it.
            var intValue = GetIntegerAndHexaValue(value);
            if (intValue != null)
            {
                return intValue;
            }
            return GetOctalValue(value);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Dot net bug of ConvertFromString method")]
        private object GetIntegerAndHexaValue(string inputValue)
        {
            try
            {
                // Every exception is swallowed, so any text this converter cannot read gives null.
                return new Int32Converter().ConvertFromString(inputValue);
            }
            catch (Exception)
            { }
            return null;
        }

        private object GetOctalValue(string inputValue)
        {
            try
            {
                // Example: 0o17 gives 15. A leading-zero form such as 017 was already read as
                // decimal 17 by Int32Converter.
                if (inputValue.StartsWith("0o", StringComparison.OrdinalIgnoreCase))
                {
                    // A prefix with no valid octal digits after it, such as "0o9", throws a
                    // FormatException, and one with nothing after it an ArgumentException; both are
                    // caught below so the scalar stays a string.
                    return Convert.ToInt32(inputValue.Substring(2), 8);
                }
            }
            catch (InvalidCastException)
            { }
            catch (ArgumentException)
            { }
            catch (InvalidOperationException)
            { }
            catch (OverflowException)
            { }
            catch (FormatException)
            { }
            return null;
        }
    }
}
