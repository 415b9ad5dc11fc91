using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using _3DMeetingBar.Services;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Functions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace _3DMeetingBar.Tests
{
    /// <summary>
    /// The server stand-in (stubs/MeetingServer) on 127.0.0.1:5180, the program's ServerUrl, started once for the run.
    /// Verification codes are read from its console, as a person would read the SMS.
    /// </summary>
    internal static class Server
    {
        private static readonly ConcurrentDictionary<string, string> Codes = new ConcurrentDictionary<string, string>();
        private static readonly Lazy<Process> Process = new Lazy<Process>(Start);
        private static int next = (int)(DateTime.Now.Ticks % 90000000);

        internal static void Ensure()
        {
            Process.Value.ToString();
        }

        private static Process Start()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "3DMeetingBar.sln")))
                dir = Path.GetDirectoryName(dir);
            string dll = Directory.GetFiles(Path.Combine(dir, "stubs", "MeetingServer", "bin"), "MeetingServer.dll", SearchOption.AllDirectories).First();
            var process = new Process
            {
                StartInfo = new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://127.0.0.1:5180")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                }
            };
            var ready = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                if (e.Data.Contains("Now listening")) ready.Set();
                Match m = Regex.Match(e.Data, @"\[verification code\] \+(\d+) (\S+) \((\w+)\): (\d+)");
                if (m.Success) Codes[m.Groups[2].Value + "/" + m.Groups[3].Value] = m.Groups[4].Value;
            };
            process.Start();
            process.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(); } catch (InvalidOperationException) { } };
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the server stand-in did not start");
            return process;
        }

        /// <summary>A mobile number no test has used in this run.</summary>
        internal static string NewMobile()
        {
            return "139" + Interlocked.Increment(ref next).ToString("D8");
        }

        /// <summary>Asks for a verification code as the program does and reads it from the server's console.</summary>
        internal static string Code(string mobile, string type)
        {
            Ensure();
            var reply = NornalFunc.Instance.GetIdCode("86", mobile, type, false);
            if (reply == null || reply.Head.Code != 200)
                throw new InvalidOperationException("no code: " + reply?.Head.Msg);
            return SentCode(mobile, type);
        }

        /// <summary>The code of the one request just sent for this number (by the test or by a view model), read from the console.</summary>
        internal static string SentCode(string mobile, string type)
        {
            for (int i = 0; i < 100; i++)
            {
                if (Codes.TryRemove(mobile + "/" + type, out string code)) return code;
                Thread.Sleep(50);
            }
            throw new TimeoutException("no code on the console");
        }

        /// <summary>Registers a new account and signs it in; ServicesManagers holds it afterwards.</summary>
        internal static string SignedIn(string password = "abc12345")
        {
            string mobile = NewMobile();
            var reg = NornalFunc.Instance.Regist("86", mobile, Code(mobile, CodeType.REGISTER), password);
            if (reg == null || reg.Head.Code != 200)
                throw new InvalidOperationException("register: " + reg?.Head.Msg);
            var login = NornalFunc.Instance.Login("86", mobile, password);
            ServicesManagers.loginInfo = login.Body;
            ServicesManagers.UserDetail = NornalFunc.Instance.GetUserDetail("").Body;
            return mobile;
        }
    }
}
