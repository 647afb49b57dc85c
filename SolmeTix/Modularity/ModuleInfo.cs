/*
 * Builds a module description from a metadata dictionary, using defaults for missing keys: name
 * "Unknown", WhenAvailable unless OnDemand is true, and no dependencies.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Modularity
{
	internal class ModuleInfo
	{
		public ModuleInfo(IDictionary<String, Object> metadata)
		{
			ModuleName = (String)metadata.FindOrDefault("ModuleName", "Unknown");
			InitializationMode = (Boolean)metadata.FindOrDefault("OnDemand", false)
				? InitializationMode.OnDemand : InitializationMode.WhenAvailable;

			// A lone string becomes a one-element set, an array a set with duplicates collapsed;
			// the default empty array gives an empty set.
			var depObj = metadata.FindOrDefault("DependentModuleName", new String[0]);
			if (depObj is String)
			{
				DependsOn = new HashSet<String>(new[] { (String)depObj });
			}
			else
			{
				// Any value that is neither a string nor a string array fails this cast with
				// InvalidCastException.
				DependsOn = new HashSet<String>((String[])depObj);
			}
		}

		public String ModuleName { get; set; }
		public ICollection<String> DependsOn { get; private set; }
		public InitializationMode InitializationMode { get; set; }
		/// <summary>
		/// Not set by the constructor, so it starts at the enum's default value.
		/// </summary>
		public ModuleState State { get; set; }
	}
}
