/*
 * Resolves scalar strings as double and gives null for input that is not a string. In the manager
 * it runs after the integer resolver, so it mostly receives decimals, exponents and integers too
 * large for int.
 */
using System;
using System.Globalization;

namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Serializer.DataTypeResolver
{
    /// <summary>
    /// Extends double.TryParse, with the invariant culture and no group separators, with the YAML
    /// spellings .inf, +.inf, -.inf and .nan, ignoring case.
    /// </summary>
    public class DoubleTypeResolver : DataTypeResolverBase
    {
        public override Type GetResolverType()
        {
            return typeof(double);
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
                double doubleValue = 0;
                // NumberStyles.Float allows surrounding whitespace, a sign, a decimal point and an
                // exponent, but not thousands separators. So 1e3 gives 1000 and 1,000 fails. The
                // invariant culture also accepts Infinity and NaN here.
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                {
                    return doubleValue;
                }
                // Reached only after TryParse fails. Ignoring case lets -.INF and .NaN match.
                if (string.Compare(value, "-.inf", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return Double.NegativeInfinity;
                }
                if (string.Compare(value, ".nan", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return Double.NaN;
                }
                if (string.Compare(value, ".inf", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(value, "+.inf", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return Double.PositiveInfinity;
                }
            }
            catch (NotSupportedException)
            { }
            catch (ArgumentException)
            { }
            catch (InvalidCastException)
            { }
            // Null for anything else, so the scalar falls through to the date-time resolver.
            return null;
        }
    }
}
