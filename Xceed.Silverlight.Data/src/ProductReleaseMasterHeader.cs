/*
 * Supplies the small query objects the data layer passes around and two thin wrappers over the
 * data source and its enumerator. Filter trees, including the OR node defined here, are turned
 * into delegates by PredicateBuilder, which asks its nested ExpressionBuilder for a LINQ
 * expression tree and compiles it. When there is no filter or no tree, it falls back to a
 * predicate that accepts every item. Skip, take, sort, stat and SQL-filter objects check their
 * arguments once in the constructor and stay read-only afterwards. DataSourceWrapper forwards
 * calls to one DataSource, hands out DataSourceEnumeratorWrapper instances, and relays two of the
 * source's events with itself as sender.
 */
namespace Xceed.Silverlight.Data {
  /// <summary>
  /// A filter operator node whose child list, equality and debugger text live in
  /// FilterExpressionOperator; this class adds only construction, type-narrowed equality, cloning
  /// and visiting.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("FilterBy = {DebuggerDisplayString}")]
  public sealed class OrFilterExpression : FilterExpressionOperator {
    /// <summary>
    /// The children are handed to the base operator as given; the order of the array is kept for
    /// cloning.
    /// </summary>
    public OrFilterExpression(params FilterExpressionBase[] expressions) :  base(expressions) {
    }
    
    
    public OrFilterExpression(global::System.Collections.Generic.IEnumerable<FilterExpressionBase> expressions) :  base(expressions) {
    }
    
    public OrFilterExpression() {
    }
    
    /// <summary>
    /// Defers to the base hash so it stays consistent with Equals, which also defers to the base
    /// comparison.
    /// </summary>
    public override int GetHashCode() {
        return base.GetHashCode();
    }
    
    /// <summary>
    /// The "as" cast turns any object that is not an OrFilterExpression into null before the base
    /// comparison. An operator of another kind with the same children is therefore never passed
    /// through as itself.
    /// </summary>
    public override bool Equals(object obj) {
        return base.Equals(obj as OrFilterExpression);
    }
    
    /// <summary>
    /// Builds a new OrFilterExpression whose children are each child's own Clone() result, in the
    /// same order. For example, three children give a three-element array filled at indexes 0, 1
    /// and 2.
    /// </summary>
    internal override FilterExpressionBase Clone() {
        global::System.Collections.Generic.IList<FilterExpressionBase> expressions = this.ChildExpressions;
        // The count is read once before the loop, so the child list must not change while it is
        // being cloned.
        int count = ((global::System.Collections.Generic.ICollection<FilterExpressionBase>)(expressions)).Count;
        FilterExpressionBase[] clonedExpressions = new FilterExpressionBase[count];
        for (int index = 0; index < count; index++) {
            clonedExpressions[index] = expressions[index].Clone();
        }
        return new OrFilterExpression(clonedExpressions);
    }
    
    /// <summary>
    /// Marked so the debugger steps over this dispatch method. A null visitor is ignored rather
    /// than rejected.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute]
    internal override void Accept(FilterExpressionVisitor visitor) {
        if (visitor != null) {
            visitor.Visit(this);
        }
    }
  }
  /// <summary>
  /// Compiles one filter expression, fixed at construction and possibly null, into Func delegates.
  /// Every overload falls back to an always-true predicate when there is no expression or no tree.
  /// </summary>
  public class PredicateBuilder {
    
    /// <summary>
    /// Null is allowed here; each ToPredicate overload checks for it and returns DefaultPredicate
    /// without building anything.
    /// </summary>
    private readonly FilterExpressionBase m_expression;
    
    public PredicateBuilder(FilterExpressionBase expression) {
        this.m_expression = expression;
    }
    
    /// <summary>
    /// Public entry point: passes isRawDataItem as false, so the core uses the builder's
    /// parameterless ToExpression&lt;T&gt;. The typeof(T) and null resolver are then not consulted.
    /// </summary>
    public global::System.Func<T, bool> ToPredicate<T>() {
        return ToPredicate<T>(this.m_expression, typeof(T), false, ((global::System.Func<string, global::System.Type>)(null)));
    }
    
    /// <summary>
    /// Raw-data path: the caller supplies the underlying item type and a function that maps a
    /// member name to its Type. Both go to ToExpression&lt;T&gt; for building the tree.
    /// </summary>
    internal global::System.Func<T, bool> ToPredicate<T>(global::System.Type dataItemUnderlyingType, global::System.Func<string, global::System.Type> getDataMemberType) {
        return ToPredicate<T>(this.m_expression, dataItemUnderlyingType, true, getDataMemberType);
    }
    
