namespace Brinotec.Infrastructure.Constants
{
    /// <summary>
    /// List of package constants the Web API uses
    /// </summary>
    /// <remarks>
    /// Use IQuery.Execute call in repository classes to reference these
    /// </remarks>
    public class Packages
    {
    }
}
