using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when a request or an operation is given an argument it cannot use.
    /// </summary>
    public class InvalidArgumentException : Exception
    {
    }
}