    /// <summary>
    /// For callers that know the item type only at run time. It wraps the typed tree in a lambda
    /// taking object, casts the argument to itemType, and invokes the tree on it.
    /// </summary>
    internal global::System.Func<object, bool> ToPredicate(global::System.Type itemType) {
        if (this.m_expression == null) {
            return new global::System.Func<object, bool>(DefaultPredicate<object>);
        }
        // The outer lambda's single parameter is typed object so the compiled result fits
        // Func<object, bool>.
        global::System.Linq.Expressions.ParameterExpression targetObject = global::System.Linq.Expressions.Expression.Parameter(typeof(object), default(string));
        PredicateBuilder.ExpressionBuilder expressionBuilder = new PredicateBuilder.ExpressionBuilder(this.m_expression);
        global::System.Linq.Expressions.Expression predicateExpression = expressionBuilder.ToExpression(itemType);
        // A null tree is handled like a missing filter, so every item passes.
        if ((object)predicateExpression == null) {
            return new global::System.Func<object, bool>(DefaultPredicate<object>);
        }
        global::System.Linq.Expressions.Expression targetExpression = targetObject;
        // When itemType is object no conversion is inserted. Otherwise the compiled cast runs on
        // every call, so an item of another type makes the delegate throw instead of returning
        // false.
        if (targetExpression.Type != itemType) {
            targetExpression = global::System.Linq.Expressions.Expression.Convert(targetExpression, itemType);
        }
        // Invoking the typed predicate tree on the converted argument yields the boolean body of
        // the outer lambda.
        global::System.Linq.Expressions.Expression itemExpression = global::System.Linq.Expressions.Expression.Invoke(predicateExpression, new global::System.Linq.Expressions.Expression[] {
                    targetExpression});
        global::System.Linq.Expressions.LambdaExpression lambdaExpression = global::System.Linq.Expressions.Expression.Lambda(itemExpression, new global::System.Linq.Expressions.ParameterExpression[] {
                    targetObject});
        // Each call compiles a new delegate. Callers that filter repeatedly should keep the
        // returned Func rather than calling this again.
        return ((global::System.Func<object, bool>)(lambdaExpression.Compile()));
    }
    
    /// <summary>
    /// Shared core of both generic overloads. isRawDataItem chooses which ToExpression&lt;T&gt;
    /// overload the builder uses; dataItemUnderlyingType and getDataMemberType matter only on the
    /// raw path.
    /// </summary>
    private static global::System.Func<T, bool> ToPredicate<T>(FilterExpressionBase expression, global::System.Type dataItemUnderlyingType, bool isRawDataItem, global::System.Func<string, global::System.Type> getDataMemberType) {
        if (expression == null) {
            return new global::System.Func<T, bool>(DefaultPredicate<T>);
        }
        PredicateBuilder.ExpressionBuilder expressionBuilder = new PredicateBuilder.ExpressionBuilder(expression);
        global::System.Linq.Expressions.Expression<global::System.Func<T, bool>> predicateExpression;
        if (isRawDataItem) {
            predicateExpression = expressionBuilder.ToExpression<T>(dataItemUnderlyingType, getDataMemberType);
        }
        else {
            predicateExpression = expressionBuilder.ToExpression<T>();
        }
        // The object cast forces a plain reference test for null. A null tree again means "no
        // filtering" and yields DefaultPredicate.
        if ((object)predicateExpression == null) {
            return new global::System.Func<T, bool>(DefaultPredicate<T>);
        }
        return predicateExpression.Compile();
    }
    
    /// <summary>
    /// Pass-all predicate returned whenever there is nothing to filter by, so an empty filter keeps
    /// every item.
    /// </summary>
    private static bool DefaultPredicate<T>(T item) {
        return true;
    }
    
    /// <summary>
    /// Overrides only CreateTautology, returning null instead of a tree. The ToPredicate methods
    /// above already map a null tree to DefaultPredicate, so no pass-all lambda needs compiling.
    /// </summary>
    private class ExpressionBuilder : PredicateExpressionBuilder {
      
      internal ExpressionBuilder(FilterExpressionBase expression) :  base(expression) {
      }
      
      protected override global::System.Linq.Expressions.Expression<global::System.Func<T, bool>> CreateTautology<T>() {
        return ((global::System.Linq.Expressions.Expression<global::System.Func<T, bool>>)(null));
      }
    }
  }
  /// <summary>
  /// Immutable count of items to skip, checked once at construction.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("Skip = {Count}")]
  public sealed class SkipRequest {
    
    internal SkipRequest(long count) :  base() {
        // Zero is accepted, meaning skip nothing; only negative counts throw.
        if (count < 0L) {
            throw new System.ArgumentOutOfRangeException("count", "count must be greater than or equal to zero.");
        }
        {
            this.Count = count;
        }
    }
    
