/*
 * Tests the image-size program end to end by running its built DLL in a pseudo-terminal and
 * checking its console text, report file and error log in a temporary working directory.
 * MakeFolder builds a tree with two PNGs of known sizes and one non-image file. Each test runs the
 * program once or twice and checks one outcome.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace image_size.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// On Unix these paths are not rooted, so Path.Combine with the working directory gives one
        /// file inside it whose name contains the backslashes.
        /// </summary>
        const string Report = "C:\\image size data\\FolderAnalyze.txt";
        const string ErrorLog = "C:\\image size data\\Errors.log";

        // Starts the built program in a 100-column terminal, as a user does, and answers its key prompts.
        static string Run(string workDir, string arguments)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "image_size.dll");
            // script runs the command under a pseudo-terminal so that stty can set the width to
            // 100 columns, which the report padding depends on; /dev/null takes the typescript.
            var start = new ProcessStartInfo("script")
            {
                WorkingDirectory = workDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            foreach (string part in new[] { "-qec", $"stty cols 100; dotnet '{dll}' {arguments}", "/dev/null" })
                start.ArgumentList.Add(part);
            using Process process = Process.Start(start)!;
            // Two keystrokes answer the program's key prompts, and closing input keeps any further
            // read from waiting.
            process.StandardInput.Write("xx");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000));
            return output;
        }

        static string MakeFolder()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            using (var small = new Bitmap(30, 20)) small.Save(Path.Combine(folder, "a.png"), ImageFormat.Png);
            using (var large = new Bitmap(7, 90)) large.Save(Path.Combine(folder, "sub", "b.png"), ImageFormat.Png);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "no image");
            return folder;
        }

        [Fact]
        public void FolderIsReportedOneLinePerFileAndReplacedOnRerun()
        {
            string folder = MakeFolder();
            string work = Directory.CreateTempSubdirectory().FullName;
            // Each line is the full path padded so that the size or Error ends at column 99: for
            // example, the 5-character 30X20 follows a path padded to 94. Sorting both sides
            // ignores enumeration order.
            string[] expected = new[] { ("a.png", "30X20"), ("sub/b.png", "7X90"), ("notes.txt", "Error") }
                .Select(f => Path.Combine(folder, f.Item1).PadRight(99 - f.Item2.Length) + f.Item2)
                .OrderBy(l => l).ToArray();
            // The second run must produce the same three lines, showing that the report is
            // overwritten, not appended.
            for (int run = 0; run < 2; run++)
            {
                Assert.Contains("Процедура окончена", Run(work, $"'{folder}'"));
                Assert.Equal(expected, File.ReadAllLines(Path.Combine(work, Report)).OrderBy(l => l));
            }
        }

        [Fact]
        public void NoArgumentReportsEmptyPath()
        {
            Assert.Contains("Пустой путь", Run(Directory.CreateTempSubdirectory().FullName, ""));
        }

        [Fact]
        public void MissingFolderIsLoggedNotCrashed()
        {
            string work = Directory.CreateTempSubdirectory().FullName;
            Assert.Contains("Процедура окончена", Run(work, $"'{Path.Combine(work, "missing")}'"));
            Assert.StartsWith("System.IO.DirectoryNotFoundException", File.ReadAllText(Path.Combine(work, ErrorLog)));
        }

        [Fact]
        public void UnwritableReportLogsOneErrorPerFile()
        {
            string folder = MakeFolder();
            string work = Directory.CreateTempSubdirectory().FullName;
            // A directory at the report path makes each write fail, so each of the three files
            // should log an error.
            Directory.CreateDirectory(Path.Combine(work, Report));
            Assert.Contains("Процедура окончена", Run(work, $"'{folder}'"));
            string[] log = File.ReadAllLines(Path.Combine(work, ErrorLog));
            Assert.Equal(3, log.Count(l => l.StartsWith("System.UnauthorizedAccessException")));
        }
    }
}
