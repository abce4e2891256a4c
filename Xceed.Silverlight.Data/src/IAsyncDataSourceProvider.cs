/*
 * Extends buffer configuration with a settable TimeSpan interval between query requests.
 */
using System;

namespace Xceed.Silverlight.Data
{
	public interface IAsyncDataSourceProvider : IBufferConfigurable
	{
		TimeSpan QueryRequestInterval { get; set; }
	}
}