    /// <summary>
    /// Set only by the constructor; the private setter keeps the request read-only once created.
    /// </summary>
    public long Count {
        get;
        private set;
    }
  }
  /// <summary>
  /// Immutable, non-empty, duplicate-free ordering of SortDescriptions, exposed read-only.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("OrderBy = {DebuggingSortOrder}")]
  public sealed class SortRequest {
    
    /// <summary>
    /// Read-only view over m_sortDescriptions, built once in the constructor and returned by
    /// SortDescriptions so callers cannot change the ordering.
    /// </summary>
    private global::System.Collections.ObjectModel.ReadOnlyCollection<global::System.ComponentModel.SortDescription> m_readOnlySortDescriptions;
    
    /// <summary>
    /// Backing list filled only by the constructor; it is never exposed directly.
    /// </summary>
    private global::System.Collections.Generic.List<global::System.ComponentModel.SortDescription> m_sortDescriptions = new global::System.Collections.Generic.List<global::System.ComponentModel.SortDescription>();
    
    internal SortRequest(global::System.Collections.Generic.IEnumerable<global::System.ComponentModel.SortDescription> sortOrder) :  base() {
        if (sortOrder == null) {
            throw new global::System.ArgumentNullException("sortOrder");
        }
        {
            // An empty sequence is rejected, so every SortRequest has at least one description.
            if (!global::System.Linq.Enumerable.Any<global::System.ComponentModel.SortDescription>(sortOrder)) {
                throw new global::System.ArgumentException("At least one SortDescription must be specified.", "sortOrder");
            }
            {
                // Distinct removes repeats, keeping the first occurrence of each in input order.
                // For example, {Name asc, Name asc, Age desc} becomes {Name asc, Age desc}, while
                // {Name asc, Name desc} stays two entries because the directions differ.
                this.m_sortDescriptions.AddRange(global::System.Linq.Enumerable.Distinct<global::System.ComponentModel.SortDescription>(sortOrder));
                this.m_readOnlySortDescriptions = new global::System.Collections.ObjectModel.ReadOnlyCollection<global::System.ComponentModel.SortDescription>(((global::System.Collections.Generic.IList<global::System.ComponentModel.SortDescription>)(this.m_sortDescriptions)));
            }
        }
    }
    
    /// <summary>
    /// Returns the ReadOnlyCollection, so IList mutators such as Add or Remove throw
    /// NotSupportedException.
    /// </summary>
    public global::System.Collections.Generic.IList<global::System.ComponentModel.SortDescription> SortDescriptions {
        get {
            return this.m_readOnlySortDescriptions;
        }
    }
    
    /// <summary>
    /// Debugger text listing each property in braces with its direction, comma-separated; for
    /// example, Name ascending then Age descending gives "{Name} asc, {Age} desc".
    /// </summary>
    private string DebuggingSortOrder {
        get {
            global::System.Text.StringBuilder result = new global::System.Text.StringBuilder();
            bool isFirst = true;
            foreach (global::System.ComponentModel.SortDescription sortDescription in this.m_sortDescriptions) {
                // The separator goes before every entry except the first, so no trailing comma is
                // produced.
                if (isFirst) {
                    {
                        isFirst = false;
                    }
                }
                else {
                    {
                        result.Append(", ");
                    }
                }
                result.Append("{");
                result.Append(sortDescription.PropertyName);
                result.Append("}");
                // Any direction other than Ascending is printed as desc.
                if (sortDescription.Direction == global::System.ComponentModel.ListSortDirection.Ascending) {
                    {
                        result.Append(" asc");
                    }
                }
                else {
                    {
                        result.Append(" desc");
                    }
                }
            }
            return result.ToString();
        }
    }
  }
  /// <summary>
  /// Holds a SQL filter text together with snapshot arrays of named parameter values and field name
  /// pairs.
  /// </summary>
  public sealed class SqlFilterExpressionResult {
    
    /// <summary>
    /// Only parameters and fields are null-checked; the expression text may be null. ToArray copies
    /// both sequences, so later changes to the caller's sources do not show here.
    /// </summary>
    internal SqlFilterExpressionResult(string expression, global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, object>> parameters, global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, string>> fields) :  base() {
        if (parameters == null) {
            throw new global::System.ArgumentNullException("parameters");
        }
        {
            if (fields == null) {
                throw new global::System.ArgumentNullException("fields");
            }
            {
                this.Expression = expression;
                this.Parameters = global::System.Linq.Enumerable.ToArray<global::System.Collections.Generic.KeyValuePair<string, object>>(parameters);
                this.Fields = global::System.Linq.Enumerable.ToArray<global::System.Collections.Generic.KeyValuePair<string, string>>(fields);
            }
        }
    }
    
    public string Expression {
        get;
        private set;
    }
    
    public global::System.Collections.Generic.KeyValuePair<string, object>[] Parameters {
        get;
        private set;
    }
    
