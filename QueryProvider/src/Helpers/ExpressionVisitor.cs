namespace QueryProvider.Helpers {
    /// <summary>
    /// Base of the query visitors: walks an expression tree with the framework's visitor, whose
    /// VisitConstant, VisitBinary and VisitMethodCall the parsers override.
    /// </summary>
    public abstract class ExpressionVisitor : System.Linq.Expressions.ExpressionVisitor {
    }
}
