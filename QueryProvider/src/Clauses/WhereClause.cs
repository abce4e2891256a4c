using System;
using System.Text;

namespace QueryProvider.Clauses
{
    /// <summary>
    /// Represents the $filter clause.
    /// </summary>
    public class WhereClause : QueryClause
    {
        /// <summary>
        /// Initializes a new instance of the WhereClause class.
        /// </summary>
        /// <param name="leftHandSide">The left-hand side of the filter.</param>
        /// <param name="rightHandSide">The right-hand side of the filter.</param>
        public WhereClause(WhereFilterMember leftHandSide, WhereFilterMember rightHandSide)
            : this(leftHandSide, rightHandSide, WhereFilterOperator.Equals)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WhereClause class.
        /// </summary>
        /// <param name="leftHandSide">The left-hand side of the filter.</param>
        /// <param name="rightHandSide">The right-hand side of the filter.</param>
        /// <param name="operator">The operator of the filter.</param>
        public WhereClause(WhereFilterMember leftHandSide, WhereFilterMember rightHandSide, WhereFilterOperator @operator)
            : base(QueryClauseType.Where)
        {
            // Both sides are required; the operator defaults to Equals only through the
            // two-argument constructor.
            if (leftHandSide == null)
            {
                throw new ArgumentException("The filter's left-hand side value must be specified", "leftHandSide");
            }

            if (rightHandSide == null)
            {
                throw new ArgumentException("The filter's right-hand side value must be specified", "rightHandSide");
            }

            this.LeftHandSide = leftHandSide;
            this.RightHandSide = rightHandSide;
            this.Operator = @operator;
        }

        public WhereFilterMember LeftHandSide { get; private set; }

        public WhereFilterMember RightHandSide { get; private set; }

        public WhereFilterOperator Operator { get; private set; }

        /// <summary>
        /// Contains maps to "contains" here, while the expression parser writes "substringof" for
        /// the same operator. Any value outside the enum throws.
        /// </summary>
        private static string OperatorString(WhereFilterOperator op)
        {
            switch (op)
            {
                case WhereFilterOperator.Equals:
                    return "eq";

                case WhereFilterOperator.NotEquals:
                    return "ne";

                case WhereFilterOperator.GreaterThan:
                    return "gt";

                case WhereFilterOperator.LessThan:
                    return "lt";

                case WhereFilterOperator.GreaterThanOrEqualTo:
                    return "ge";

                case WhereFilterOperator.LessThanOrEqualTo:
                    return "le";

                case WhereFilterOperator.StartsWith:
                    return "startswith";

                case WhereFilterOperator.EndsWith:
                    return "endswith";

                case WhereFilterOperator.Contains:
                    return "contains";

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Appends nothing; the filter text comes from the expression parser.
        /// </summary>
        public override StringBuilder BuildCommand(StringBuilder sb)
        {
            return base.BuildCommand(sb);
        }
    }
}
