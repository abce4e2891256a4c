namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Provides the base class for buffering algorithms used by the <see cref="DataSource" /> class.
  /// </summary>
  public abstract class BufferConfiguration
  {
#region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BufferConfiguration" /> class.
    /// </summary>
    internal BufferConfiguration()
    {
    }

#endregion

#region Internal Methods

    /// <summary>
    /// Each implementation gives raw sizes; the Find methods clamp them to the ranges held in
    /// BufferInfo.
    /// </summary>
    internal abstract void Initialize( BufferInfo bufferInfo );
    internal abstract int GetActivePreFetchSize( BufferInfo bufferInfo );
    internal abstract int GetPassivePreFetchSize( BufferInfo bufferInfo );
    internal abstract int GetBufferCapacity( BufferInfo bufferInfo );

    /// <summary>
    /// A new configuration object resets the buffer info, so a refresh never leaves state from the
    /// previous configuration in place; Initialize runs only once per reset.
    /// </summary>
    internal static void Prepare( BufferConfiguration configuration, BufferInfo bufferInfo )
    {
      if( ( bufferInfo.BufferConfiguration != null ) && ( bufferInfo.BufferConfiguration != configuration ) )
      {
        // While processing a refresh the BufferConfiguration may be updated by the user
        // and that do not reset the State or IsInitialized properties.
        bufferInfo.Reset();
      }
     
      if( !bufferInfo.IsInitialized )
      {
        configuration.Initialize( bufferInfo );
        
        bufferInfo.IsInitialized = true;
        bufferInfo.BufferConfiguration = configuration;
      }
    }

    internal int FindActivePreFetchSize( BufferInfo bufferInfo )
    {
      int preFetchSize = this.GetActivePreFetchSize( bufferInfo );
      int[] preFetchingSizeRange = bufferInfo.ActivePreFetchingSizeRange;

      // For example, with a range [10, 50], a raw size of 80 gives 50 and 3 gives 10.
      return Clamp( preFetchSize, preFetchingSizeRange[ 0 ], preFetchingSizeRange[ 1 ] );
    }

    internal int FindPassivePreFetchSize( BufferInfo bufferInfo )
    {
      int preFetchSize = this.GetPassivePreFetchSize( bufferInfo );
      int[] preFetchingSizeRange = bufferInfo.PassivePreFetchingSizeRange;

      return Clamp( preFetchSize, preFetchingSizeRange[ 0 ], preFetchingSizeRange[ 1 ] );
    }

    internal int FindBufferCapacity( BufferInfo bufferInfo )
    {
      int bufferCapacity = this.GetBufferCapacity( bufferInfo );
      int[] bufferCapacityRange = bufferInfo.CapacityRange;

      return Clamp( bufferCapacity, bufferCapacityRange[ 0 ], bufferCapacityRange[ 1 ] );
    }

    private static int Clamp( int value, int minimum, int maximum )
    {
      if( value < minimum )
        return minimum;

      if( value > maximum )
        return maximum;

      return value;
    }

#endregion
  }
}
