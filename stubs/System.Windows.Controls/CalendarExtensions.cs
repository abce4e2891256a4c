// Stand-in for the member Silverlight Toolkit's CalendarSelectionMode has and WPF's lacks: SingleWeek.
namespace System.Windows.Controls
{
    public static class CalendarExtensions
    {
        extension(CalendarSelectionMode)
        {
            /// <summary>
            /// A whole week at once. A WPF Calendar never takes this value, so code that tests for it
            /// keeps to its other branches.
            /// </summary>
            public static CalendarSelectionMode SingleWeek
            {
                get { return (CalendarSelectionMode)4; }
            }
        }
    }
}
