/*
 * Applies a pending change set loaded through ChangeFiles to the application's base directory,
 * step by step in a fixed order: create directories, create empty files, delete directories,
 * delete files, move files, then launch listed programs with elevation. Nothing happens when no
 * change set is loaded. The order matters because creating files inside newly listed directories
 * needs those directories first, and deletions run before moves. ChangeFiles.CompleteChange is
 * reached only if no step throws, since every exception except a declined elevation propagates to
 * the caller.
 */
using AlriRa.Diagnostics;
using AlriRa.Updater.Models;
using System;
using System.Diagnostics;
using System.IO;

namespace AlriRa.Updater
{
    internal static class AutoUpdater
    {
        /// <summary>
        /// Returns nothing and catches nothing but the cancelled-elevation case, so an I/O failure
        /// in any step leaves the change uncompleted and surfaces to the caller.
        /// </summary>
        internal static void DoChange()
        {
            var change = ChangeFiles.LoadChangeFiles();
            // A null change set means there is nothing pending, and CompleteChange is not called
            // either.
            if (change == null) return;

            // Each list may be null or empty, and that step is then skipped.
            if (change.AddDirectories != null && change.AddDirectories.Count > 0)
            {
                foreach (var item in change.AddDirectories)
                {
                    // Entries are relative to the base directory; if an entry is a rooted path,
                    // Path.Combine returns that entry unchanged.
                    var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (!Directory.Exists(dir))
                    {
                        // CreateDirectory also creates any missing parent directories.
                        _ = Directory.CreateDirectory(dir);
                    }
                }
            }

            if (change.AddFiles != null && change.AddFiles.Count > 0)
            {
                foreach (var item in change.AddFiles)
                {
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (!File.Exists(file))
                    {
                        // Produces a zero-length file and disposes the handle at once so the file
                        // is not left open.
                        File.Create(file)?.Dispose();
                    }
                }
            }

            if (change.DeleteDirectories != null && change.DeleteDirectories.Count > 0)
            {
                foreach (var item in change.DeleteDirectories)
                {
                    var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (Directory.Exists(dir))
                    {
                        // Recursive deletion removes contents too; a non-recursive delete would
                        // throw on a non-empty directory.
                        Directory.Delete(dir, true);
                    }
                }
            }

            if (change.DeleteFiles != null && change.DeleteFiles.Count > 0)
            {
                foreach (var item in change.DeleteFiles)
                {
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }

            if (change.MoveFiles != null && change.MoveFiles.Count > 0)
            {
                foreach (var item in change.MoveFiles)
                {
                    var from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.File!);
                    var to = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.MoveTo!);
                    // File.Move without overwrite throws when the target exists, so the target is
                    // deleted first, but only when the source exists; e.g. with both a.dll and
                    // b.dll present, b.dll is removed and a.dll renamed to it, while a missing
                    // a.dll leaves b.dll intact.
                    if (File.Exists(from) && File.Exists(to)) File.Delete(to);
                    if (File.Exists(from)) File.Move(from, to);
                }
            }

            if (change.ExecuteFiles != null && change.ExecuteFiles.Count > 0)
            {
                foreach (var item in change.ExecuteFiles)
                {
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (System.IO.File.Exists(file))
                    {
                        try
                        {
                            // The "runas" verb with UseShellExecute asks Windows for elevation;
                            // the started process is not waited for.
                            _ = Process.Start(new ProcessStartInfo
                            {
                                Verb = "runas",
                                FileName = file,
                                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                                UseShellExecute = true,
                                ErrorDialog = false
                            });
                        }
                        catch (System.ComponentModel.Win32Exception e) when (e.NativeErrorCode == 1223)
                        {
                            // ERROR_CANCELLED: the user declined the elevation prompt. The file is skipped, so
                            // the change still completes instead of being replayed on the next start.
                        }
                    }
                }
            }

            // Marks the change set as applied once every step above has succeeded.
            ChangeFiles.CompleteChange();
        }
    }
}
