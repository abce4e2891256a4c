namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The closing section of an appointment letter: LetterReport, handed rpIsHeader False.
    /// </summary>
    public class FinalSectonLetter : LetterReport
    {
    }
}
