using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// Tools keeps the loaded settings in a static field, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorveTec.Tests
{
    /// <summary>
    /// Temporary folders for the tests, under one root that is deleted when the run ends. Before
    /// any of LorveTec's code runs, the user's settings folder (on Linux $XDG_CONFIG_HOME, which
    /// Tools reads once) is pointed at that root, so the tests never touch the user's settings.
    /// </summary>
    internal static class TestFolders
    {
        private static string Root;

        [ModuleInitializer]
        internal static void PointSettingsAtTheRoot()
        {
            Root = Directory.CreateTempSubdirectory("lorvetec-tests-").FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Root, true);
        }

        public static string SettingsFile => Path.Combine(Root, "SOLMEREN Toolbox", "Settings.json");

        /// <summary>
        /// Starts a test from no settings file, as on a first start.
        /// </summary>
        public static void DeleteSettings()
        {
            if (File.Exists(SettingsFile))
                File.Delete(SettingsFile);
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Writes the file, making its folders, and returns its full path.
        /// </summary>
        public static string WriteFile(string folder, string relativePath, string text)
        {
            var path = Path.Combine(folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }
    }
}
