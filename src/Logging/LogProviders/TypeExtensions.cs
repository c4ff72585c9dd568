/*
 * Wraps Type.GetConstructor and Type.GetMethod as extension methods that look up members by exact
 * parameter types, returning null when none match.
 */
using System;
using System.Reflection;

namespace PriraTor.Server.DocumentQueues.Logging.LogProviders
{
	internal static class TypeExtensions
	{
		internal static ConstructorInfo GetConstructorPortable(this Type type, params Type[] types)
		{
			return type.GetConstructor(types);
		}

		internal static MethodInfo GetMethod(this Type type, string name, params Type[] types)
		{
			return type.GetMethod(name, types);
		}
	}
}
