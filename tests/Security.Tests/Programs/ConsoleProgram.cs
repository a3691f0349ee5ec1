/*
 * Starts a copied console program in a pseudo-terminal and returns everything it printed. Run
 * copies the build output to a fresh folder, rewrites the copy's .config, and launches it through
 * script. A background thread appends the program's output to a shared StringBuilder. The main
 * thread then follows the prompts in order: it waits for the password prompt, types the password,
 * waits for the closing prompt and presses a key. WaitFor polls that buffer under the lock the
 * reader appends with.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace Security.Tests.Programs
{
    /// <summary>
    /// Runs a console program as a user would: in a terminal (script's pty, in -icrnl mode so that
    /// Enter gives '\r'), with its .config changed for the case, typing the password when asked.
    /// </summary>
    internal static class ConsoleProgram
    {
        /// <summary>
        /// From an output folder such as tests/Security.Tests/bin/Debug/net48, five levels up is
        /// the repository root. Reading this field first runs the type's static initializers, so
        /// the service below is started before Run launches anything.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        /// <summary>The lodgement service stand-in's port, as the tests' App.config names it.</summary>
        public const int ServicePort = 48480;
        private static readonly object Started = ALFService.LodgementService.Start(ServicePort);

        /// <param name="binFolder">the program's build output, relative to the repository root</param>
        /// <param name="settings">appSettings to change; a null value removes the setting</param>
        public static string Run(string binFolder, string exe, string password, params string[] settings)
        {
            // Each run edits its own copy, never the build output or another run's copy. Only
            // files at the top level of the build folder are copied.
            string folder = TestBase.NewPath("bin");
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(Root, binFolder)))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(folder, exe + ".config"));
            // Settings come in key/value pairs, and each key must already be in the .config. For
            // example, ("STSAppliesTo", null) removes that entry.
            for (int i = 0; i < settings.Length; i += 2)
            {
                XmlElement setting = (XmlElement)config.SelectSingleNode("//appSettings/add[@key='" + settings[i] + "']");
                if (settings[i + 1] == null) setting.ParentNode.RemoveChild(setting);
                else setting.SetAttribute("value", settings[i + 1]);
            }
            // Addresses built for port 8480 are pointed at ServicePort. An address without
            // ":8480/" stays as it is.
            foreach (XmlElement endpoint in config.SelectNodes("//client/endpoint"))
            {
                endpoint.SetAttribute("address", endpoint.GetAttribute("address").Replace(":8480/", ":" + ServicePort + "/"));
            }
            config.Save(Path.Combine(folder, exe + ".config"));

            // stty -icrnl runs inside script's terminal before mono starts the copied program, and
            // /dev/null takes script's log. WorkingDirectory makes relative paths resolve from the
            // repository root.
            ProcessStartInfo start = new ProcessStartInfo("script", "-qefc \"stty -icrnl; mono '" + Path.Combine(folder, exe) + "'\" /dev/null")
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["APPDATA"] = TestBase.WorkFolder;
            StringBuilder output = new StringBuilder();
            using (Process process = Process.Start(start))
            {
                // Output is drained on its own thread so the program never stalls on a full pipe
                // and WaitFor sees prompts as they come. The thread ends when Read returns 0.
                new Thread(() =>
                {
                    char[] buffer = new char[4096];
                    int read;
                    while ((read = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        lock (output) output.Append(buffer, 0, read);
                    }
                }) { IsBackground = true }.Start();
                WaitFor(output, "Password:");
                process.StandardInput.Write(password + "\r");
                process.StandardInput.Flush();
                WaitFor(output, "Press any key");
                process.StandardInput.Write("x");
                process.StandardInput.Flush();
                // A program still running after 30 s is killed; the second wait returns once it is
                // gone.
                if (!process.WaitForExit(30000)) process.Kill();
                process.WaitForExit();
            }
            // The reader thread may still be appending, so the copy is taken under the lock.
            lock (output) return output.ToString();
        }

        private static void WaitFor(StringBuilder output, string text)
        {
            // Polls up to 600 times at 100 ms, about 60 s. On timeout it just returns, and the
            // caller's assertions on the output report the failure.
            for (int i = 0; i < 600; i++)
            {
                lock (output) if (output.ToString().Contains(text)) return;
                Thread.Sleep(100);
            }
        }
    }
}
