/*
 * Returns every exported type that implements IMessage, directly or through a base type or
 * interface, from the currently loaded assemblies whose simple name ends with "Shared"; assemblies
 * loaded later are not included.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;

namespace Brinotec.Infrastructure.Messages
{
	internal static class KnownTypesProvider
	{
		internal static Type[] GetKnownTypes(System.Reflection.ICustomAttributeProvider knownTypeAttributeTarget)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(x => x.GetName().Name.EndsWith("Shared"))
				.SelectMany(x => x.GetExportedTypes())
				.Where(x => x.GetInterfaces().Any(y => (y == typeof(IMessage))))
				.ToArray();
		}
	}
}
