/*
 * Tracks each process started through Start in one static list shared by all callers, so Stop can
 * kill whatever is still running; every access locks that list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// CommandRuntime主要管理当前Command的运行状态
    /// </summary>
    class CommandRuntime
    {
        static List<Process> runingProcesses = new List<Process>();

        static void p_Exited(object sender, EventArgs e)
        {
            if (sender == null) return;
            Process p = sender as Process;
            lock (runingProcesses)
            {
                // Process raises Exited only when its EnableRaisingEvents is true, so only then
                // does an exited process leave the list.
                runingProcesses.Remove(p);
            }
        }
        internal static void Start(Process p)
        {
            lock (runingProcesses)
            {
                p.Exited += new EventHandler(p_Exited);
                runingProcesses.Add(p);
                p.Start();
            }
        }
        public static void Stop()
        {
            lock (runingProcesses)
            {
                // p_Exited waits on the same lock, so the list cannot change during this loop;
                // Kill on a process that has already exited throws InvalidOperationException,
                // which is ignored.
                foreach (Process p in runingProcesses)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // 进程已经退出
                    }
                }
            }
        }
    }
}
