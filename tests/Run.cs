/*
 * Runs a compiled program under mono as a child process, writes the given lines to its standard
 * input and returns what it printed to standard output. Addclass and Room both go through Program,
 * and test parallelization is disabled for the whole assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Запуск собранной программы под Mono так, как её запускает пользователь:
    // строки команд на стандартный вход, напечатанное - назад.
    static class Run
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public static string Program(string file, string args, string dir, params string[] input)
        {
            var psi = new ProcessStartInfo(file, args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Both streams are read asynchronously before any input is written, so a child
                // that fills an output pipe cannot block; standard error is drained and discarded.
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardError.ReadToEndAsync();
                // No byte-order mark is written, so the child's first input line starts cleanly.
                var stdin = new StreamWriter(p.StandardInput.BaseStream, new UTF8Encoding(false));
                // The trailing newline ends the last line; with no input, a single empty line is
                // sent.
                stdin.Write(string.Join("\n", input) + "\n");
                stdin.Close();
                // After 60 seconds the child is killed and the exception carries whatever output
                // was read.
                if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException(output.Result); }
                return output.Result;
            }
        }

        public static string Addclass(string dir, params string[] input)
        {
            return Program("mono", Path.Combine(Bin, "addclass.exe"), dir, input);
        }

        public static string Room(params string[] input)
        {
            // Room.exe is a relative path, resolved against Bin because that is the working
            // directory.
            return Program("mono", "Room.exe", Bin, input);
        }
    }
}
