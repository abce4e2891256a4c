/*
 * Carries the typed search text and the requested page number for an auto-complete search command.
 */
namespace Brinotec.Client.Infrastructure.Commands
{
    public class AutoCompleteSearchCommandArgs
    {
        public string SearchText { get; set; }
        public int PageNumber { get; set; }
    }
}
