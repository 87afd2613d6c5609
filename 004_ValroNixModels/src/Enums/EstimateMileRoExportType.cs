using ValroNix.Models.Enums;

namespace ValroNix.Models.Enums
{
    /// <summary>
    /// Export target format; CccExport is 0, the default.
    /// </summary>
    public enum EstimateMileRoExportType
    {
        CccExport = 0,
        AudatexExport = 1
    }
}
