namespace QueryProvider.Clauses
{
    public class WhereFilterPropertyMember : WhereFilterMember
    {
        /// <summary>
        /// Initializes a new instance of the WhereFilterPropertyMember class.
        /// </summary>
        /// <param name="name">The name to use in the value.</param>
        public WhereFilterPropertyMember(string name)
            : this(name, WhereFilterCaseSensitivity.None)
        {
        }

        /// <summary>
        /// The name may be a slash-separated path such as Address/City and is not validated. The
        /// case conversion is stored but not reflected in ToString.
        /// </summary>
        public WhereFilterPropertyMember(string name, WhereFilterCaseSensitivity caseSensitivity) 
        {
            this.PropertyName = name;
            this.CaseSensitivity = caseSensitivity;
        }

        public string PropertyName { get; private set; }

        public WhereFilterCaseSensitivity CaseSensitivity { get; private set; }

        public override string ToString()
        {
            return this.PropertyName;
        }
    }
    
}
