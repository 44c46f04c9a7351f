/*
 * Drives a registry backup and restore program by invoking its Main through reflection with a verb
 * and a full key path. Each test creates a uniquely named key under HKEY_CURRENT_USER\Software and
 * runs backup, which writes a sibling key named "<key>_backup". Restore copies that sibling back
 * over the key and removes it. Each test deletes its parent key at the end; the last test checks
 * the log the program writes to the temp folder.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Regiedit.Tests
{
    public class RegieditTests
    {
        static readonly string Log = Path.Combine(Path.GetTempPath(), "Reg_backup_restore.log");

        /// <summary>
        /// Resolves the type by assembly-qualified name and calls the static Main with the args
        /// wrapped in an object[], so the whole array arrives as one parameter; the result is cast
        /// to int.
        /// </summary>
        static int Run(params string[] args) =>
            (int)Type.GetType("Regiedit.Program, Regiedit").GetMethod("Main").Invoke(null, new object[] { args });

        [Fact]
        public void BackupThenRestoreBringsTheKeyBack()
        {
            // A GUID in the key name keeps the tests' keys apart.
            string parent = @"Software\RegieditTest" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(parent + @"\Target"))
            {
                key.SetValue("Name", "value one");
                key.CreateSubKey("Child").SetValue("Count", 3);
            }

            Run("backup", @"HKEY_CURRENT_USER\" + parent + @"\Target");
            // The backup is the key's sibling, named by appending "_backup" to the key's own name.
            var backup = Registry.CurrentUser.OpenSubKey(parent + @"\Target_backup");
            Assert.Equal("value one", backup.GetValue("Name"));

            // Opened writable because SetValue fails on a read-only handle.
            using (var target = Registry.CurrentUser.OpenSubKey(parent + @"\Target", true))
                target.SetValue("Name", "changed");

            Run("restore", @"HKEY_CURRENT_USER\" + parent + @"\Target");
            using (var restored = Registry.CurrentUser.OpenSubKey(parent + @"\Target"))
            {
                Assert.Equal("value one", restored.GetValue("Name"));
                // Restore brings back subkeys and their values too, here the integer 3 under
                // Child.
                Assert.Equal(3, restored.OpenSubKey("Child").GetValue("Count"));
            }
            // A successful restore removes the backup key.
            Assert.Null(Registry.CurrentUser.OpenSubKey(parent + @"\Target_backup"));
            Registry.CurrentUser.DeleteSubKeyTree(parent);
        }

        [Fact]
        public void ASecondBackupDropsWhatTheKeyNoLongerHolds()
        {
            string parent = @"Software\RegieditTest" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(parent + @"\Target"))
                key.SetValue("Old", "stale");
            Run("backup", @"HKEY_CURRENT_USER\" + parent + @"\Target");
            using (var key = Registry.CurrentUser.OpenSubKey(parent + @"\Target", true))
                key.DeleteValue("Old");

            // The second backup replaces the first rather than merging with it, so the deleted
            // "Old" value does not come back on restore.
            Run("backup", @"HKEY_CURRENT_USER\" + parent + @"\Target");
            Run("restore", @"HKEY_CURRENT_USER\" + parent + @"\Target");

            using (var restored = Registry.CurrentUser.OpenSubKey(parent + @"\Target"))
                Assert.Null(restored.GetValue("Old"));
            Registry.CurrentUser.DeleteSubKeyTree(parent);
        }

        [Fact]
        public void AnAbbreviatedRootNamesItsHive()
        {
            string parent = @"Software\RegieditTest" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(parent + @"\Target"))
                key.SetValue("Name", "value one");

            // "HKCU" is accepted in place of "HKEY_CURRENT_USER".
            Run("backup", @"HKCU\" + parent + @"\Target");

            using (var backup = Registry.CurrentUser.OpenSubKey(parent + @"\Target_backup"))
                Assert.Equal("value one", backup?.GetValue("Name"));
            Registry.CurrentUser.DeleteSubKeyTree(parent);
        }

        [Fact]
        public void TooFewArgumentsLogsAnError()
        {
            // Deleting the log first ensures the text checked below was written by this run; Main
            // still returns 0 on this error.
            File.Delete(Log);
            Assert.Equal(0, Run("backup"));
            Assert.Contains("More arguement required", File.ReadAllText(Log));
        }
    }
}
