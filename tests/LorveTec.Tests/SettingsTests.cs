/*
 * Tests that a new Controller's Settings hold the tool defaults when no settings file exists or
 * the file cannot be parsed, and that changing a setting writes the file so a later Controller
 * reads the change back. Each test starts with no settings file.
 */
namespace LorveTec.Tests
{
    using LorveTec.ViewModels;
    using System.IO;
    using Xunit;

    /// <summary>
    /// The settings file that every Controller loads and every change of a setting writes.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and no test
        /// sees a file left by another.
        /// </summary>
        public SettingsTests()
        {
            TestFolders.DeleteSettings();
        }

        private static void AssertToolDefaults(SettingsViewModel settings)
        {
            // The default tools: a three-file diff app path and command lines whose {0}, {1}, {2}
            // stand for the files in argument order.
            Assert.Equal(@"C:\Program Files\KDiff3\kdiff3.exe", settings.ThreeFileDiffApp);
            Assert.Equal("{0} {1} {2}", settings.ThreeFileDiffCmdLine);
            Assert.Equal("{0} {1} {2} -o {1}", settings.ThreeFileMergeCmdLine);
            Assert.Equal("{0} {1}", settings.TwoFileDiffCmdLine);
            Assert.Equal("{0} {1} -o {1}", settings.TwoFileMergeCmdLine);
        }

        [Fact]
        public void NoFile_GivesTheDefaultsAndWritesNothing()
        {
            AssertToolDefaults(new Controller().Settings);
            // Only reading the defaults must not create a settings file.
            Assert.False(File.Exists(TestFolders.SettingsFile));
        }

        [Fact]
        public void AChange_IsWrittenAndReadBackByANewController()
        {
            // Setting the property is enough to write the file; no separate save call is made.
            new Controller().Settings.TwoFileDiffCmdLine = "{1} {0}";

            var loaded = new Controller().Settings;
            Assert.Equal("{1} {0}", loaded.TwoFileDiffCmdLine);
            // A setting left unchanged still reads back as its default.
            Assert.Equal("{0} {1} {2}", loaded.ThreeFileDiffCmdLine);
        }

        [Fact]
        public void AnUnreadableFile_GivesTheDefaults()
        {
            // The JSON is cut off after a property name, so parsing fails; loading must fall back
            // to the defaults rather than throw.
            TestFolders.WriteFile(Path.GetDirectoryName(TestFolders.SettingsFile), "Settings.json", "{ \"TwoFileDiffCmdLine\": ");

            AssertToolDefaults(new Controller().Settings);
        }
    }
}
