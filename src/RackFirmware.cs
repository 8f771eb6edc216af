using System.IO;

namespace RackUtils
{
    /// <summary>
    /// Firmware file for the rack itself, kept apart from panel firmware.
    /// </summary>
    public class RackFirmware : Firmware
    {
        public RackFirmware(FileInfo fileInfo, string version) : base(fileInfo, version)
        {
        }

        // property: Description - overrides from Firmware
        public override string Description
        {
            get
            {
                // Prefixes the base description so the file reads as rack firmware in listings.
                return "Rack " + BaseDescription;
            }
        } // Description Property

    } // RackFirmware Class

} // RackUtils Namespace
