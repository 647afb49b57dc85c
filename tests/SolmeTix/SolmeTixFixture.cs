using System;
using System.IO;
using System.Reflection;
using SolmeTix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Bootstraps SolmeTix once per test run. SolmeTix keeps its state in statics, so every
    /// SolmeTix test joins the collection below instead of bootstrapping again.
    /// </summary>
    /// <remarks>
    /// MEF's DirectoryCatalog scans every DLL of the application folder, and under Mono it throws
    /// on Dorlevex.Utils.dll (LogicalTreeHelperEx names WPF types). So the application folder is
    /// a subfolder of the test output holding copies of the assemblies in <see cref="Assemblies"/>;
    /// MEF loads them by name, so the types are those already loaded. Add an assembly there to
    /// bring its parts into the container.
    /// </remarks>
    public class SolmeTixFixture
    {
        public static readonly Assembly[] Assemblies =
        {
            typeof(CommonBootstrapper).Assembly,
            typeof(SolmeTixFixture).Assembly,
            typeof(Dorlevex.Entropy.EPass.WebInstaller.ViewModel.EmbeddedUIMain).Assembly,
        };

        private static readonly Lazy<string> _folder = new Lazy<string>(() =>
        {
            var folder = Path.Combine(Path.GetDirectoryName(typeof(SolmeTixFixture).Assembly.Location), "SolmeTixApp");
            Directory.CreateDirectory(folder);
            foreach (var assembly in Assemblies)
                File.Copy(assembly.Location, Path.Combine(folder, Path.GetFileName(assembly.Location)), true);

            new Tests.SolmeTix.Core.CoreBootstrapper(folder).Run();
            return folder;
        });

        public SolmeTixFixture()
        {
            Folder = _folder.Value;
        }

        /// <summary>
        /// The application folder the container was built from.
        /// </summary>
        public string Folder { get; private set; }
    }

    /// <summary>
    /// Put [Collection(SolmeTixCollection.Name)] on a test class to run it after the bootstrap.
    /// </summary>
    [CollectionDefinition(Name)]
    public class SolmeTixCollection : ICollectionFixture<SolmeTixFixture>
    {
        public const string Name = "SolmeTix";
    }
}
