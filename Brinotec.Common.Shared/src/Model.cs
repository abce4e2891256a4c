namespace Brinotec.Common
{
    /// <summary>
    /// Base of the read models: the record id under the name ID.
    /// </summary>
    public abstract class Model<T>
    {
        public virtual T ID { get; set; }

        /// <summary>
        /// True while the record is not stored yet (no id).
        /// </summary>
        public virtual bool Transient
        {
            get { return Equals(ID, default(T)); }
        }
    }
}
