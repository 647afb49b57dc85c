/*
 * Marker attribute with no data, usable only on classes; MethodCallActionForBaseClass carries it.
 */
using System;

namespace SolmeTix.Actions
{
	[AttributeUsage(AttributeTargets.Class)]
	public class SkipTuningAttribute : Attribute
	{
	}
}
