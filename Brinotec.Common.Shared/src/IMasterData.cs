namespace Brinotec.Common
{
    /// <summary>
    /// Marks master-data records: cached read-write and kept writable.
    /// </summary>
    public interface IMasterData
    {
    }
}
