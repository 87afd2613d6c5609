using ValroNix.Models.Enums;

namespace ValroNix.Models.Enums
{
    /// <summary>
    /// MileRoExport is 0, so an unset value picks that workflow.
    /// </summary>
    public enum WorkFileSubmitWorkflowType
    {
        MileRoExport = 0,
        ValroNixExport = 1,
        ConfirmFileSent = 2
    }
}
