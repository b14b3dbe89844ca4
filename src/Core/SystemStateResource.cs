namespace NationalInstruments.Skyline.SystemsStateManager.Core
{
    using System;

    /// <summary>
    /// System state resource information
    /// </summary>
    internal static class SystemStateResource
    {
        /// <summary>
        /// Resource type
        /// </summary>
        public static String Type = "SystemState";
    }
}
