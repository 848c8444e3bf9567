using System.Diagnostics;
using System.IO;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class PcLinkConsoleTests
    {
        /// <summary>
        /// Returns the trimmed standard output and the exit code as text. Standard output is read
        /// to the end before WaitForExit so that a full pipe cannot stall the child.
        /// </summary>
        private static string[] Run(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(Path.Combine(Modules.Lib, "PcLinkConsole.exe"), arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            return new[] { output, process.ExitCode.ToString() };
        }

        [Fact]
        public void ReadsInputsSetsOutputsAndRefusesBadArguments()
        {
            using (var board = new PcLinkBoard("127.0.0.57", "in=80"))
            {
                // The ip is accepted both quoted and unquoted.
                Assert.Equal(new[] { "80", "0" }, Run("I \"127.0.0.57\" 6"));
                // O with output 3 and value 1 prints 1 and sets bit 3 of the board's outputs,
                // giving 8.
                Assert.Equal(new[] { "1", "0" }, Run("O \"127.0.0.57\" 3 1 7"));
                Assert.Equal(8, board.Out);
                board.In = 5;
                Assert.Equal(new[] { "5", "0" }, Run("I 127.0.0.57 7"));
                Run("O 127.0.0.57 3 0 6");
                // Value 0 for output 3 clears that bit again.
                Assert.Equal(0, board.Out);

                Assert.Equal(new[] { "ERROR: invalid parameter: X", "1" }, Run("X 127.0.0.57 6"));
                Assert.Equal(new[] { "ERROR: invalid parameter saida: x", "1" }, Run("O 127.0.0.57 x 1 6"));
                var missing = Run("I 127.0.0.57");
                Assert.StartsWith("ERROR: ", missing[0]);
                Assert.Equal("1", missing[1]);
            }
        }
    }
}
