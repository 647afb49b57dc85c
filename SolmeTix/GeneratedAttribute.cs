/*
 * Declares a marker attribute that is allowed only on properties.
 */
using System;

namespace SolmeTix {
	[AttributeUsage(AttributeTargets.Property)]
	public class GeneratedAttribute : Attribute {}
}
