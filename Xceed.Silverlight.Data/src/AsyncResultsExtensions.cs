using System;
using System.Globalization;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Validation helpers for IAsyncResult references handed back to End methods; every failure
  /// surfaces as an ArgumentException with a common prefix.
  /// </summary>
  internal static class AsyncResultsExtensions
  {
    #region CastAsyncResult

    /// <summary>
    /// Throws rather than returning null when the reference is of another type, so callers can use
    /// the result without a null check.
    /// </summary>
    internal static AsyncResult CastAsyncResult( this IAsyncResult asyncResult )
    {
      AsyncResult result = asyncResult as AsyncResult;

      if( result == null )
        ThrowAsyncValidationError( "The IAsyncResult is not an AsyncResult instance." );

      return result;
    }

    #endregion

    #region CastAsyncResultBase

    internal static AsyncResultBase CastAsyncResultBase( this IAsyncResult asyncResult )
    {
      AsyncResultBase result = asyncResult as AsyncResultBase;

      if( result == null )
        ThrowAsyncValidationError( "The IAsyncResult is not an AsyncResultBase instance." );

      return result;
    }

    #endregion

    #region CastContextAsyncResult

    internal static ContextAsyncResult CastContextAsyncResult( this IAsyncResult asyncResult )
    {
      ContextAsyncResult result = asyncResult as ContextAsyncResult;

      if( result == null )
        ThrowAsyncValidationError( "The IAsyncResult is not a ContextAsyncResult instance." );

      return result;
    }

    #endregion

    #region CastIAsyncResult

    /// <summary>
    /// Throws ArgumentException if the runtime type is not assignable to T; a null reference throws
    /// NullReferenceException from GetType before that check.
    /// </summary>
    public static T CastIAsyncResult<T>( this IAsyncResult asyncResult )
      where T : IAsyncResult
    {
      if( !( typeof( T ).IsAssignableFrom( asyncResult.GetType() ) ) )
        ThrowAsyncValidationError( string.Format( "The IAsyncResult is not a {0} instance.", typeof( T ).Name ) );

      return (T)asyncResult;
    }

    #endregion

    #region ValidateCallEnd

    /// <summary>
    /// The call id is checked before completion, so a reference from another call is reported as
    /// such even when it is still running.
    /// </summary>
    public static void ValidateCallEnd( this AsyncResultBase asyncResult, object callId )
    {
      if( !asyncResult.UseCallId( callId ) )
        ThrowAsyncValidationError( "The reference does not belong to the expected call." );

      if( !asyncResult.IsCompleted )
        ThrowAsyncValidationError( "The operation is not complete." );
    }

    /// <summary>
    /// Fails with an ArgumentException if the reference is not an AsyncResultBase, before the call
    /// id is compared.
    /// </summary>
    public static void ValidateCallEnd( this IAsyncResult asyncResult, object callId )
    {
      AsyncResultBase castResult = asyncResult.CastAsyncResultBase();
      castResult.ValidateCallEnd( callId );
    }

    #endregion

    #region UseCallId

    /// <summary>
    /// Returns false instead of throwing when the reference is not an AsyncResultBase, so it can be
    /// used as a test.
    /// </summary>
    public static bool UseCallId( this IAsyncResult asyncResult, object callId )
    {
      AsyncResultBase castResult = asyncResult as AsyncResultBase;
      return ( castResult != null && castResult.UseCallId( callId ) );
    }

    public static bool UseCallId( this AsyncResultBase asyncResult, object callId )
    {
      var temp1 = asyncResult.CallId;
      var temp2 = ((AsyncResultBase)asyncResult).CallId;

      // Equals is called on the stored id, so a null CallId throws; a null callId argument just
      // compares unequal.
      bool result = ( asyncResult.CallId.Equals( callId ) );
      return result;
    }

    #endregion

    #region GetLastAsyncResult

    /// <summary>
    /// Gets the LastAsyncResult from a AsyncResult reference and validates its type.
    /// </summary>
    /// <typeparam name="T">
    /// The expected type of the LastAsyncResult
    /// </typeparam>
    /// <param name="parentAsyncResult"></param>
    /// <returns></returns>
    public static T GetLastAsyncResult<T>( this IAsyncResult parentAsyncResult ) where T : IAsyncResult
    {
      AsyncResult castResult = parentAsyncResult.CastAsyncResult();

      string actual = null;

      // A null child result is reported as "null" in the message rather than failing on GetType.
      if( castResult.LastIAsyncResult == null )
        actual = "null";
      else if( !( typeof( T ).IsAssignableFrom( castResult.LastIAsyncResult.GetType() ) ) )
        actual = castResult.LastIAsyncResult.GetType().Name;

      if( actual != null )
        ThrowAsyncValidationError( string.Format(
                                    CultureInfo.CurrentCulture,
                                    "The child AsyncResult is not of the expected type. Expected={0}, Actual={1} )",
                                    typeof( T ),
                                    actual
                                    ) );

      return (T)castResult.LastIAsyncResult;
    }

    #endregion

    #region GetCallContext

    /// <summary>
    /// Gets the CallContext from a ContextAsyncResult reference and validates its type.
    /// </summary>
    /// <typeparam name="T">
    /// The expected type of the CallContext
    /// </typeparam>
    /// <param name="parentAsyncResult"></param>
    /// <returns></returns>
    public static T GetCallContext<T>( this IAsyncResult parentAsyncResult )
    {
      ContextAsyncResult castResult = parentAsyncResult.CastContextAsyncResult();

      string actual = null;

      // CallContext must be non-null here; GetType on a null context throws
      // NullReferenceException.
      if( !( typeof( T ).IsAssignableFrom( castResult.CallContext.GetType() ) ) )
        actual = castResult.CallContext.GetType().Name;

      if( actual != null )
        ThrowAsyncValidationError( string.Format(
                                    CultureInfo.CurrentCulture,
                                    "The CallContext is not of the expected type. Expected={0}, Actual={1} )",
                                    typeof( T ),
                                    actual
                                    ) );

      return (T)castResult.CallContext;
    }

    #endregion

    #region MoveAndFetchAsyncResult

    #region Parameters

    /// <summary>
    /// Computes the effective unit in which move counts are expressed.
    /// </summary>
    /// <param name="asyncResult">This instance.</param>
    /// <returns>1 if moving in unit point moves, -1 if in group moves.</returns>
    public static int GetMoveUnit( this MoveAndFetchAsyncResult asyncResult )
    {
      // The sign of the expected count selects the unit, so a negative count gives -1.
      return DataUtils.GetUnit( asyncResult.ExpectedMoveCount );
    }

    /// <summary>
    /// Computes the effective unit in which fetch counts are expressed.
    /// </summary>
    /// <param name="asyncResult">This instance.</param>
    /// <returns>1 if fetching in unit point fetches, -1 if in group fetches.</returns>
    public static int GetFetchUnit( this MoveAndFetchAsyncResult asyncResult )
    {
      return DataUtils.GetUnit( asyncResult.ExpectedFetchCount );
    }

    /// <summary>
    /// Determines whether the property move operation execution is moving forward (towards last) or backward.
    /// </summary>
    /// <param name="asyncResult">This instance.</param>
    /// <returns>
    /// True if the underlying execution is moving towards higher indexes (towards last);
    /// False if the underlying execution is moving towards lower indexes (towards first).
    /// </returns>
    /// <exception cref="InvalidOperationException">Thrown if no moves were request in this operation.</exception>
    public static bool IsMovingForward( this MoveAndFetchAsyncResult asyncResult )
    {
      // Zero moves has no direction, so it throws instead of guessing forward.
      if( asyncResult.ExpectedMoveCount == 0 )
        throw new InvalidOperationException( "No moves were made with this operation." );

      return asyncResult.ExpectedMoveCount > 0;
    }

    /// <summary>
    /// Determines whether the property fetch operation execution is fetching forward (in forward direction) or backward.
    /// </summary>
    /// <param name="asyncResult">This instance.</param>
    /// <returns>
    /// True if the underlying execution is moving towards higher indexes (towards last);
    /// False if the underlying execution is moving towards lower indexes (towards first).
    /// </returns>
    /// <exception cref="InvalidOperationException">Thrown if no fetches were request in this operation.</exception>
    public static bool IsFetchingForward( this MoveAndFetchAsyncResult asyncResult )
    {
      if( asyncResult.ExpectedFetchCount == 0 )
        throw new InvalidOperationException( "No fetches were made with this operation." );

      return asyncResult.ExpectedFetchCount > 0;
    }
    #endregion

    #region Parameters vs Result
    /// <summary>
    /// Gets a <see cref="JumpMoveAndFetchParameters"/> instance from the specified async operation reference.
    /// </summary>
    /// <param name="asyncResult">This instance.</param>
    /// <returns></returns>
    public static JumpMoveAndFetchParameters GetParameters( this JumpMoveAndFetchAsyncResult asyncResult )
    {
      // The async result's Context is passed where the result-based overload passes
      // ApproximateMove.
      return new JumpMoveAndFetchParameters(
          asyncResult.SourcePosition,
          asyncResult.ExpectedMoveCount,
          asyncResult.ExpectedFetchCount,
          asyncResult.Context );
    }
    #endregion
    #endregion

    #region ExecuteSync
    /// <summary>
    /// Wraps an already computed result in a completed AsyncResult so synchronous paths can still
    /// use the Begin/End pattern.
    /// </summary>
    internal static AsyncResult ExecuteSync( Guid callId, AsyncCallback userCallback, object asyncState, DataEnumeratorResult result )
    {
      AsyncResult asyncResult = new AsyncResult( callId, userCallback, asyncState );
      asyncResult.StartSync( result );
      return asyncResult;
    }

    #endregion

    #region GetCallResult

    public static T GetCallResult<T>( this IAsyncResult asyncResult )
    {
      AsyncResult castResult = asyncResult.CastAsyncResult();

      // A null result passes the type check and is returned as default(T); for a value type T the
      // unboxing cast then throws.
      if( castResult.LastResultData != null
        && !( typeof( T ).IsAssignableFrom( castResult.LastResultData.GetType() ) ) )
        ThrowAsyncValidationError( "The call result is not of the expected type." );

      return (T)castResult.LastResultData;
    }

    #endregion

    #region EnsureSyncness

    /// <summary>
    /// Returns the same reference so it can be chained right after a Begin call; requires the call
    /// to be both completed and completed synchronously.
    /// </summary>
    public static T EnsureSyncness<T>( this T asyncResult ) where T : IAsyncResult
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      if( !asyncResult.IsCompleted || !asyncResult.CompletedSynchronously )
        throw new InvalidOperationException( "The child must always execute synchronously." );

      return asyncResult;
    }

    #endregion

    /// <summary>
    /// Null details become empty so the message still formats.
    /// </summary>
    private static void ThrowAsyncValidationError( string details )
    {
      if( details == null )
        details = string.Empty;

      throw new ArgumentException( string.Format(
                                    CultureInfo.CurrentCulture,
                                    "The specified IAsyncResult reference is invalid. {0}",
                                    details
                                    ) );
    }
  }
}
