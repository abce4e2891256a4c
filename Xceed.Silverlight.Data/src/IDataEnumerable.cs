/*
 * Produces an asynchronous enumerator over elements of type T.
 */
using System.Windows;

namespace Xceed.Silverlight.Data
{
    internal interface IDataEnumerable<T>
    {
       IAsyncEnumerator<T> GetAsyncDataEnumerator();
    }
}
