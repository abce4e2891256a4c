/*
 * Holds a literal filter operand as given and renders it as text through
 * ConstantValueHelper.Value, the same formatting the where parser uses for constants.
 */
using QueryProvider.Helpers;

namespace QueryProvider.Clauses
{
    public class WhereFilterConstantMember : WhereFilterMember
    {
        public WhereFilterConstantMember(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }

        public override string ToString()
        {
            return ConstantValueHelper.Value(this.Value);
        }
    }
}
