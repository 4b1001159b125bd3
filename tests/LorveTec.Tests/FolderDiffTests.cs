/*
 * Tests that FolderDiff.DiffFiles, run over temporary folders, lists the files whose previous and
 * new versions differ, that a solution narrows that list to the files its projects name, and that
 * Tools.AddFileToProject writes an entry ProjectInfo reads back as the same file. The Diff helper
 * starts the comparison, waits up to 30 seconds for Finished, and turns each found file's Custom
 * path into a sorted path relative to the custom folder. The three diff tests differ only in the
 * folders and solution they pass, so their expected lists can be compared as plain arrays.
 */
namespace LorveTec.Tests
{
    using LorveTec.Types;
    using Prism.Interactivity.InteractionRequest;
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Xunit;

    /// <summary>
    /// Release Version and Upgrade Custom: the files whose previous and new versions differ, and
    /// the solution and project files that choose which files count.
    /// </summary>
    public class FolderDiffTests
    {
        /// <summary>
        /// Runs DiffFiles as the view models do, subscribing to Finished after the call, and
        /// returns the files found and the Notification raised.
        /// </summary>
        private static async Task<(string[] Files, Notification Notification)> Diff(string customFolder, string previousFolder, string newFolder, SolutionInfo solution)
        {
            // A fresh FolderDiff per call, so no Files, handlers or progress state carry over from
            // another test.
            var differ = new FolderDiff();
            Notification notification = null;
            // Subscribed before DiffFiles starts, so a notification raised at any point during the
            // run is kept; only the last one raised is returned.
            differ.Notify.Raised += (sender, e) => notification = (Notification)e.Context;
            var finished = new TaskCompletionSource();

            differ.DiffFiles(customFolder, previousFolder, newFolder, solution);
            // The handler is attached only after DiffFiles returns, so if Finished were raised
            // inside that call the task would never complete and the wait below would fail with a
            // TimeoutException.
            differ.Finished += (sender, e) => finished.SetResult();
            // WaitAsync throws TimeoutException after 30 seconds instead of hanging the run.
            await finished.Task.WaitAsync(TimeSpan.FromSeconds(30));

            // By the time Finished is raised, the progress indicator must already be off.
            Assert.False(differ.WaitForProcess.InProgress);
            // Sorting makes the assertions independent of the order in which the folders were
            // walked.
            return (differ.Files.Select(file => Path.GetRelativePath(customFolder, file.Custom.FullName)).OrderBy(name => name).ToArray(), notification);
        }

        [Fact]
        public async Task DiffFiles_ListsTheFilesThatChangedOrExistOnOneSideOnly()
        {
            // Each test gets its own folders, so files from other tests never show up in the
            // comparison.
            var previous = TestFolders.NewFolder();
            var current = TestFolders.NewFolder();
            TestFolders.WriteFile(previous, "same.crm", "a");
            TestFolders.WriteFile(current, "same.crm", "a");
            TestFolders.WriteFile(previous, Path.Combine("sub", "changed.tbl"), "ab");
            // "ab" and "ba" have the same length, so this file only counts as changed if the
            // contents are compared, not just the sizes.
            TestFolders.WriteFile(current, Path.Combine("sub", "changed.tbl"), "ba");
            TestFolders.WriteFile(current, "added.crm", "b");
            TestFolders.WriteFile(previous, "removed.crm", "c");

            // Release Version compares the new folder's files against the previous version.
            var (files, notification) = await Diff(current, previous, current, null);

            // same.crm has equal content in both folders and is left out; only added.crm and
            // sub/changed.tbl are expected.
            Assert.Equal(new[] { "added.crm", Path.Combine("sub", "changed.tbl") }, files);
            // The message must carry the count of files found, here 2.
            Assert.Contains("2", (string)notification.Content);
        }

        [Fact]
        public async Task DiffFiles_WithASolution_ComparesOnlyTheFilesItsProjectsList()
        {
            var custom = TestFolders.NewFolder();
            var previous = TestFolders.NewFolder();
            var current = TestFolders.NewFolder();
            // Of the two solution entries, only the second points at a project file
            // (app/app.crmproj); the first one's path, Docs, is not a file.
            var solution = TestFolders.WriteFile(custom, "custom.sln",
                "Project(\"{2150E333-8FDC-42A3-9474-1A3956D46DE8}\") = \"Docs\", \"Docs\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n" +
                "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"app\", \"" + Path.Combine("app", "app.crmproj") + "\", \"{22222222-2222-2222-2222-222222222222}\"\nEndProject\n");
            // The project names orders.crm relative to its own folder, app.
            TestFolders.WriteFile(custom, Path.Combine("app", "app.crmproj"), "<project><file>orders.crm</file></project>");
            // Every folder gets both files with different text, so without the project filter both
            // would count as changed.
            foreach (var (folder, text) in new[] { (custom, "custom"), (previous, "1"), (current, "2") })
            {
                TestFolders.WriteFile(folder, Path.Combine("app", "orders.crm"), text);
                TestFolders.WriteFile(folder, Path.Combine("app", "unlisted.crm"), text);
            }

            // Upgrade Custom compares the custom files' base files in the previous and new parent.
            var (files, _) = await Diff(custom, previous, current, new SolutionInfo { FullPath = solution });

            // unlisted.crm differs between "1" and "2" too, yet it is left out because no project
            // lists it.
            Assert.Equal(new[] { Path.Combine("app", "orders.crm") }, files);
        }

        [Fact]
        public void AddFileToProject_WritesAPathThatTheProjectReadsBackAsTheSameFile()
        {
            var folder = TestFolders.NewFolder();
            var project = TestFolders.WriteFile(folder, Path.Combine("app", "app.crmproj"), "<project><file>orders.crm</file></project>");
            var added = TestFolders.WriteFile(folder, Path.Combine("scripts", "new.crm"), "");

            // Adds a file from a sibling folder, scripts, to a project in app, so the entry has to
            // reach outside the project's folder.
            Tools.AddFileToProject(added, project);

            // Reading the project back gives the existing entry resolved against app first, then
            // the added file at its own full path; whatever form the written entry takes, it must
            // resolve to that path.
            Assert.Equal(new[] { Path.Combine(folder, "app", "orders.crm"), added },
                new ProjectInfo { FullPath = project }.Files.Select(file => file.FullName));
        }
    }
}
