namespace NationalInstruments.Skyline.SystemsStateManager.SaltState.Converters
{
    /// <summary>
    /// Interface for a Salt state converter.
    /// </summary>
    public interface IConverter
    {
        /// <summary>
        /// Determines if this converter supports the given object type.
        /// </summary>
        /// <typeparam name="T">The object type</typeparam>
        /// <returns>True if the object type is supported, otherwise false</returns>
        bool SupportsObjectType<T>();
    }
}
