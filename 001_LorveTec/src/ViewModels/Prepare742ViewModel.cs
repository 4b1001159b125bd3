/*
 * Turns a list of tab-separated text lines into a quoted, comma-separated file with the .742
 * extension. Each line can be prefixed with a file column and a running id. The bound option
 * properties hold the settings. Create742 runs DoProcessing on a worker thread, feeds its progress
 * reports into WaitForProcess, and then opens Explorer with the written file selected.
 * DoProcessing reads the option properties while it runs, so they should be set before Create742
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorveTec.Types;
using Prism.Interactivity.InteractionRequest;

namespace LorveTec.ViewModels
{
    public class Prepare742ViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the bound properties below. Each setter returns early on an unchanged
        /// value, so no change notification fires for a repeated assignment.
        /// </summary>
        bool _AutoId;
        string _Data;
        string _File;
        int _IdStart;
        bool _ReplaceEmpty;

        public Prepare742ViewModel(Controller controller)
        {
            Controller = controller;
        }

        public bool AutoId
        {
            get => _AutoId;

            set
            {
                if (_AutoId == value)
                {
                    return;
                }

                _AutoId = value;
                OnPropertyChanged(nameof(AutoId));
            }
        }

        public string Data
        {
            get => _Data;

            set
            {
                if (_Data == value)
                {
                    return;
                }

                _Data = value;
                OnPropertyChanged(nameof(Data));
            }
        }

        public string File
        {
            get => _File;

            set
            {
                if (_File == value)
                {
                    return;
                }

                _File = value;
                OnPropertyChanged(nameof(File));
            }
        }

        public int IdStart
        {
            get => _IdStart;

            set
            {
                if (_IdStart == value)
                {
                    return;
                }

                _IdStart = value;
                OnPropertyChanged(nameof(IdStart));
            }
        }

        public bool ReplaceEmpty
        {
            get => _ReplaceEmpty;

            set
            {
                if (_ReplaceEmpty == value)
                {
                    return;
                }

                _ReplaceEmpty = value;
                OnPropertyChanged(nameof(ReplaceEmpty));
            }
        }

        /// <summary>
        /// async void so it can be wired straight to the UI; a failure while writing the file ends
        /// the wait and is shown on Notify.
        /// </summary>
        public async void Create742(string outputFile, List<string> data)
        {
            WaitForProcess.Progress = 0;
            WaitForProcess.Message = "Creating 742";
            WaitForProcess.InProgress = true;

            // The check is case-sensitive: "out" becomes "out.742", "out.742" is left as is, and
            // "out.TXT" becomes "out.TXT.742".
            if (!outputFile.EndsWith(".742"))
            {
                outputFile += ".742";
            }

            // Progress<T> is created on the calling thread and posts each report back to that
            // thread's synchronization context, so WaitForProcess is updated there while
            // DoProcessing runs on the thread pool.
            var progress = new Progress<ProgressReport>(report =>
            {
                WaitForProcess.Progress = report.Progress;
                WaitForProcess.Message = report.Message;
            });

            try
            {
                // Exceptions thrown inside DoProcessing surface here when the task is awaited.
                await Task.Run(() => { DoProcessing(outputFile, data, progress); });
            }
            catch (Exception e)
            {
                WaitForProcess.InProgress = false;
                Notify.Raise(new Notification { Title = "Create 742", Content = e.Message });
                return;
            }

            WaitForProcess.InProgress = false;
            // Explorer's /select switch opens the containing folder with the new file highlighted.
            // The path is quoted so that spaces in it survive.
            Process.Start(new ProcessStartInfo { FileName = "explorer", Arguments = "/select, \"" + outputFile + "\"" });
        }

        public void DoProcessing(string outputFile, List<string> data, IProgress<ProgressReport> progress)
        {
            var delimiter = "\t";
            var filePrefix = "";
            // The id counter starts at IdStart and advances only for lines written while AutoId is
            // on.
            var cnt = IdStart;
            if (!string.IsNullOrWhiteSpace(File))
            {
                // With File set to x, every line gets the leading column "x",. A blank or
                // whitespace File adds nothing.
                filePrefix = "\"" + File + "\",";
            }
            // FileMode.Create truncates an existing file of the same name. The using declarations
            // flush and close the writer when the method returns, including when it throws.
            using var fs = new FileStream(outputFile, FileMode.Create);
            using var sw = new StreamWriter(fs);

            // Progress divides by the last index, so for five lines ln runs 0 to 4 and reports 0,
            // 25, 50, 75 and 100 percent.
            var dataCount = data.Count - 1;
            for (var ln = 0; ln < data.Count; ln++)
            {
                progress?.Report(new ProgressReport { Progress = (int)((double)ln / dataCount * 100), Message = "Processing line " + ln + " of " + dataCount });
                Thread.Sleep(1);

                // Embedded line breaks are stripped so that each item is written as exactly one
                // output line.
                var line = data[ln].Replace(Environment.NewLine, "");

                // Only empty or whitespace-only fields are replaced. Example: a<TAB><TAB>b splits
                // into a, empty and b. The empty field becomes <!Skip!>, and joining gives
                // a","<!Skip!>","b, which the quote steps below wrap into "a","<!Skip!>","b".
                if (ReplaceEmpty)
                {
                    var split = line.Split('\t');
                    for (var i = 0; i < split.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(split[i]))
                        {
                            split[i] = "<!Skip!>";
                        }
                    }
                    line = string.Join("\",\"", split);
                }

                // The whole line is wrapped in quotes unless it is already quoted. The tab
                // replacement below then closes and reopens quotes at every field boundary,
                // turning a<TAB>b into "a","b".
                if (!line.StartsWith("\""))
                {
                    line = "\"" + line;
                }

                if (!line.EndsWith("\""))
                {
                    line += "\"";
                }

                line = line.Replace(delimiter, "\",\"");
               
                // With AutoId on, IdStart 5 and File x, the example line above becomes
                // "x","5","a","<!Skip!>","b", and the next line gets id 6.
                if (AutoId)
                {
                    line = filePrefix + "\"" + cnt + "\"," + line;
                    cnt++;
                }
                else
                {
                    line = filePrefix + line;
                }
                
                sw.WriteLine(line);
            }
        }
    }
}
