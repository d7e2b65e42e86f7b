using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace PluginHost.Tests
{
    /// <summary>
    /// Starts each built host under Mono from a temporary copy of bin/, with a temporary Plugin
    /// folder beside it, as a user starts it from bin/.
    /// </summary>
    public class PluginHostTests : IDisposable
    {
        /// <summary>
        /// The temporary folder that holds the copies of bin/ and Plugin/.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory("pluginhost").FullName;

        /// <summary>
        /// The repository's root, the folder that holds the solution file.
        /// </summary>
        private static readonly string repository = FindRepository();

        /// <summary>
        /// The example plug-in's three lines appear in order and its file is deleted; a file that
        /// is no assembly is reported and the loop goes on; an assembly with no plug-in class stays.
        /// </summary>
        [Theory]
        [InlineData("Application.exe")]
        [InlineData("PluginInAppDomainTest.exe")]
        public void RunsThePluginAndKeepsTheOtherLibraries(string exe)
        {
            string plugin = Directory.CreateDirectory(Path.Combine(root, "Plugin")).FullName;
            File.Copy(Path.Combine(repository, "Plugin", "ExamplePlugin.dll"), Path.Combine(plugin, "ExamplePlugin.dll"));
            File.WriteAllText(Path.Combine(plugin, "Broken.dll"), "not an assembly");
            File.Copy(Path.Combine(repository, "bin", "PluginBase.dll"), Path.Combine(plugin, "PluginBase.dll"));

            string output = Run(exe);

            int activated = output.IndexOf("ExamplePlugin activated in ", StringComparison.Ordinal);
            int performed = output.IndexOf("ExamplePlugin performed its action in ", StringComparison.Ordinal);
            int deactivated = output.IndexOf("ExamplePlugin deactivated in ", StringComparison.Ordinal);
            Assert.True(activated >= 0 && activated < performed && performed < deactivated, output);
            Assert.Contains("System.BadImageFormatException", output);
            Assert.False(File.Exists(Path.Combine(plugin, "ExamplePlugin.dll")));
            Assert.True(File.Exists(Path.Combine(plugin, "Broken.dll")));
            Assert.True(File.Exists(Path.Combine(plugin, "PluginBase.dll")));
        }

        /// <summary>
        /// Without a Plugin folder the error is printed and the program ends normally.
        /// </summary>
        [Theory]
        [InlineData("Application.exe")]
        [InlineData("PluginInAppDomainTest.exe")]
        public void PrintsTheErrorWhenThereIsNoPluginFolder(string exe)
        {
            string output = Run(exe);

            Assert.Contains("System.IO.DirectoryNotFoundException", output);
        }

        /// <summary>
        /// Copies bin/ into the temporary folder, starts the program there under Mono and returns
        /// what it printed, after checking that it exited normally.
        /// </summary>
        private string Run(string exe)
        {
            string bin = Directory.CreateDirectory(Path.Combine(root, "bin")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(repository, "bin")))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            }

            ProcessStartInfo start = new ProcessStartInfo("mono", exe)
            {
                WorkingDirectory = bin,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["MONO_IOMAP"] = "all";

            using Process process = Process.Start(start);
            Task<string> error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000), "the program did not end");
            Assert.True(process.ExitCode == 0, output + error.Result);
            return output;
        }

        /// <summary>
        /// Walks up from the test's folder to the one that holds the solution file.
        /// </summary>
        private static string FindRepository()
        {
            DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "PluginHost.slnx")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }

        /// <summary>
        /// Removes the temporary folder.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(root, true);
        }
    }
}
