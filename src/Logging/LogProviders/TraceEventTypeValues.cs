/*
 * Finds System.Diagnostics.TraceEventType by reflection in the assembly defining Uri and caches
 * five of its members as ints; if that type is absent, Type stays null and all five stay zero.
 */
using System;

namespace PriraTor.Server.DocumentQueues.Logging.LogProviders
{
	internal static class TraceEventTypeValues
	{
		internal static readonly Type Type;

		internal static readonly int Verbose;
		internal static readonly int Information;
		internal static readonly int Warning;
		internal static readonly int Error;
		internal static readonly int Critical;

		static TraceEventTypeValues()
		{
			Type = typeof(Uri).Assembly.GetType("System.Diagnostics.TraceEventType");
			if (Type == null)
			{
				return;
			}

			// Case-sensitive parse; a missing name makes Enum.Parse throw during type
			// initialization.
			Verbose = (int) Enum.Parse(Type, "Verbose", false);
			Information = (int) Enum.Parse(Type, "Information", false);
			Warning = (int) Enum.Parse(Type, "Warning", false);
			Error = (int) Enum.Parse(Type, "Error", false);
			Critical = (int) Enum.Parse(Type, "Critical", false);
		}
	}
}
