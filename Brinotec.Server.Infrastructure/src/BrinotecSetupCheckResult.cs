/*
 * Carries one setup check outcome: its name, status text and explanatory message.
 */
namespace Brinotec.Infrastructure
{
    public class BrinotecSetupCheckResult
    {
        public string Region { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
