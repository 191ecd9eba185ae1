/*
 * Groups identifying strings for a machine: serial numbers, MAC address, PC type and version.
 */
using System;

namespace TrayBox.Model
{
    public class SystemInfo
    {
        public string SN { get; set; }

        public string SuperSN { get; set; }

        public string Mac { get; set; }

        public string PcType { get; set; }

        public string Version { get; set; }
    }
}
