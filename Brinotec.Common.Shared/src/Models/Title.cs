/*
 * Reference data for a title: Id, Name, Code and an Inactive flag.
 */
namespace Brinotec.Common.Models
{
    /// <summary>
    /// A person's title.
    /// </summary>
    public class Title : IReferenceData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool Inactive { get; set; }
    }
}
