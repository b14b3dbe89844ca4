using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when a state file is not valid YAML.
    /// </summary>
    public class StateInvalidYamlFormatException : Exception
    {
        public StateInvalidYamlFormatException(Exception inner) : base(inner?.Message, inner)
        {
        }
    }
}
