/*
 * With no arguments the program loads languages and hands the MainForm and AlreadyRunning types to
 * WinUtils.UniqueProgramInstance. With "/port" as the first argument it runs as a command: it
 * takes a port and an ini path from the raw command line, stops the first configured service,
 * writes the port into that ini, then starts the service again. Any bad input or failed write sets
 * the exit code to 1. ParseCmdLine splits Environment.CommandLine with its own small state machine
 * instead of using args.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace TrayIconAPI
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            RunTrayIcon(args);
        }
        public static void RunTrayIcon(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                MainForm.LoadLanguages();
                WinUtils.UniqueProgramInstance.SetUniqueInstance(Config.ApplicationName, typeof(AlreadyRunning), false, typeof(MainForm));
            }
            else
            {
                if (args[0].Equals("/port"))
                {
                    // The result excludes the program path and "/port", so for app.exe /port 8080
                    // "C:\g.ini" cmdl is {"8080", "C:\g.ini"}.
                    string[] cmdl = ParseCmdLine(false);
                    if (cmdl.Length < 2)
                    {
                        Environment.ExitCode = 1;
                        return;
                    }
                    int port = -1;
                    try
                    {
                        port = int.Parse(cmdl[0]);
                    }
                    catch
                    {
                        Environment.ExitCode = 1;
                        return;
                    }
                    // Accepts only 0 through 65535.
                    if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
                    {
                        Environment.ExitCode = 1;
                        return;
                    }
                    // The service is stopped before the ini is written and started again
                    // afterwards, even when the write fails.
                    SrvService.RunProcess("net", "stop " + Config.ServiceNames[0], false, null, null, false);
                    if (!Config.SetIniValue(cmdl[1], "Guard", "GuardPort", port.ToString()))
                    {
                        Environment.ExitCode = 1;
                    }
                    SrvService.RunProcess("net", "start " + Config.ServiceNames[0], false, null, null, false);
                }
            }
        }
        /// <summary>
        /// When one_arg is true it returns everything after the first completed token instead of a
        /// list. Otherwise the first two completed tokens are counted and dropped, and later ones
        /// are collected.
        /// </summary>
        private static string[] ParseCmdLine(bool one_arg)
        {
            string cmdl = Environment.CommandLine;
            // A null command line yields a single empty string rather than an empty array.
            if (cmdl == null) return new string[] { "" };
            int idx = 0;
            bool arg_done = false;
            List<string> lst = new List<string>();
            CmdLineStatus st = CmdLineStatus.WaitNextArg;
            StringBuilder sb = null;
            for (int i = 0; i < cmdl.Length; i++)
            {
                char c = cmdl[i];
                switch (st)
                {
                    case CmdLineStatus.WaitNextArg:
                        if (c != ' ' && c != '\t')
                        {
                            sb = new StringBuilder();
                            // The opening quote is consumed and not kept in the token.
                            if (c == '\"') st = CmdLineStatus.ReadingQuotedArg;
                            else
                            {
                                st = CmdLineStatus.ReadingArg;
                                sb.Append(c);
                            }
                        }
                        break;
                    case CmdLineStatus.ReadingQuotedArg:
                        // A quoted token ends at the next quote, so spaces inside it are kept;
                        // there is no escape handling.
                        if (c == '\"') arg_done = true;
                        else sb.Append(c);
                        break;
                    case CmdLineStatus.ReadingArg:
                        // Only a space ends an unquoted token; a tab is appended to it.
                        if (c == ' ') arg_done = true;
                        else sb.Append(c);
                        break;
                }
                if (arg_done)
                {
                    if (one_arg) return new string[] { cmdl.Substring(i + 1) };
                    // idx counts the skipped leading tokens, up to two.
                    if (idx >= 2) lst.Add(sb.ToString());
                    else idx++;
                    st = CmdLineStatus.WaitNextArg;
                    arg_done = false;
                }
            }
            // A token still open when the string ends is added only if it has characters; this
            // path does not go through the skip count.
            if (st != CmdLineStatus.WaitNextArg)
            {
                if (sb.Length > 0) lst.Add(sb.ToString());
            }
            return lst.ToArray();
        }
        /// <summary>
        /// Parser states: between tokens, inside quotes, or inside a bare token.
        /// </summary>
        private enum CmdLineStatus
        {
            WaitNextArg,
            ReadingQuotedArg,
            ReadingArg
        }
    }
}
