/*
 * Builds filter text for Microsoft SQL Server. The four string-matching operators get their own
 * templates built from Left, Right, CharIndex and Lower. For those operators the operator slot is
 * left empty, and all other operators fall through to the base formatter. Parameter and field
 * placeholders are numbered @paramN and @fieldN.
 */
using System;
using System.Windows;

namespace Xceed.Silverlight.Data
{
  public class MsSqlFilterExpressionFormatter : SqlFilterExpressionFormatter
  {

    int m_parameterNumber; 
    int m_fieldNumber;

    #region Constructor

    public MsSqlFilterExpressionFormatter(FilterExpressionBase expression, DataSourceProvider dataSourceProvider)
      : base(expression, dataSourceProvider)
		{   
		}

    #endregion

    #region Methods ovewrites
    protected override void Initialize()
    {
      // Restarting the counter makes the first parameter of each pass @param1; the field counter
      // is not reset here.
      m_parameterNumber = 0;
      base.Initialize();
    }

    protected override string GetFormat(FilterExpression expression)
    {
      switch (expression.FilterOperator)
      {
        case FilterOperator.StartsWith:
          // A null IsCaseSensitive is treated as case-sensitive. The case-insensitive forms wrap
          // both the field and the value in Lower.
          if (expression.IsCaseSensitive ?? true)
          {
            // The field goes in slot 0 and the value in slot 2. Slot 1 gets GetFilterOperator's
            // result, which is empty for this operator.
            return "{1}Left({0}, Len({2})) = {2}";
          }
          else
          {
            return "{1}Left(Lower({0}), Len({2})) = Lower({2})";
          }

        case FilterOperator.EndsWith:
          if (expression.IsCaseSensitive ?? true)
          {
            return "{1}Right({0}, Len({2})) = {2}";
          }
          else
          {
            return "{1}Right(Lower({0}), Len({2})) = Lower({2})";
          }

        case FilterOperator.Contains:
          if (expression.IsCaseSensitive ?? true)
          {
            // CharIndex returns a position starting at 1, or 0 when not found. Contains looks for
            // the value inside the field, while ContainedIn swaps the arguments.
            return "{1}CharIndex({2}, {0}) > 0";
          }
          else
          {
            return "{1}CharIndex(Lower({2}), Lower({0})) > 0";
          }

        case FilterOperator.ContainedIn:
          if (expression.IsCaseSensitive ?? true)
          {
            return "{1}CharIndex({0}, {2}) > 0";
          }
          else
          {
            return "{1}CharIndex(Lower({0}), Lower({2})) > 0";
          }

        default:
          return base.GetFormat(expression);
      }
    }

    protected override string GetFilterOperator(FilterExpression expression)
    {
      switch (expression.FilterOperator)
      {
        case FilterOperator.StartsWith:
        case FilterOperator.EndsWith:
        case FilterOperator.Contains:
        case FilterOperator.ContainedIn:
          return string.Empty;

        default:
          return base.GetFilterOperator(expression);
      }
    }

    protected override string CreateNewParameterId()
    {
      // The counter goes up before formatting, so the ids run @param1, @param2, and so on.
      m_parameterNumber++;
      return string.Format("@param{0}", m_parameterNumber);
    }

    protected override string CreateNewFieldId()
    {
      m_fieldNumber++;
      return String.Format("@field{0}", m_fieldNumber);
    }
    #endregion

  }
}
