/*
 * Starts the game as a child dotnet process for each test, feeds it commands on standard input,
 * gathers everything it prints, and cuts out the part printed after a chosen command. The first
 * plain Run starts one shared time server process and takes its first printed line as the server's
 * address; every later Run reuses that address. RunWith lets a test name its own server instead,
 * such as one from FixedTimeServer. After the last step, standard input is closed and the game
 * must exit within three minutes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays the start program as a user would: a fresh process with its own save folder, the time
    /// server stand-in, and a command script. A step that is an Action runs once every command
    /// before it has been handled.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Lazy starts the server, with argument 0, on first use only and once even when tests run
        /// in parallel; it is killed when the test process exits.
        /// </summary>
        private static readonly Lazy<string> Server = new Lazy<string>(() =>
        {
            Process server = Start("TimeServer.dll", "0", new Dictionary<string, string>());
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill();
            return server.StandardOutput.ReadLine();
        });

        /// <summary>
        /// A time server of the test's own that always answers the same moment.
        /// </summary>
        public static string FixedTimeServer(DateTime time)
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the returned address.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The reply is built once, with the time as Unix milliseconds in data.t, and sent
            // unchanged to every request; Connection: close and disposing the client end each
            // exchange.
            byte[] answer = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n\r\n{\"api\":\"mtop.common.getTimestamp\",\"v\":\"*\","
                + "\"ret\":[\"SUCCESS::接口调用成功\"],\"data\":{\"t\":\"" + new DateTimeOffset(time).ToUnixTimeMilliseconds() + "\"}}");
            Task.Run(() =>
            {
                // Serves one connection at a time on a pool thread for as long as the test process
                // runs.
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        StreamReader request = new StreamReader(client.GetStream());
                        // Reads header lines up to the blank line that ends them, or to the end of
                        // the stream; any request body is left unread.
                        while (!string.IsNullOrEmpty(request.ReadLine()))
                        {
                        }
                        client.GetStream().Write(answer);
                    }
                }
            });
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        }

        public static string NewSave()
        {
            // Each call gives a new empty folder under the system temp folder, so tests don't
            // share saved state.
            return Directory.CreateTempSubdirectory("game").FullName;
        }

        public static string Run(string save, params object[] steps)
        {
            return RunWith(Server.Value, save, steps);
        }

        public static string RunWith(string server, string save, params object[] steps)
        {
            Process game = Start("Example.dll", "", new Dictionary<string, string>
            {
                ["UNITY_PERSISTENT_DATA_PATH"] = save,
                ["TIME_SERVER_URL"] = server
            });
            StringBuilder output = new StringBuilder();
            // Lines arrive on another thread; the lock keeps these appends and Text from
            // overlapping. The null Data at end of stream appends an empty line.
            game.OutputDataReceived += (sender, e) =>
            {
                lock (output)
                {
                    output.AppendLine(e.Data);
                }
            };
            game.BeginOutputReadLine();
            int sync = 0;
            foreach (object step in steps)
            {
                if (step is Action action)
                {
                    // The number grows by one per Action, so a marker echoed for an earlier sync
                    // can't end a later wait; the polling has no time limit of its own.
                    string marker = "> show sync" + ++sync;
                    game.StandardInput.WriteLine(marker.Substring(2));
                    while (!Text(output).Contains(marker))
                    {
                        Thread.Sleep(20);
                    }
                    action();
                }
                else
                {
                    // Any other step is written through its ToString, so strings go as they are.
                    game.StandardInput.WriteLine(step);
                }
            }
            game.StandardInput.Close();
            Assert.True(game.WaitForExit(180000), "the game didn't end");
            // The untimed WaitForExit also waits until the redirected output has been read to its
            // end, so the returned text is complete.
            game.WaitForExit();
            return Text(output);
        }

        /// <summary>
        /// What the n-th (from 1) run of the command printed.
        /// </summary>
        public static string After(string output, string command, int n = 1)
        {
            int at = -1;
            for (int i = 0; i < n; i++)
            {
                // Searching from at + 1 finds the next run each time; the trailing \n keeps "show
                // TopBar" from matching "show TopBar/unitButton".
                at = output.IndexOf("> " + command + "\n", at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no output of " + command);
            }
            at = output.IndexOf('\n', at) + 1;
            // Starting at at - 1, the command line's own \n, finds an empty output too: for ">
            // show A\n> show B" at is 9 and the search finds 8, giving ""; for "> show A\nx\n>
            // show B" it finds 10 and gives "x\n". With no later command, the rest of the text is
            // returned.
            int end = output.IndexOf("\n> ", at - 1, StringComparison.Ordinal);
            return end < 0 ? output.Substring(at) : output.Substring(at, end - at + 1);
        }

        private static string Text(StringBuilder output)
        {
            lock (output)
            {
                // Windows line ends become \n, so the searches in RunWith and After work the same
                // on every platform.
                return output.ToString().Replace("\r\n", "\n");
            }
        }

        private static Process Start(string program, string arguments, Dictionary<string, string> environment)
        {
            // The program is looked up beside the test assembly and run through dotnet; the
            // environment entries are added to, or replace, those this process passes on.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, program) + " " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false
            };
            foreach (KeyValuePair<string, string> pair in environment)
            {
                info.Environment[pair.Key] = pair.Value;
            }
            return Process.Start(info);
        }
    }
}
