using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal static class ResultsExtensions
  {
    #region MoveAndFetchResult

    #region Parameters

    /// <summary>
    /// Computes the effective unit in which move counts are expressed.
    /// </summary>
    /// <param name="moveResult">This instance.</param>
    /// <returns>1 if moving in unit point moves, -1 if in group moves.</returns>
    internal static int GetMoveUnit( this MoveAndFetchResult moveResult )
    {
      return DataUtils.GetUnit( moveResult.ExpectedMoveCount );
    }

    /// <summary>
    /// Computes the effective unit in which fetch counts are expressed.
    /// </summary>
    /// <param name="fetchResult">This instance.</param>
    /// <returns>1 if fetching in unit point fetches, -1 if in group fetches.</returns>
    internal static int GetFetchUnit( this MoveAndFetchResult fetchResult )
    {
      return DataUtils.GetUnit( fetchResult.ExpectedFetchCount );
    }

    #endregion

    #region Result
    #region Result properties

    /// <summary>
    /// Gets the actual number of moves completed in this request.
    /// </summary>
    /// <remarks>
    /// This value is always in unit point moves, not group moves.
    /// The materialization of the group move is hidden from the user.
    /// </remarks>
    internal static long? GetMoveDisplacement( this MoveAndFetchResult moveResult )
    {
      // Null means the actual move count is unknown; GetTotalDisplacement falls back to the
      // expected count in that case.
      return moveResult.ActualMoveCount;
    }

    /// <summary>
    /// Gets the actual number of elements fetched in this request.
    /// </summary>
    internal static int GetFetchDisplacement( this MoveAndFetchResult moveAndFetchResult )
    {
      return GetFetchDisplacement( moveAndFetchResult.FetchedObjects, moveAndFetchResult.ExpectedFetchCount );
    }

    internal static int GetFetchDisplacement( this GroupFetchResult groupFetchResult, int expectedFetchCount )
    {
      return GetFetchDisplacement( DataUtils.ConvertToNonGeneric<DataPath>( groupFetchResult.FetchedItems ), expectedFetchCount );
    }

    /// <summary>
    /// Displacement counts steps between the first and last fetched item, plus one more step when
    /// the fetch fell short. Example: expected -5, 3 fetched gives (3-1)*-1 + -1 = -3; 5 of 5
    /// fetched gives -4. Null or empty collections give 0.
    /// </summary>
    internal static int GetFetchDisplacement( ICollection fetchedObjects, int expectedFetchCount )
    {
      int displacement = 0;

      if( fetchedObjects != null )
      {
        int fetchUnit = DataUtils.GetUnit( expectedFetchCount );

        displacement = ( System.Math.Max( 0, fetchedObjects.Count - 1 ) * fetchUnit );

        if( fetchedObjects.Count != System.Math.Abs( expectedFetchCount ) )
          displacement += fetchUnit;
      }

      return displacement;
    }

    /// <summary>
    /// Returns null when nothing was fetched, no fetch was requested, or the end offset cannot be
    /// related to the fetch direction.
    /// </summary>
    internal static EstimateInt64 GetMaximumFetchCount( this JumpMoveAndFetchResult jumpResult )
    {
      if( jumpResult.FetchedObjects == null )
        return null;

      if( jumpResult.ExpectedFetchCount == 0 )
        return null;

      // A short fetch hit the edge, so the fetched count is the exact maximum.
      if( jumpResult.FetchedObjects.Count < System.Math.Abs( jumpResult.ExpectedFetchCount ) )
        return new EstimateInt64( jumpResult.FetchedObjects.Count * jumpResult.GetFetchUnit(), false );

      EstimateInt64 extendedBack = null;

      if( jumpResult.EndPositionOffset != null )
      {
        // Forward fetches measure remaining room from AfterLast, backward ones from BeforeFirst.
        ReferencePoint effectiveReferencePosition
          = ( jumpResult.GetFetchUnit() == 1 ) ? ReferencePoint.AfterLast : ReferencePoint.BeforeFirst;

        if( jumpResult.EndPositionOffset.ReferencePosition == effectiveReferencePosition )
        {
          extendedBack = jumpResult.EndPositionOffset.Value;
        }
        else if( jumpResult.TotalCount != null )
        {
          // The offset is measured from the opposite end, so it is converted with the total count,
          // e.g. total 100, offset 30 gives 71 after the added unit.
          extendedBack = jumpResult.TotalCount - jumpResult.EndPositionOffset.Value;
          // Swap the extra unit fetched on the other side.
          extendedBack += 1;
        }

        if( extendedBack == null )
          return null;

        // At least one item has been fetched since FetchedItems is not null,
        // hence we must fetch at least more than with ExpectedFetchCount.
        long maxFetchCount = System.Math.Abs( jumpResult.ExpectedFetchCount ) + ( extendedBack.Value - 1 );
        // The accuracy of the maximum fetch result depends on the accuracy of the provided TotalCount.
        return new EstimateInt64( maxFetchCount * jumpResult.GetFetchUnit(), extendedBack.IsEstimate );
      }

      return null;
    }

    internal static EstimateInt64 GetTotalDisplacement( this MoveAndFetchResult moveAndFetchResult )
    {
      long? moveDisplacement = moveAndFetchResult.GetMoveDisplacement();
      int fetchDisplacement = moveAndFetchResult.GetFetchDisplacement();

      // Without an actual move count the expected one is used and the total is flagged as an
      // estimate.
      if( !( moveDisplacement.HasValue ) )
        return new EstimateInt64( moveAndFetchResult.ExpectedMoveCount + fetchDisplacement, true );

      return new EstimateInt64( moveDisplacement.Value + fetchDisplacement, moveAndFetchResult.ApproximateMove );
    }
    #endregion

    #region Result vs Parameters
    /// <summary>
    /// Gets a <see cref="JumpMoveAndFetchParameters"/> instance from the specified result.
    /// </summary>
    /// <param name="result">This instance.</param>
    /// <returns></returns>
    internal static JumpMoveAndFetchParameters GetParameters( this JumpMoveAndFetchResult result )
    {
      return new JumpMoveAndFetchParameters(
          result.SourcePosition,
          result.ExpectedMoveCount,
          result.ExpectedFetchCount,
          result.ApproximateMove );
    }
    #endregion
    #endregion

    #endregion

    #region Move and Fetch Execution
    /// <summary>
    /// Determines whether the execution described by the specified <see cref="MoveAndFetchResult"/> is moving forward (towards last) or backward.
    /// </summary>
    /// <param name="fetchResult">This instance.</param>
    /// <returns>
    /// True if the underlying execution is moving towards higher indexes (towards last);
    /// False if the underlying execution is moving towards lower indexes (towards first).
    /// </returns>
    /// <exception cref="InvalidOperationException">Thrown if no moves were request in this operation.</exception>
    internal static bool IsMovingForward( this MoveAndFetchResult fetchResult )
    {
      if( fetchResult.ExpectedMoveCount == 0 )
        throw new InvalidOperationException( "No moves were made with this operation." );

      return fetchResult.ExpectedMoveCount > 0;
    }

    internal static bool IsFetchingForward( this MoveAndFetchResult fetchResult )
    {
      if( fetchResult.ExpectedFetchCount == 0 )
        throw new InvalidOperationException( "No fetches were made with this operation." );

      return fetchResult.ExpectedFetchCount > 0;
    }

    /// <summary>
    /// Determines whether the specified move result completed successfully according to the requested move count.
    /// </summary>
    /// <param name="moveAndFetchResult">This instance.</param>
    /// <returns></returns>
    /// <remarks>
    /// This methods returns always true unless we hit an edge (first or last).
    /// </remarks>
    internal static bool IsMoveSuccess( this MoveAndFetchResult moveAndFetchResult )
    {
      // Null fetched objects mean the move went past an edge; an empty collection still counts as
      // success.
      return moveAndFetchResult.FetchedObjects != null;
    }

    /// <summary>
    /// Determines whether the specified fetch result completed successfully according to the requested fetch count.
    /// </summary>
    /// <param name="moveAndFetchResult">This instance.</param>
    /// <returns></returns>
    internal static bool IsFetchSuccess( this MoveAndFetchResult moveAndFetchResult )
    {
      // Only an exact count match counts as success, regardless of direction.
      return
        ( moveAndFetchResult.FetchedObjects != null ) &&
        ( moveAndFetchResult.FetchedObjects.Count == System.Math.Abs( moveAndFetchResult.ExpectedFetchCount ) );
    }

    #endregion
  }
}
