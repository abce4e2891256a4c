namespace Brinotec.Common
{
    /// <summary>
    /// Marks a class mapped as a component of its owner.
    /// </summary>
    public interface IModelComponent
    {
    }
}
