using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built example (the start) as a child process with typed commands, as a player would,
    /// and keeps what it wrote: the screen (standard output) and the log (standard error).
    /// </summary>
    public sealed class GameRun
    {
        public string Screen { get; private set; }
        public string Log { get; private set; }

        /// <summary>Runs frames of the engine stand-in in this process.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                UnityEngine.EngineHost.Step();
            }
        }

        public static string NewPrefs()
        {
            return Path.Combine(Path.GetTempPath(), "tapcar-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        }

        public static GameRun Play(string commands, string platform = "Android", string prefs = null, int seed = 1, string language = "en_US.UTF-8")
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--platform", platform, "--prefs", prefs ?? NewPrefs(), "--seed", seed.ToString() })
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment.Remove("LC_ALL");
            start.Environment["LANG"] = language;

            using (Process process = Process.Start(start))
            {
                var screen = process.StandardOutput.ReadToEndAsync();
                var log = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(180000), "the game did not quit");
                var run = new GameRun { Screen = screen.Result, Log = log.Result };
                Assert.True(process.ExitCode == 0, "exit " + process.ExitCode + "\n" + run.Log);
                return run;
            }
        }

        /// <summary>The lines of the n-th look (from 0), or of the last one when n is -1.</summary>
        public string[] Look(int n = -1)
        {
            string[] looks = Screen.Split("=== look\n");
            string look = n < 0 ? looks[looks.Length - 1] : looks[n + 1];
            return look.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        public static int Percent(string[] look)
        {
            foreach (string line in look)
            {
                Match match = Regex.Match(line, @"^text progressText: (\d+)%$");
                if (match.Success)
                {
                    return int.Parse(match.Groups[1].Value);
                }
            }
            return -1;
        }
    }
}
