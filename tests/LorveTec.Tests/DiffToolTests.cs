namespace LorveTec.Tests
{
    using LorveTec.Types;
    using LorveTec.ViewModels;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Versioning;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// Super Diff: the configured diff or merge tool is started with the files in the order of the
    /// command line's placeholders.
    /// </summary>
    [SupportedOSPlatform("linux")]
    public class DiffToolTests
    {
        [Fact]
        public void ShowDiffOfFiles_StartsTheToolWithEachFileAsOneArgumentInPlaceholderOrder()
        {
            var folder = TestFolders.NewFolder();
            var arguments = Path.Combine(folder, "arguments");
            // The tool writes each argument it gets on a line of its own.
            var tool = TestFolders.WriteFile(folder, "tool.sh", "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + arguments + ".part\" && mv \"" + arguments + ".part\" \"" + arguments + "\"\n");
            File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            TestFolders.DeleteSettings();
            var settings = new Controller().Settings;
            settings.TwoFileDiffApp = tool;
            settings.ThreeFileMergeApp = tool;
            var files = new FileDiffInfo
            {
                Old = new FileInfo(Path.Combine(folder, "old file.crm")),
                Custom = new FileInfo(Path.Combine(folder, "custom file.crm"))
            };

            Tools.ShowDiffOfFiles(files, false);
            Assert.Equal(new[] { files.Old.FullName, files.Custom.FullName }, ReadArguments(arguments));

            files.New = new FileInfo(Path.Combine(folder, "new file.crm"));
            Tools.ShowDiffOfFiles(files, true);
            Assert.Equal(new[] { files.Old.FullName, files.Custom.FullName, files.New.FullName, "-o", files.Custom.FullName }, ReadArguments(arguments));
        }

        /// <summary>
        /// Waits for the tool's arguments file, reads it and deletes it for the next start.
        /// </summary>
        private static string[] ReadArguments(string path)
        {
            var watch = Stopwatch.StartNew();
            while (!File.Exists(path) && watch.Elapsed.TotalSeconds < 30)
                Thread.Sleep(20);
            var lines = File.ReadAllLines(path);
            File.Delete(path);
            return lines;
        }
    }
}