    public global::System.Collections.Generic.KeyValuePair<string, string>[] Fields {
        get;
        private set;
    }
  }
  /// <summary>
  /// Groups the stat function with the optional sort, filter and filter group it is computed under.
  /// </summary>
  public struct StatQueryParameters {
    
    /// <summary>
    /// ": this()" zero-initializes the struct so its auto-properties can be assigned in the
    /// constructor. A default(StatQueryParameters) skips every check here and leaves all four
    /// properties null.
    /// </summary>
    internal StatQueryParameters(StatRequest function, SortRequest sort, FilterRequest filter, FilterGroupRequest filterGroup) :  this() {
        if (function == null) {
            throw new global::System.ArgumentNullException("function");
        }
        {
            // When a filter group is present, the sort must have at least as many descriptions as
            // the group has values; a null sort counts as zero. For example, two group values with
            // one sort description throws DataInternalException, while two and two is accepted.
            if (filterGroup != null) {
                int sortLength = 0;
                if (sort != null) {
                    sortLength = ((global::System.Collections.Generic.ICollection<global::System.ComponentModel.SortDescription>)(sort.SortDescriptions)).Count;
                }
                if (sortLength < ((global::System.Collections.Generic.ICollection<FilterGroupValue>)(filterGroup.Values)).Count) {
                    throw new DataInternalException();
                }
            }
        }
        {
            this.Function = function;
            this.Sort = sort;
            this.Filter = filter;
            this.FilterGroup = filterGroup;
        }
    }
    
    public StatRequest Function {
        get;
        private set;
    }
    
    public SortRequest Sort {
        get;
        private set;
    }
    
    public FilterRequest Filter {
        get;
        private set;
    }
    
    public FilterGroupRequest FilterGroup {
        get;
        private set;
    }
  }
  /// <summary>
  /// Wraps a non-null StatResult; the result itself is visible only inside the assembly.
  /// </summary>
  public sealed class StatQueryResult {
    
    public StatQueryResult(global::Xceed.Silverlight.Data.Stats.StatResult result) :  base() {
        if (result == null) {
            throw new global::System.ArgumentNullException("result");
        }
        {
            this.Result = result;
        }
    }
    
    internal global::Xceed.Silverlight.Data.Stats.StatResult Result {
        get;
        private set;
    }
  }
  /// <summary>
  /// Wraps the stat function to evaluate; null is rejected so Function holders never see a missing
  /// function.
  /// </summary>
  public sealed class StatRequest {
    
    internal StatRequest(global::Xceed.Silverlight.Data.Stats.StatFunction statFunction) :  base() {
        if (statFunction == null) {
            throw new global::System.ArgumentNullException("statFunction");
        }
        {
            this.StatFunction = statFunction;
        }
    }
    
    public global::Xceed.Silverlight.Data.Stats.StatFunction StatFunction {
        get;
        private set;
    }
  }
  /// <summary>
  /// Immutable count of items to take, stored as int, whereas SkipRequest uses long.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("Take = {Count}")]
  public sealed class TakeRequest {
    
    internal TakeRequest(int count) :  base() {
        // Zero is accepted; only negative counts throw.
        if (count < 0) {
            throw new global::System.ArgumentOutOfRangeException("count", "count must be greater than or equal to zero.");
        }
        {
            this.Count = count;
        }
    }
    
    public int Count {
        get;
        private set;
    }
  }
  /// <summary>
  /// Exposes one synchronous enumerator through a flat set of members. Each member casts the inner
  /// object to the interface it needs, so a call throws InvalidCastException if the enumerator
  /// lacks that interface.
  /// </summary>
  internal class DataSourceEnumeratorWrapper {
    
    private ISyncDataSourceEnumerator m_dataSourceEnumerator;
    
    internal DataSourceEnumeratorWrapper(ISyncDataSourceEnumerator dataSourceEnumerator) :  base() {
        // The enumerator is required; every member dereferences it without a further null check.
        if (dataSourceEnumerator == null) {
            throw new global::System.ArgumentNullException("dataSourceEnumerator");
        }
        {
            this.m_dataSourceEnumerator = dataSourceEnumerator;
        }
    }
    
