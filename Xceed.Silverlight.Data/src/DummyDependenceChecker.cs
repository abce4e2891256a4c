/*
 * Declares a predicate over two values of T, isThisDummy and dependOnThisOne, that returns a bool.
 */
namespace Xceed.Silverlight.Data
{
	internal delegate bool DummyDependenceChecker<T>( T isThisDummy, T dependOnThisOne );
}
