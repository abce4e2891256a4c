namespace Brinotec.Common
{
    /// <summary>
    /// A code-table entry served through ReferenceData lists.
    /// </summary>
    public interface IReferenceData
    {
        string Id { get; set; }

        string Name { get; set; }

        string Code { get; set; }

        bool Inactive { get; set; }
    }
}
