/*
 * Tests that Prepare742ViewModel.DoProcessing turns tab-separated lines into quoted,
 * comma-separated lines, optionally prefixed with the File value and a running ID, or with empty
 * fields filled. They also check that Create742 reports a file it cannot write through Notify and
 * turns WaitForProcess off. Process writes to a fresh folder and returns what the file contains.
 */
namespace LorveTec.Tests
{
    using LorveTec.ViewModels;
    using Prism.Interactivity.InteractionRequest;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Xunit;

    /// <summary>
    /// Prepare 742: tab-separated lines become the quoted, comma-separated lines of a .742 file.
    /// </summary>
    public class Prepare742Tests
    {
        /// <summary>
        /// Writes to a new folder each time and passes null as the third argument; the result is
        /// read back line by line.
        /// </summary>
        private static string[] Process(Prepare742ViewModel viewModel, params string[] lines)
        {
            var output = Path.Combine(TestFolders.NewFolder(), "out.742");
            viewModel.DoProcessing(output, new List<string>(lines), null);
            return File.ReadAllLines(output);
        }

        [Fact]
        public void DoProcessing_PrefixesTheFileAndARunningIdFromIdStart()
        {
            // Worked example: with IdStart 10 the first line gets ID "10" and the second "11",
            // each after the quoted File value "a".
            var viewModel = new Prepare742ViewModel(new Controller()) { File = "a", AutoId = true, IdStart = 10 };

            Assert.Equal(new[] { "\"a\",\"10\",\"x\",\"y\"", "\"a\",\"11\",\"z\",\"w\"" }, Process(viewModel, "x\ty", "z\tw"));
        }

        [Fact]
        public void DoProcessing_ReplaceEmpty_PutsSkipInEveryEmptyField()
        {
            var viewModel = new Prepare742ViewModel(new Controller()) { ReplaceEmpty = true };

            // "x\t\ty" has an empty middle field, and " \tz" begins with a field that is a single
            // space; both count as empty and become <!Skip!>.
            Assert.Equal(new[] { "\"x\",\"<!Skip!>\",\"y\"", "\"<!Skip!>\",\"z\"" }, Process(viewModel, "x\t\ty", " \tz"));
        }

        [Fact]
        public async Task Create742_AFileThatCannotBeWrittenIsShownAndEndsTheWait()
        {
            var viewModel = new Prepare742ViewModel(new Controller());
            var shown = new TaskCompletionSource<Notification>();
            viewModel.Notify.Raised += (sender, e) => shown.SetResult((Notification)e.Context);

            // The folder "missing" does not exist, so the write fails; the message is expected to
            // name out.742, meaning ".742" is added to the given path.
            viewModel.Create742(Path.Combine(TestFolders.NewFolder(), "missing", "out"), new List<string> { "x" });

            // WaitAsync limits the wait to 30 seconds, so a missing notification fails the test
            // instead of hanging it.
            Assert.Contains("out.742", (string)(await shown.Task.WaitAsync(TimeSpan.FromSeconds(30))).Content);
            // The failure must also end the wait state, not just show a message.
            Assert.False(viewModel.WaitForProcess.InProgress);
        }
    }
}
