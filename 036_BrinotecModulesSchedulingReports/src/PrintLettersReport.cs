namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The batch print of appointment letters offered in the report list: the appointment letters report, for the
    /// appointments (or patients) and letter type chosen in its parameters.
    /// </summary>
    public class PrintLettersReport : PrintApptLettersReport
    {
    }
}
