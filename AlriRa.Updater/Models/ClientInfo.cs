/*
 * Identifies the program that launched the updater by examining the current process's parent.
 * FromParentProcess reads the parent's main module, matches its file name against two known
 * executables, and records the process id, path and file version details. If any step finds
 * nothing or throws, it returns null.
 */
using System;
using System.Diagnostics;
using static AlriRa.Logger.Log<AlriRa.Logger.Default>;

namespace AlriRa.Updater.Models
{
    public sealed class ClientInfo
    {
        public int PID { get; }

        public string? Identity { get; }

        public string? Incremental { get; }

        public string? FileName { get; }

        public string? ProductName { get; }

        public string? Version { get; }

        public int Revision { get; }

        private ClientInfo(int pid, string identity, string incremental, string fileName, FileVersionInfo fileVersionInfo)
        {
            PID = pid;
            Identity = identity;
            Incremental = incremental;
            FileName = fileName;
            ProductName = fileVersionInfo.ProductName;
            Version = fileVersionInfo.FileVersion;
            Revision = fileVersionInfo.FilePrivatePart;
        }

        public static ClientInfo? FromParentProcess()
        {
            try
            {
                // Both the process and, below, the module are disposed when the method exits,
                // including when an exception is thrown.
                using var parentProcess = Process.GetCurrentProcess().GetParent(true);
                if (parentProcess != null)
                {
                    // Reading MainModule of another process can throw, for example when access is
                    // denied; the catch below logs that case and falls through to null.
                    using var module = parentProcess.MainModule;
                    if (module != null)
                    {
                        var identity = GetIdentity(module.ModuleName, out var incremental);
                        if (identity != null)
                        {
                            // The null-forgiving operator is justified because GetIdentity sets
                            // incremental whenever it returns a non-null identity.
                            return new ClientInfo(parentProcess.Id, identity, incremental!, module.FileName, module.FileVersionInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Warn("获取父进程时产生异常：", ex);
            }
            return null;
        }

        private static string? GetIdentity(string moduleName, out string? incremental)
        {
            // Matching ignores case, so "alrira.teacher.exe" is treated the same as the exact
            // name.
            if (string.Equals(moduleName, "AlriRa.Teacher.exe", StringComparison.OrdinalIgnoreCase))
            {
                incremental = "1";
                return "5";
            }

            if (string.Equals(moduleName, "AlriRa.Student.exe", StringComparison.OrdinalIgnoreCase))
            {
                incremental = "3";
                return "7";
            }

            // An unrecognized executable yields null for both values, and FromParentProcess then
            // returns null.
            incremental = default;
            return default;
        }
    }
}
