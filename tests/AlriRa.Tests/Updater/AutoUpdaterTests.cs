/*
 * Runs AutoUpdater.DoChange against a change list written to the fixed pcks/changefiles.json path
 * under the base directory. It then checks what each kind of entry leaves behind. Entries point
 * into a GUID-named scratch folder, and the finally block removes both that folder and the list.
 */
using System;
using System.IO;
using AlriRa.Updater;
using Xunit;

namespace AlriRa.Tests.Updater
{
    public class AutoUpdaterTests
    {
        /// <summary>
        /// DoChange reads &lt;base&gt;/pcks/changefiles.json and resolves every entry under the base
        /// directory, so the entries name a scratch folder there.
        /// </summary>
        [Fact]
        public void DoChange_AppliesEveryKindOfEntryAndDeletesTheList()
        {
            // The GUID keeps the scratch folder apart from leftovers of an earlier run that failed
            // before cleaning up.
            var name = $"dochange-{Guid.NewGuid():N}";
            var root = Path.Combine(AppContext.BaseDirectory, name);
            var list = Path.Combine(AppContext.BaseDirectory, "pcks", "changefiles.json");
            try
            {
                // The nested old/sub/x.txt shows that DeleteDirectories removes a directory that
                // is not empty, and the space in "old file.dll" checks names that contain one.
                Directory.CreateDirectory(Path.Combine(root, "old", "sub"));
                File.WriteAllText(Path.Combine(root, "old", "sub", "x.txt"), "x");
                File.WriteAllText(Path.Combine(root, "old file.dll"), "o");
                File.WriteAllText(Path.Combine(root, "a.txt"), "a");
                File.WriteAllText(Path.Combine(root, "kept.dll"), "k");
                Directory.CreateDirectory(Path.GetDirectoryName(list)!);
                // With $$, single braces stay literal JSON and {{name}} interpolates. missing.dll
                // and missing.exe name nothing, so DoChange has to get past deleting and executing
                // absent files.
                File.WriteAllText(list, $$"""
                    {
                      "AddDirectories": ["{{name}}/b"],
                      "AddFiles": ["{{name}}/f.txt"],
                      "DeleteDirectories": ["{{name}}/old"],
                      "DeleteFiles": ["{{name}}/old file.dll", "{{name}}/missing.dll"],
                      "MoveFiles": [{ "File": "{{name}}/a.txt", "MoveTo": "{{name}}/b/x.txt" }, { "File": "{{name}}/gone.dll", "MoveTo": "{{name}}/kept.dll" }],
                      "ExecuteFiles": ["{{name}}/missing.exe"]
                    }
                    """);

                AutoUpdater.DoChange();

                Assert.True(Directory.Exists(Path.Combine(root, "b")));
                // AddFiles creates the file empty.
                Assert.Equal(0, new FileInfo(Path.Combine(root, "f.txt")).Length);
                Assert.False(Directory.Exists(Path.Combine(root, "old")));
                Assert.False(File.Exists(Path.Combine(root, "old file.dll")));
                Assert.False(File.Exists(Path.Combine(root, "a.txt")));
                // The move lands in b, the directory the same list adds.
                Assert.Equal("a", File.ReadAllText(Path.Combine(root, "b", "x.txt")));
                // A move whose source is gone, as on a rerun, leaves the target in place.
                Assert.Equal("k", File.ReadAllText(Path.Combine(root, "kept.dll")));
                Assert.False(File.Exists(list));
            }
            finally
            {
                File.Delete(list);
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, recursive: true);
                }
            }
        }
    }
}
