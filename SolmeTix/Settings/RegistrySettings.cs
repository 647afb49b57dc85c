/*
 * Stores string settings as values under the current user's registry hive, below SOFTWARE. Reads
 * go through the _values dictionary via FindOrAdd, with a registry read as the fallback. Writes
 * update both the registry and the dictionary and raise ParameterChanged, and Clear removes every
 * value and raises Reset. Without an explicit path the key is Company\Product from the entry
 * assembly. Derived classes are exported to MEF as ISettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using Microsoft.Win32;

namespace SolmeTix.Settings
{
	[InheritedExport(typeof(ISettings))]
	public abstract class RegistrySettings : ISettings
	{
		#region Fields

		private const string REGISTRY_KEY = "SOFTWARE";
		private string _path;

		#endregion

		#region Ctor

		/// <summary>
		/// Without an entry assembly, the CommonBootstrapper type is used as the main type.
		/// </summary>
		private static Type GetAppMainType()
		{
			var assembly = Assembly.GetEntryAssembly();

			if (assembly != null)
			{
				return assembly.EntryPoint.ReflectedType;
			}

			return typeof(CommonBootstrapper);
		}

		public RegistrySettings()
			: this("{0}\\{1}".FormatWith(GetCompanyName(), GetProductName()))
		{
		}

		public RegistrySettings(string path)
		{
			// Example: path "MyApp" becomes "SOFTWARE\MyApp" under HKEY_CURRENT_USER.
			_path = "{0}\\{1}".FormatWith(REGISTRY_KEY, path);
		}

		#endregion

		#region ISettings

		private Dictionary<string, string> _values = new Dictionary<string, string>();
		public string this[string key]
		{
			get
			{
				return _values.FindOrAdd(key,
										 () =>
										 {
											 // The key is opened read-only, and a missing key
											 // yields null rather than an error.
											 var regKey = Registry.CurrentUser.OpenSubKey(_path);
											 if (regKey == null)
												 return null;
											 var value = (string)regKey.GetValue(key, null);
											 regKey.Close();
											 return value;
										 });
			}
			set
			{
				// CreateSubKey opens the key or creates it if missing; a null value deletes the
				// entry, and false keeps an absent value from throwing.
				var regKey = Registry.CurrentUser.CreateSubKey(_path);
				if (value != null)
					regKey.SetValue(key, value);
				else
					regKey.DeleteValue(key, false);
				_values[key] = value;
				regKey.Close();
				OnParameterChanged(key);
			}
		}

		public void Clear()
		{
			// After this the key still exists but holds no values.
			var regKey = Registry.CurrentUser.CreateSubKey(_path);

			var valueNames = regKey.GetValueNames();
			foreach(var valueName in valueNames)
			{
				regKey.DeleteValue(valueName, false);
			}

			regKey.Close();

			_values.Clear();

			OnReset();
		}

		#endregion

		#region Events

		public event Action<string> ParameterChanged;

		protected virtual void OnParameterChanged(string parameterName)
		{
			var handler = ParameterChanged;
			if(handler != null)
			{
				handler(parameterName);
			}
		}

		public event Action Reset;

		protected virtual void OnReset()
		{
			var handler = Reset;
			if(handler != null)
			{
				handler();
			}
		}

		#endregion

		#region Utils

		private static string GetCompanyName()
		{
			string company = null;

			var assembly = Assembly.GetEntryAssembly();

			if (assembly != null)
			{
				var attributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

				if (attributes != null && attributes.Length > 0)
				{
					company = ((AssemblyCompanyAttribute)attributes[0]).Company;
				}
			}

			// Without a company attribute the product name is used, so the default path can read
			// "Editor\Editor".
			if(company == null || company.Length == 0)
			{
				company = GetProductName();
			}

			return company;
		}

		private static string GetProductName()
		{
			string product = null;

			var assembly = Assembly.GetEntryAssembly();

			if (assembly != null)
			{
				var attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);

				if (attributes != null && attributes.Length > 0)
				{
					product = ((AssemblyProductAttribute)attributes[0]).Product;
				}
			}

			// Fallback to the last segment of the main type's namespace: "Acme.Tools.Editor" gives
			// "Editor", a namespace ending in a dot is used whole, and a type with no namespace
			// gives its own name.
			if (product == null || product.Length == 0)
			{
				var mainType = GetAppMainType();

				if (mainType != null)
				{
					string ns = mainType.Namespace;
					if (!String.IsNullOrEmpty(ns))
					{
						int last = ns.LastIndexOf(".");
						if (last != -1 && last < ns.Length - 1)
						{
							product = ns.Substring(last + 1);
						}
						else
						{
							product = ns;
						}
					}
					else
					{
						product = mainType.Name;
					}
				}
			}

			return product;
		}

		#endregion
	}
}
