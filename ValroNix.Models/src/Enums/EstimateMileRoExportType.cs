using ValroNix.Models.Enums;

namespace ValroNix.Models.Enums
{
    /// <summary>
    /// Export target format; CccExport is 0, the default.
    /// </summary>
    public enum EstimateMileRoExportType
    {
        CccExport = 0,
        AudatexExport = 1,
        // The names the export buttons use for the two formats.
        CCCOne = CccExport,
        AudatexNexus = AudatexExport
    }
}
