namespace Brinotec.Common
{
    /// <summary>
    /// Base of the read models: the record id under the name ID.
    /// </summary>
    public abstract class Model<T>
    {
        public virtual T ID { get; set; }
    }
}
