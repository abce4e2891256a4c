/*
 * Carries the result of a completed operation in one of two shapes, chosen by the constructor. The
 * Items shape holds a JumpMoveAndFetch result with its replacements and deletions. The StatResult
 * shape holds the stat parameters with both dummy and real results. Action tells which shape was
 * built, and the properties of the other shape stay at their defaults.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Defines data for an event that is raised when a JumpMoveAndFetch or Stat operation has completed.
  /// </summary>
  internal class OperationCompletedEventArgs<T> : EventArgs
  {
		// Constructors

    internal OperationCompletedEventArgs( DataSourceContext context, JumpMoveAndFetchResult<T> operation, IList<Tuple<T,T>> replacements, IList<T> deletions )
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      // Deletions are accepted only when the operation's end position is out of bound. A null or
      // empty list skips the check.
      if (deletions != null && deletions.Count > 0 && operation.EndPositionObject.IsOutOfBound == false)
      {
        throw new ArgumentException("The specified deletions list should be empty if the operation completed successfully.", "deletions");
      }

      this.Context = context;
      this.Action = OperationCompletedAction.Items;

      this.Operation = operation;
      this.Replacements = replacements;
      this.Deletions = deletions;
    }

    internal OperationCompletedEventArgs( StatParameters statParameters, StatResults dummyResults, StatResults realResults )
    {
      // The context is read from statParameters, so the parameter itself is named in the
      // exception.
      if (statParameters.Context == null)
      {
        throw new ArgumentException(@"The context is required.", "statParameters");
      }

      if (dummyResults == null)
      {
        throw new ArgumentNullException("dummyValue");
      }

      if (realResults == null)
      {
        throw new ArgumentNullException("realValue");
      }

      this.Context        = statParameters.Context;
      this.Action         = OperationCompletedAction.StatResult;
      this.StatParameters = statParameters;
      this.DummyStatResults   = dummyResults;
      this.RealStatResults    = realResults;
    }



    // Properties

    internal DataSourceContext Context { get; private set; }
    /// <summary>
    /// Check this before reading the shape-specific properties below, because only one group is
    /// filled.
    /// </summary>
    internal OperationCompletedAction Action { get; private set; }

    // These only apply to Action == OperationCompletedAction.Items
    internal JumpMoveAndFetchResult<T> Operation { get; private set; }
    /// <summary>
    /// Each pair of items comes from the caller unchanged, and the list may be null.
    /// </summary>
    internal IList<Tuple<T, T>> Replacements { get; private set; }
    internal IList<T> Deletions { get; private set; }

    // These only apply to Action == OperationCompletedAction.StatResult
    internal StatParameters StatParameters { get; private set; }
    /// <summary>
    /// Both result sets are required here, unlike the Items shape, whose lists may be null.
    /// </summary>
    internal StatResults DummyStatResults { get; private set; }
    internal StatResults RealStatResults { get; private set; }
  }
}
