/*
 * Starts one server process on a free loopback port, waits until it accepts TCP connections, feeds
 * the engine's log into a shared queue, starts the engine and registers the scenes against the
 * server's address. Every class in the "game" collection shares this one instance, and with
 * parallelization disabled for the assembly, tests run one at a time against the static log and
 * engine. The static helpers run reads on the engine's main thread and poll conditions, reporting
 * the latest log lines on a timeout. Dispose unhooks the log and kills the server if it is still
 * running.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALDALIX.Tests
{
    /// <summary>One game client a process: the engine loop, the server stand-in on a free loopback port, the log.</summary>
    public sealed class Game : IDisposable
    {
        /// <summary>
        /// Shared by every test because it is static: Debug.Logged fills it, StartFromLauncher
        /// empties it, and WaitForLog and the timeout message read it.
        /// </summary>
        public static readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
        public readonly Uri Server;
        private readonly Process server;

        public Game()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the server
            // process can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new Uri($"http://127.0.0.1:{port}");
            // Searches the stubs/NakamaServer tree for a built NakamaServer.dll under a
            // NakamaServer/bin folder; First throws if no build is found.
            var dll = Directory.GetFiles(Root(), "NakamaServer.dll", SearchOption.AllDirectories).First(p => p.Contains(Path.Combine("NakamaServer", "bin")));
            // The dotnet host runs the dll with the chosen address as its --urls, and its standard
            // output is redirected away from the test console.
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Server}") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks before the engine starts, so scene registration already sees a listening
            // server.
            WaitUntilServerAnswers(port);
            // Hooked before Engine.Start, so lines logged during startup are captured too.
            Debug.Logged += Log.Enqueue;
            Engine.Start();
            Engine.Run(() => Scenes.Register(Server));
        }

        /// <summary>
        /// Walks up from the test binary's folder until one holds "stubs"; if none does, dir.Parent
        /// becomes null at the filesystem root and the loop throws a NullReferenceException.
        /// </summary>
        private static string Root()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "NakamaServer");
        }

        /// <summary>
        /// Retries a TCP connect every 100 ms; once 30 seconds have passed, the exception filter is
        /// false and the SocketException propagates to the constructor.
        /// </summary>
        private static void WaitUntilServerAnswers(int port)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    return;
                }
                catch (SocketException) when (DateTime.UtcNow < until) { Thread.Sleep(100); }
            }
        }

        /// <summary>Clears every object and starts the program from its launcher scene.</summary>
        public void StartFromLauncher()
        {
            // Unloading every object before loading the launcher scene means no object from an
            // earlier test survives into this one.
            Engine.Run(() =>
            {
                Engine.Unload(true);
                SceneManager.LoadScene(Scenes.Launcher);
            });
            // Empties the log so that lines left by earlier tests cannot satisfy a later
            // WaitForLog.
            while (Log.TryDequeue(out _)) { }
        }

        /// <summary>
        /// Joins the lines Player.Execute returns with newlines; callers search this text, for
        /// example for "no active object".
        /// </summary>
        public static string Do(string command) => string.Join("\n", Player.Execute(command));

        public static T OnMain<T>(Func<T> read) => Engine.Run(read);

        /// <summary>
        /// Runs on the main thread; tests assert null when no object of that name exists.
        /// </summary>
        public static GameObject Find(string name) => OnMain(() => GameObject.Find(name));

        /// <summary>Runs frames until the condition holds on the main thread (the game's own delays pass meanwhile).</summary>
        public static void WaitUntil(Func<bool> condition, string what, double seconds = 20)
        {
            // The condition is checked on the main thread every 20 ms; past the limit (20 s by
            // default) the timeout names what was awaited and the last eight log lines in their
            // original order.
            var watch = Stopwatch.StartNew();
            while (!OnMain(condition))
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("waited in vain for: " + what + "; last log lines: " + string.Join(" | ", Log.Reverse().Take(8).Reverse()));
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Contains on the queue compares whole lines, so the line must match exactly, not just as
        /// a substring.
        /// </summary>
        public static void WaitForLog(string line, double seconds = 20) => WaitUntil(() => Log.Contains(line), "log line " + line, seconds);

        /// <summary>
        /// Unhooks the queue from Debug.Logged first, so the engine no longer adds lines once the
        /// fixture is disposed.
        /// </summary>
        public void Dispose()
        {
            Debug.Logged -= Log.Enqueue;
            if (!server.HasExited) server.Kill();
        }
    }

    /// <summary>
    /// Makes Game a collection fixture: xUnit creates one instance for every class marked
    /// [Collection("game")] and disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<Game> { }
}
