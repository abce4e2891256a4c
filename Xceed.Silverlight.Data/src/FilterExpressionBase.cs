using System;

namespace Xceed.Silverlight.Data
{
    /// <summary>
    ///   <para>Provides the base class for all the filter expressions that can be used to make queries.</para>
    /// </summary>
    /// <remarks>
    ///   <para>A filter expression represents an expression for filtering some sequence of elements.</para>
    /// </remarks>
    [System.Diagnostics.DebuggerDisplayAttribute( "FilterBy = {DebuggerDisplayString}" )]
    public abstract class FilterExpressionBase
    {
        #region private members

        /// <summary>
        /// Becomes true only through Freeze and is never reset.
        /// </summary>
        private bool m_isFrozen;

        #endregion

        #region internal abstract methods

        /// <summary>
        ///   Clones the object.
        /// </summary>
        internal abstract FilterExpressionBase Clone();
        
        /// <summary>
        ///   Accepts a <see cref="FilterExpressionVisitor"/> .
        /// </summary>
        /// <param name="visitor">Filter expression visitor.</param>
        internal abstract void Accept(FilterExpressionVisitor visitor);

        #endregion

        #region constructors

        /// <summary>
        /// Internal, so only types in this assembly can derive from the base.
        /// </summary>
        internal FilterExpressionBase()
        {
        }

        #endregion

        #region internal properties

        /// <summary>
        ///   Indicates if the filter expression is frozen.
        /// </summary>
        internal bool IsFrozen
        {
            get { return m_isFrozen; }
        }

        /// <summary>
        ///   Gets the debugger display string for a filter expression.
        /// </summary>
        internal string DebuggerDisplayString
        {
            get
            {
                // A new formatter is built on every debugger evaluation; nothing is cached, so the
                // summary always reflects the current state.
                FilterExpressionFormatter formatter = new Xceed.Silverlight.Data.DebuggerDisplayFilterExpressionFormatter( this );
                return formatter.ToString();
            }
        }
        #endregion

        #region public methods

        /// <summary>
        ///   Equals equality operator.
        /// </summary>
        /// <param name="left">Left expression.</param>
        /// <param name="right">Right expression.</param>
        /// <returns>true when equals.</returns>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public static bool operator ==( FilterExpressionBase left, FilterExpressionBase right )
        {
            // object.Equals handles null on either side and then calls the virtual Equals, so a
            // subclass that overrides Equals changes what == means. Calling left == right here
            // would recurse into this operator.
            return object.Equals( left, right );
        }

        /// <summary>
        ///   Not equals equality operator.
        /// </summary>
        /// <param name="left">Left expression.</param>
        /// <param name="right">Right expression.</param>
        /// <returns>true when not equals.</returns>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public static bool operator !=( FilterExpressionBase left, FilterExpressionBase right )
        {
            return ( !object.Equals( left, right ) );
        }

        /// <summary>
        ///   Serves as a hash function for a particular type.
        /// </summary>
        /// <returns> A hash code for the current System.Object.</returns>
        public override int GetHashCode()
        {
            // Kept consistent with Equals: both fall back to reference identity unless a subclass
            // overrides both together.
            return base.GetHashCode();
        }

        /// <summary>
        ///   Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns> 
        public override bool Equals( object obj )
        {
            // By default two distinct expressions with the same content are not equal; only the
            // same instance is.
            return base.Equals( obj );
        }
        #endregion

        #region internal methods
        /// <summary>
        ///   Freezes a filter expression.
        /// </summary>
        internal void Freeze()
        {
            // Freezing is idempotent: a second call returns here without calling FreezeOverride
            // again.
            if( m_isFrozen )
                return;

            // The override runs before the flag is set, so a subclass can still change its own
            // state (for example, freezing child expressions) while IsFrozen is false.
            FreezeOverride();
            m_isFrozen = true;
        }

        /// <summary>
        ///   Freezes a filter expression.
        /// </summary>
        internal virtual void FreezeOverride()
        { 
        }
        #endregion
    }
}
