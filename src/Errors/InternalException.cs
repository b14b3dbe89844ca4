using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when an operation fails for a reason the caller cannot correct.
    /// </summary>
    public class InternalException : Exception
    {
    }
}
