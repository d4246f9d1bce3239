// Stand-in for the controller API's system information: name, serial number, installed options
// and additional options of the simulated controller (simulation.txt).

using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.SystemInfoDomain
{
    /// <summary>An additional option installed on the controller.</summary>
    public class AdditionalOption
    {
        internal AdditionalOption(string name, Version version)
        {
            Name = name;
            VersionInfo = version;
        }

        /// <summary>Option name.</summary>
        public string Name { get; private set; }

        /// <summary>Option version.</summary>
        public Version VersionInfo { get; private set; }
    }

    /// <summary>Information on the controller system.</summary>
    public static class SystemInfo
    {
        /// <summary>System name.</summary>
        public static string SystemName
        {
            get { return SimState.Current.SystemName; }
        }

        /// <summary>Serial number.</summary>
        public static string SerialNumber
        {
            get { return SimState.Current.SerialNumber; }
        }

        /// <summary>The additional options with their versions.</summary>
        public static AdditionalOption[] AdditionalOptions
        {
            get { return SimState.Current.AdditionalOptions.ConvertAll(o => new AdditionalOption(o.Key, o.Value)).ToArray(); }
        }

        /// <summary>True when the option (e.g. "623-1 Multitasking") is installed.</summary>
        public static bool IsOptionPresent(string option)
        {
            return SimState.Current.Options.Exists(o => o.Equals(option, StringComparison.OrdinalIgnoreCase));
        }
    }
}
