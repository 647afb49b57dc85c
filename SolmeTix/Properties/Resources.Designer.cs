using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace SolmeTix.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		static ResourceManager resourceMan;
		static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					var manager = new ResourceManager("SolmeTix.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string CyclicDependencyFound
		{
			get { return ResourceManager.GetString("CyclicDependencyFound", resourceCulture); }
		}

		internal static string DefaultTextLoggerPattern
		{
			get { return ResourceManager.GetString("DefaultTextLoggerPattern", resourceCulture); }
		}

		internal static string DependencyForUnknownModule
		{
			get { return ResourceManager.GetString("DependencyForUnknownModule", resourceCulture); }
		}

		internal static string DependencyOnMissingModule
		{
			get { return ResourceManager.GetString("DependencyOnMissingModule", resourceCulture); }
		}

		internal static string DuplicatedModule
		{
			get { return ResourceManager.GetString("DuplicatedModule", resourceCulture); }
		}

		internal static string StringCannotBeNullOrEmpty
		{
			get { return ResourceManager.GetString("StringCannotBeNullOrEmpty", resourceCulture); }
		}
	}
}