    /// <summary>
    /// Subscriptions pass straight to the inner enumerator; the wrapper keeps no handler list of
    /// its own. The same holds for the three events below.
    /// </summary>
    public event global::System.EventHandler<IndexChangedEventArgs> IndexChanged {
        add {
            ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).IndexChanged += value;
        }
        remove {
            ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).IndexChanged -= value;
        }
    }
    
    public event global::System.EventHandler ItemCountChanged {
        add {
            ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).ItemCountChanged += value;
        }
        remove {
            ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).ItemCountChanged -= value;
        }
    }
    
    public event global::System.EventHandler HasPendingRequestsChanged {
        add {
            ((IPendingRequests)(this.m_dataSourceEnumerator)).HasPendingRequestsChanged += value;
        }
        remove {
            ((IPendingRequests)(this.m_dataSourceEnumerator)).HasPendingRequestsChanged -= value;
        }
    }
    
    public event global::System.EventHandler<DataChangedEventArgs> DataChanged {
        add {
            ((IDataEnumerator)(this.m_dataSourceEnumerator)).DataChanged += value;
        }
        remove {
            ((IDataEnumerator)(this.m_dataSourceEnumerator)).DataChanged -= value;
        }
    }
    
    /// <summary>
    /// Tells callers whether SetCacheSize can be used without throwing.
    /// </summary>
    public bool IsCachingEnumerator {
        get {
            return this.m_dataSourceEnumerator is ICachingEnumerator;
        }
    }
    
    public long Index {
        get {
            return ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).Index;
        }
    }
    
    public long ItemCount {
        get {
            return ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).ItemCount;
        }
    }
    
    public bool HasPendingRequests {
        get {
            return ((IPendingRequests)(this.m_dataSourceEnumerator)).HasPendingRequests;
        }
    }
    
    public DataPath Current {
        get {
            return ((global::System.Collections.Generic.IEnumerator<DataPath>)(this.m_dataSourceEnumerator)).Current;
        }
    }
    
    public bool IsFirst(DataPath path, int levelDepth) {
        return ((IDataSourceEnumerator)(this.m_dataSourceEnumerator)).IsFirst(path, levelDepth);
    }
    
    /// <summary>
    /// Movement calls defer to EnumeratorExtensions with the inner enumerator; results and side
    /// effects on Index and Current come from there.
    /// </summary>
    public bool Move(bool approximateMove, long expectedMoveCount) {
        return EnumeratorExtensions.Move(this.m_dataSourceEnumerator, approximateMove, expectedMoveCount);
    }
    
    public bool Move(long expectedMoveCount) {
        return EnumeratorExtensions.Move(this.m_dataSourceEnumerator, expectedMoveCount);
    }
    
    public bool MoveAndFetch(long expectedMoveCount, int expectedFetchCount, out global::System.Collections.Generic.ICollection<DataPath> fetchedItems) {
        return EnumeratorExtensions.MoveAndFetch(this.m_dataSourceEnumerator, expectedMoveCount, expectedFetchCount, out fetchedItems);
    }
    
    public bool MoveAndFetch(bool approximateMove, long expectedMoveCount, int expectedFetchCount, out global::System.Collections.Generic.ICollection<DataPath> fetchedItems) {
        return EnumeratorExtensions.MoveAndFetch(this.m_dataSourceEnumerator, approximateMove, expectedMoveCount, expectedFetchCount, out fetchedItems);
    }
    
    public bool MoveNext() {
        return ((global::System.Collections.IEnumerator)(this.m_dataSourceEnumerator)).MoveNext();
    }
    
    public bool MoveToHome() {
        return EnumeratorExtensions.MoveToHome<DataPath>(this.m_dataSourceEnumerator);
    }
    
    public bool MoveToEnd() {
        return EnumeratorExtensions.MoveToEnd<DataPath>(this.m_dataSourceEnumerator);
    }
    
    /// <summary>
    /// Throws InvalidOperationException for an enumerator that is not an ICachingEnumerator; check
    /// IsCachingEnumerator first.
    /// </summary>
    public void SetCacheSize(int size) {
        ICachingEnumerator cachingEnumerator = this.m_dataSourceEnumerator as ICachingEnumerator;
        if (cachingEnumerator == null) {
            throw new global::System.InvalidOperationException("An attempt was made to use an enumerator that does not support caching.");
        }
        {
            cachingEnumerator.SetCacheSize(size);
        }
    }
    
    /// <summary>
    /// Same caching requirement as the single-argument overload; topTrimRatio is forwarded
    /// unchanged.
    /// </summary>
    public void SetCacheSize(int size, double topTrimRatio) {
        ICachingEnumerator cachingEnumerator = this.m_dataSourceEnumerator as ICachingEnumerator;
        if (cachingEnumerator == null) {
            throw new global::System.InvalidOperationException("An attempt was made to use an enumerator that does not support caching.");
        }
        {
            cachingEnumerator.SetCacheSize(size, topTrimRatio);
        }
    }
    
    public void Reset() {
        ((global::System.Collections.IEnumerator)(this.m_dataSourceEnumerator)).Reset();
    }
    
    /// <summary>
    /// Packs the start position and counts into JumpMoveAndFetchParameters. It calls the
    /// synchronous enumerator and discards the actual move count, new position, relative offset and
    /// distance estimate, returning only the success flag and fetched items.
    /// </summary>
    public bool JumpMoveAndFetch(SourcePosition startPosition, long expectedMoveCount, int expectedFetchCount, out global::System.Collections.Generic.ICollection<DataPath> fetchedItems) {
        JumpMoveAndFetchParameters parameters = new JumpMoveAndFetchParameters(startPosition, expectedMoveCount, expectedFetchCount);
        global::System.Nullable<long> actualMoveCount;
        SourcePosition newPosition;
        RelativeOffset newRelativeOffset;
        EstimateInt64 estimatedDistanceMoved;
        return ((ISyncEnumerator<DataPath>)(this.m_dataSourceEnumerator)).JumpMoveAndFetch(parameters, out actualMoveCount, out fetchedItems, out newPosition, out newRelativeOffset, out estimatedDistanceMoved);
    }
    
    /// <summary>
    /// Item-based variant: EnumeratorExtensions locates the start from a DataPath instead of a
    /// SourcePosition.
    /// </summary>
    public bool JumpMoveAndFetch(DataPath startItem, long expectedMoveCount, int expectedFetchCount, out global::System.Collections.Generic.ICollection<DataPath> fetchedItems) {
        return EnumeratorExtensions.JumpMoveAndFetch<DataPath>((ISyncEnumerator<DataPath>)(this.m_dataSourceEnumerator), startItem, expectedMoveCount, expectedFetchCount, out fetchedItems);
    }
    
    public GroupFetchResult FetchGroup(DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount) {
        return this.m_dataSourceEnumerator.FetchGroup(groupPath, groupTarget, expectedFetchCount);
    }
    
    internal StatResults GetStatValues(StatParameters statParameter) {
        return ((ISyncEnumerator)(this.m_dataSourceEnumerator)).GetStatValues(statParameter);
    }
  }
  /// <summary>
  /// Façade over one DataSource: most members forward directly. The two events are relayed through
  /// private handlers so subscribers receive this wrapper as sender.
  /// </summary>
  internal class DataSourceWrapper {
    
    private IDataSourceWrapperHelper m_dataSourceWrapperHelper;
    
    private DataSource m_dataSource;
    
    /// <summary>
    /// Combined subscriber list for SourceChanged. It is null when empty, and the wrapper is
    /// attached to the DataSource only while it is non-null.
    /// </summary>
    private global::System.EventHandler<SourceChangedEventArgs> m_sourceChangedHandler;
    
    private global::System.EventHandler<ExpansionChangedEventArgs> m_expansionChangedHandler;
    
    internal DataSourceWrapper(DataSource dataSource) :  base() {
        if (dataSource == null) {
            throw new global::System.ArgumentNullException("dataSource");
        }
        {
            this.m_dataSource = dataSource;
        }
    }
    
    /// <summary>
    /// Creates and owns a new DataSource for the given dispatcher and provider.
    /// </summary>
    public DataSourceWrapper(global::System.Windows.Threading.Dispatcher dispatcher, DataSourceProvider provider) :  this(new DataSource(dispatcher, provider)) {
    }
    
    public event global::System.EventHandler<SourceChangedEventArgs> SourceChanged {
        add {
            // Only the first subscriber attaches OnSourceChanged to the DataSource, so it is
            // hooked once however many handlers are added.
            if (this.m_sourceChangedHandler == null) {
                this.m_dataSource.SourceChanged += new global::System.EventHandler<SourceChangedEventArgs>(this.OnSourceChanged);
            }
            this.m_sourceChangedHandler = ((global::System.EventHandler<SourceChangedEventArgs>)(global::System.Delegate.Combine(this.m_sourceChangedHandler, value)));
        }
        remove {
            // Removing the last handler leaves the list null and detaches from the DataSource. A
            // new delegate instance still detaches because delegate removal matches target and
            // method.
            this.m_sourceChangedHandler = ((global::System.EventHandler<SourceChangedEventArgs>)(global::System.Delegate.Remove(this.m_sourceChangedHandler, value)));
            if (this.m_sourceChangedHandler == null) {
                this.m_dataSource.SourceChanged -= new global::System.EventHandler<SourceChangedEventArgs>(this.OnSourceChanged);
            }
        }
    }
    
    public event global::System.EventHandler<ExpansionChangedEventArgs> ExpansionChanged {
        add {
            // Same one-time attach and last-out detach scheme as SourceChanged, for
            // ExpansionChanged.
            if (this.m_expansionChangedHandler == null) {
                this.m_dataSource.ExpansionChanged += new global::System.EventHandler<ExpansionChangedEventArgs>(this.OnExpansionChanged);
            }
            this.m_expansionChangedHandler = ((global::System.EventHandler<ExpansionChangedEventArgs>)(global::System.Delegate.Combine(this.m_expansionChangedHandler, value)));
        }
        remove {
            this.m_expansionChangedHandler = ((global::System.EventHandler<ExpansionChangedEventArgs>)(global::System.Delegate.Remove(this.m_expansionChangedHandler, value)));
            if (this.m_expansionChangedHandler == null) {
                this.m_dataSource.ExpansionChanged -= new global::System.EventHandler<ExpansionChangedEventArgs>(this.OnExpansionChanged);
            }
        }
    }
    
    public global::System.Type ElementType {
        get {
            return m_dataSource.ElementType;
        }
    }
    
    public DataSourceProvider Provider {
        get {
            return m_dataSource.Provider;
        }
    }
    
    /// <summary>
    /// Created on first access around the DataSource's helper and cached, so later calls return the
    /// same instance.
    /// </summary>
    internal IDataSourceWrapperHelper DataHelper {
        get {
            if (this.m_dataSourceWrapperHelper == null) {
                this.m_dataSourceWrapperHelper = new DataSourceWrapperDataHelper(m_dataSource.DataHelper);
            }
            return this.m_dataSourceWrapperHelper;
        }
    }
    
    internal global::System.Collections.Generic.IEnumerable<global::System.ComponentModel.SortDescription> PrimaryKeyInfo {
        get {
            return m_dataSource.PrimaryKeyInfo;
        }
    }
    
    public global::System.Predicate<object> Filter {
        get {
            return m_dataSource.Filter;
        }
        set {
            m_dataSource.Filter = value;
        }
    }
    
    public FilterExpressionBase FilterExpression {
        get {
            return m_dataSource.FilterExpression;
        }
        set {
            m_dataSource.FilterExpression = value;
        }
    }
    
    /// <summary>
    /// Returns a fresh array copy of the current sort order on each read; editing it does not
    /// affect the source.
    /// </summary>
    public global::System.ComponentModel.SortDescription[] AppliedSortDescriptions {
        get {
            return global::System.Linq.Enumerable.ToArray<global::System.ComponentModel.SortDescription>(m_dataSource.CurrentSortOrder);
        }
    }
    
    public global::System.ComponentModel.SortDescriptionCollection SortDescriptions {
        get {
            return m_dataSource.SortDescriptions;
        }
    }
    
    public global::System.Collections.ObjectModel.ObservableCollection<global::System.ComponentModel.GroupDescription> GroupDescriptions {
        get {
            return m_dataSource.GroupDescriptions;
        }
    }
    
    internal bool IsPrimaryKeyVolatile {
        get {
            return m_dataSource.IsPrimaryKeyVolatile;
        }
    }
    
    public IGroupHeadersFootersSelector GroupHeadersFootersSelector {
        get {
            return m_dataSource.GroupHeadersFootersSelector;
        }
        set {
            m_dataSource.GroupHeadersFootersSelector = value;
        }
    }
    
    public IGroupStatFunctionsSelector GroupStatFunctionsSelector {
        get {
            return m_dataSource.GroupStatFunctionsSelector;
        }
        set {
            m_dataSource.GroupStatFunctionsSelector = value;
        }
    }
    
    /// <summary>
    /// The item is converted by the DataSource helper's DeepConvert; null is rejected before that.
    /// </summary>
    public DataPath CreateDataPathForObject(object item) {
        if (item == null) {
            throw new global::System.ArgumentNullException("item");
        }
        return m_dataSource.DataHelper.DeepConvert(item);
    }
    
    /// <summary>
    /// Builds a DataPath from one value per level: indexes below the group count become
    /// GroupDataItem. The element just past the last group level is converted by
    /// UserObjectConverter.
    /// </summary>
    public DataPath CreateDataPathForArray(object[] array) {
        if (array == null) {
            throw new global::System.ArgumentNullException("array");
        }
        if (array.Rank != 1) {
            throw new global::System.ArgumentException("The specified array must be unidimensional.", "array");
        }
        int length = array.Length;
        if (length == 0) {
            throw new global::System.ArgumentException("The specified array cannot be empty.", "array");
        }
        int maxDepth = m_dataSource.GroupDescriptions.Count;
        // The path can be at most one longer than the group count. For example, with 2 group
        // descriptions lengths 1 to 3 are accepted and 4 throws; the third element is converted as
        // the data item.
        if (length > maxDepth + 1) {
            throw new global::System.ArgumentException("The specified array contains more elements than the maximum depth of DataPath.", "array");
        }
        DataItem[] dataItems = new DataItem[length];
        for (int index = 0; index < length; index++) {
            DataItem dataItem = null;
            if (index < maxDepth) {
                dataItem = new GroupDataItem(array[index]);
            }
            else {
                dataItem = m_dataSource.UserObjectConverter(array[index]);
            }
            dataItems[index] = dataItem;
        }
        return new DataPath(dataItems);
    }
    
    public object GetDataObjectPropertyValue(string propertyName, DataItem referenceObject) {
        return m_dataSource.GetDataObjectPropertyValue(propertyName, referenceObject);
    }
    
    public DataSourceEnumeratorWrapper GetSyncDataEnumerator() {
        return new DataSourceEnumeratorWrapper(this.m_dataSource.GetSyncDataEnumerator());
    }
    
    public void InvalidateData() {
        this.m_dataSource.InvalidateData();
    }
    
    public void InvalidateDataPath(DataPath dataPath) {
        this.m_dataSource.InvalidateDataPath(dataPath);
    }
    
    public global::System.Collections.Generic.IEnumerable<FilterOperator> GetSupportedFilterOperators(global::System.Type dataType) {
        return this.m_dataSource.GetSupportedFilterOperators(dataType);
    }
    
    public bool IsGroupPath(DataPath dataPath) {
        return this.m_dataSource.GroupHelper.IsGroupPath(dataPath);
    }
    
    /// <summary>
    /// The collapsed-group lookup is done at target level level + 1, so level 0 is checked at
    /// target level 1.
    /// </summary>
    public bool IsGroupExpanded(int level, DataPath group) {
        return !this.m_dataSource.CollapsedGroupCollections.IsCollapsedAtTargetLevel(group, level + 1);
    }
    
    /// <summary>
    /// Recursion tests the parent chain first, so the collapsed group nearest the root is reported
    /// and deeper levels are not examined. collapsedGroupPath stays null when the result is true.
    /// </summary>
    public bool IsGroupExpanded(DataPath dataPath, out DataPath collapsedGroupPath) {
        collapsedGroupPath = null;
        bool groupIsExpanded = true;
        DataPath parentPath = dataPath.ParentPath;
        if (parentPath != null) {
            {
                groupIsExpanded = IsGroupExpanded(parentPath, out collapsedGroupPath);
            }
        }
        if (groupIsExpanded) {
            {
                int groupLevel = dataPath.Depth - 1;
                // A path whose last element is not a GroupDataItem counts as expanded at its own
                // level; only group elements are looked up.
                groupIsExpanded = !(dataPath[groupLevel] is GroupDataItem) || IsGroupExpanded(groupLevel, dataPath);
                if (!groupIsExpanded) {
                    {
                        collapsedGroupPath = dataPath;
                    }
                }
            }
        }
        return groupIsExpanded;
    }
    
    /// <summary>
    /// Here level indexes CollapsedGroupCollections directly to pick the collection that records
    /// the expansion.
    /// </summary>
    public void ExpandGroup(int level, DataPath group) {
        this.m_dataSource.CollapsedGroupCollections[level].Expand(group);
    }
    
    public void CollapseGroup(int level, DataPath group) {
        this.m_dataSource.CollapsedGroupCollections[level].Collapse(group);
    }
    
    public DataRangeContext GetCurrentDataRangeContext() {
        return this.m_dataSource.GetCurrentDataRangeContext();
    }
    
    public IDataRangeEnumerator GetDataRangeEnumerator(global::System.Collections.Generic.IEnumerable<DataRange> ranges) {
        return this.m_dataSource.GetDataRangeEnumerator(ranges);
    }
    
    public IDataRangeEnumerator GetDataRangeEnumerator(global::System.Collections.Generic.IEnumerable<DataRange> ranges, global::System.Collections.Generic.IEnumerable<global::System.ComponentModel.GroupDescription> groupDescriptions, global::System.Collections.Generic.IEnumerable<global::System.ComponentModel.SortDescription> sortDescriptions) {
        return this.m_dataSource.GetDataRangeEnumerator(ranges, groupDescriptions, sortDescriptions);
    }
    
    /// <summary>
    /// Re-raises with this wrapper as sender. It is attached only while m_sourceChangedHandler is
    /// non-null, so the handler is invoked without a null check.
    /// </summary>
    private void OnSourceChanged(object sender, SourceChangedEventArgs e) {
        this.m_sourceChangedHandler(this, e);
    }
    
    /// <summary>
    /// Same relay as OnSourceChanged, for expansion changes.
    /// </summary>
    private void OnExpansionChanged(object sender, ExpansionChangedEventArgs e) {
        this.m_expansionChangedHandler(this, e);
    }
    
    /// <summary>
    /// Wraps a bare DataSource in a new DataSourceWrapper each time; any other value, including
    /// null or an existing wrapper, is returned unchanged.
    /// </summary>
    public static object ConvertIfNeeded(object newItemsSource) {
        if (newItemsSource is DataSource) {
            newItemsSource = new DataSourceWrapper(((DataSource)(newItemsSource)));
        }
        return newItemsSource;
    }
  }
}
