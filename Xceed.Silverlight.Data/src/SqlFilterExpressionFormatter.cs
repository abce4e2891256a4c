/*
 * Formats a filter expression as SQL-style condition text in which member names and non-null
 * values never appear directly: each member gets an @fieldN id and each value a {N} id, and the
 * id-to-name and id-to-value pairs travel with the text in SqlFilterExpressionResult. The
 * expression is first preprocessed against the data source provider, and when that marks the
 * filter as matching nothing, GetResult appends the always-false text from
 * GetEmptyResultExpression.
 */
namespace Xceed.Silverlight.Data {
    using System;
    using System.Collections.Generic;
    using System.Text;

    public abstract class SqlFilterExpressionFormatter : FilterExpressionFormatter {
        private DataSourceProvider m_dataSourceProvider;
        private FilterExpressionPreProcessorResult m_result;
        private int m_parameterNumber;
        private int m_fieldNumber;
        private List<KeyValuePair<string, object>> m_parameters = new List<KeyValuePair<string, object>>();
        private List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        
        protected SqlFilterExpressionFormatter(FilterExpressionBase expression, DataSourceProvider dataSourceProvider) 
                : base(expression) {
            if ((dataSourceProvider == null)) {
                throw new System.ArgumentNullException("dataSourceProvider");
            }
            this.m_dataSourceProvider = dataSourceProvider;
        }

        protected List<KeyValuePair<string, object>> Parameters {
            get {
                return this.m_parameters;
            }
        }

        protected List<KeyValuePair<string, string>> Fields {
            get {
                return this.m_fields;
            }
        }

        public SqlFilterExpressionResult GetResult() {
            this.Visit();
            if ((this.m_result.Target == PreProcessResult.TargetNone)) {
                this.PartialResult.Append(this.GetEmptyResultExpression());
            }
            return new SqlFilterExpressionResult(this.PartialResult.ToString(), this.m_parameters, this.m_fields);
        }

        /// <summary>
        /// Clears the collected parameters and restarts parameter ids at {0}.
        /// </summary>
        protected override void Initialize() {
            this.m_parameters.Clear();
            this.m_parameterNumber = 0;
            base.Initialize();
        }

        protected sealed override FilterExpressionBase GetFirstExpression() {
            FilterExpressionBase expression = base.GetFirstExpression();
            FilterExpressionPreProcessor preProcessor = new FilterExpressionPreProcessor(expression, this.m_dataSourceProvider);
            this.m_result = preProcessor.GetResult();
            return this.m_result.Expression;
        }

        protected override string GetFormat() {
            return "({0})";
        }

        protected override string GetFormat(FilterExpression expression) {
            // Three space-separated slots, for text such as @field0 >= {0} built from the member,
            // operator and value pieces below.
            return "{0} {1} {2}";
        }

        protected override string GetFormat(AndFilterExpression expression) {
            return SqlFilterExpressionFormatter.GetFormat(expression, "And");
        }

        protected override string GetFormat(OrFilterExpression expression) {
            return SqlFilterExpressionFormatter.GetFormat(expression, "Or");
        }

        protected override string GetFormat(NotFilterExpression expression) {
            return "Not {0}";
        }

        protected override string GetMemberName(FilterExpression expression) {
            string fieldName = expression.MemberName;
            string fieldId = this.CreateNewFieldId();
            this.m_fields.Add(new KeyValuePair<string, string>(fieldId, fieldName));
            return fieldId;
        }

        protected override string GetFilterOperator(FilterExpression expression) {
            switch (expression.FilterOperator) {
                case FilterOperator.Equal:
                    // A null value reads as "is null" rather than "= null", since SQL equality
                    // with null never holds.
                    if ((expression.Value == null)) {
                        return "is";
                    }
                    return "=";
                case FilterOperator.NotEqual:
                    if ((expression.Value == null)) {
                        return "is not";
                    }
                    return "<>";
                case FilterOperator.GreaterThan:
                    return ">";
                case FilterOperator.GreaterThanOrEqual:
                    return ">=";
                case FilterOperator.LessThan:
                    return "<";
                case FilterOperator.LessThanOrEqual:
                    return "<=";
            }
            // String operators such as Contains and StartsWith have no mapping and land here.
            throw new System.ArgumentException("An unknown filter operator has been specified.", "expression");
        }

        protected override string GetValue(FilterExpression expression) {
            object value = expression.Value;
            // Null becomes literal text rather than a parameter, so no parameter entry is added
            // for it.
            if ((value == null)) {
                return this.GetNullValue();
            }
            string paramId = this.CreateNewParameterId();
            this.m_parameters.Add(new KeyValuePair<string, object>(paramId, value));
            return paramId;
        }

        protected override string GetNullValue() {
            return "null";
        }

        /// <summary>
        /// Subclasses can override this to supply their own always-false condition.
        /// </summary>
        protected virtual string GetEmptyResultExpression() {
            return "1 <> 1";
        }

        /// <summary>
        /// Ids run {0}, {1}, {2} and so on in the order values are visited.
        /// </summary>
        protected virtual string CreateNewParameterId() {
            string paramId = string.Concat("{", this.m_parameterNumber, "}");
            this.m_parameterNumber++;
            return paramId;
        }

        protected virtual string CreateNewFieldId() {
            string fieldId = string.Concat("@field", this.m_fieldNumber);
            this.m_fieldNumber++;
            return fieldId;
        }

        /// <summary>
        /// Joins one numbered slot per child with the operator word; three children give {0} And
        /// {1} And {2}, and no children give an empty string.
        /// </summary>
        private static string GetFormat(FilterExpressionOperator expression, string operatorGlyph) {
            StringBuilder builder = new StringBuilder();
            int count = expression.ChildExpressions.Count;
            for (int i = 0; (i < count); i++) {
                if ((i > 0)) {
                    builder.Append(" ").Append(operatorGlyph).Append(" ");
                }
                builder.Append("{").Append(i).Append("}");
            }
            return builder.ToString();
        }
    }
}
