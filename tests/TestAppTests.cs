/*
 * Drives TestApp through its command line and its protected operations, and checks the licence
 * helpers and argument classes. TestAppProbe redirects Console.Out around InitializeArguments and
 * Run, so a test can assert on the printed text. The console and the registry are shared
 * process-wide, and the tests below touch them directly.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ValreRo;
using ValreRo.ApplicationSupport;
using Xunit;

namespace ValreRo.Tests
{
    // reaches TestApp's protected operations, behind the licence gate
    internal class TestAppProbe : TestApp
    {
        /// <summary>
        /// Each wrapper only forwards to the inherited protected member, so a change in its result
        /// comes from TestApp.
        /// </summary>
        public bool Delete(string path) { return DeleteFile(path); }
        public bool Copy(string source, string destination) { return CopyFileA(source, destination); }
        public static bool Rename(string source, string destination) { return RenameFile(source, destination); }
        public bool ForceDelete(string path) { return ForceDeleteLockedFile(path); }

        public static string Output(params string[] args)
        {
            StringWriter output = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(output);
            // The finally block restores the previous writer even when Run throws, so later tests
            // still see the real console.
            try
            {
                TestApp app = new TestApp();
                app.InitializeArguments();
                app.Run(args);
            }
            finally
            {
                Console.SetOut(previous);
            }
            return output.ToString();
        }
    }

    public class TempFolder : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without separators, so each instance gets a unique
        /// folder under the temp path.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TempFolder() { Directory.CreateDirectory(Path); }

        // a file under the folder, with its folders made
        public string File(string relative, string text = "data")
        {
            string file = System.IO.Path.Combine(Path, relative);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            System.IO.File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // The Exists check matters because a test may already have removed the folder, for
            // example the LongPath deletion test.
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
        }
    }

    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other, which keeps their
    /// Console.SetOut calls from overlapping.
    /// </summary>
    [Collection("Console")]
    public class CommandLineTests
    {
        [Fact]
        public void HelpPrintsEveryArgumentWithItsHelp()
        {
            string output = TestAppProbe.Output("/?");
            foreach (string line in new[] { "-?   prints help", "-input   /input inputFolder", "-output   /output outputFolder",
                                             "-length   /length length", "-action   /action delete OR copy OR remove" })
                Assert.Contains(line, output);
        }

        [Theory]
        [InlineData("no arguments received to parse")]
        [InlineData("invalid cmdArg received", "/bogus")]
        [InlineData("expected additional parameters", "/input")]
        [InlineData("You haven't specified right action to be performed", "/action", "explode")]
        public void ArgumentErrorsPrintTheirMessage(string message, params string[] args)
        {
            Assert.Contains(message, TestAppProbe.Output(args));
        }

        [Theory]
        [InlineData("delete")]
        [InlineData("copy")]
        [InlineData("remove")]
        public void UnlicensedActionsAskToBuyAndLeaveTheFile(string action)
        {
            // The folder is relative to the working directory. The finally block removes it even
            // when an assertion fails.
            string folder = "gate" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(folder, "report123.txt");
            Directory.CreateDirectory(Path.Combine(folder, "out"));
            File.WriteAllText(file, "kept");
            try
            {
                string output = TestAppProbe.Output("/input", file, "/output", Path.Combine(folder, "out"), "/length", "3", "/action", action);
                Assert.Contains("Please buy full version", output);
                Assert.Equal("kept", File.ReadAllText(file));
                // Two entries, the file and the out folder, show that nothing was renamed, copied
                // or deleted.
                Assert.Equal(2, Directory.GetFileSystemEntries(folder, "*", SearchOption.AllDirectories).Length);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }

    public class LicenceTests
    {
        [Fact]
        public void RegistryKeyIsRefusedWhenMissingOrWrong()
        {
            // Passing false means no exception is thrown when the key is already absent.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\ValreRo", false);
            Assert.False(RegRegister.existKey());

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\ValreRo"))
                key.SetValue("Key", "12345");
            try
            {
                Assert.False(RegRegister.existKey());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree("Software\\ValreRo", false);
            }
        }

        [Fact]
        public void KeyClassesRefuseAWrongKeyAndText()
        {
            Assert.False(new LPTKey().IsKeyOk(12345));
            Assert.False(Validator.IsValid(12345));
            Assert.False(Validator.IsValid("12345"));
            Assert.False(Validator.IsValid("not a number"));
        }
    }

    public class ArgumentClassTests
    {
        [Fact]
        public void SwitchablePairTurnsItsPartnerOff()
        {
            SwitchableCommandLineArgument on = new SwitchableCommandLineArgument("on", "turns on");
            // The partner can be given at construction only to the second argument, so the first
            // one's SwitchArg is set afterwards.
            SwitchableCommandLineArgument off = new SwitchableCommandLineArgument("off", "turns off", on);
            on.SwitchArg = off;

            on.Selected = true;
            Assert.False(off.Selected);
            off.Selected = true;
            Assert.False(on.Selected);
        }

        [Fact]
        public void BareArgumentsAndOtherPrefixes()
        {
            ApplicationCommandLine cmdLine = new ApplicationCommandLine();
            DataCommandLineArgument input = new DataCommandLineArgument("input", "/input inputFolder");
            cmdLine.AddArg(input);
            cmdLine.ArgumentPrefixes = new[] { "+" };

            // Only "+" marks an argument now, so "first" and "-second" end up in FileArgs, and
            // "folder" becomes the data of input.
            cmdLine.ParseCmdLineToArgs(new[] { "first", "+input", "folder", "-second" });

            Assert.True(input.Selected);
            Assert.Equal("folder", input.Data);
            Assert.Equal(new[] { "first", "-second" }, cmdLine.FileArgs.Cast<string>());
            // Two "+input" tokens in a row are expected to throw instead of parsing.
            Assert.Throws<CommandlineException>(() => cmdLine.ParseCmdLineToArgs(new[] { "+input", "+input" }));

            // A prefix can be longer than one character.
            cmdLine.ArgumentPrefixes = new[] { "--" };
            cmdLine.ParseCmdLineToArgs(new[] { "--input", "other" });
            Assert.Equal("other", input.Data);
        }
    }
}
