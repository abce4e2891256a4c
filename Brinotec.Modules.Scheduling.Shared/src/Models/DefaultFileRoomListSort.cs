namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// How the file room list of a site is sorted by default.
    /// </summary>
    public class DefaultFileRoomListSort
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
