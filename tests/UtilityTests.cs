/*
 * Checks the static helpers: running a program and returning its output, asking the PowerShell
 * host whether a command exists, running a script with named parameters, reading appSettings
 * values from a config file, and deleting, unlocking and moving files.
 */
using System.Collections.Generic;
using System.IO;
using Kingdee.BOS.CmdScheduler;
using Xunit;

namespace Kingdee.BOS.CmdScheduler.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void ExecuteConsleCmdReturnsTheOutputOfTheFile()
        {
            // The argument comes first and the file to run second; the output comes back with \r\n
            // line endings.
            Assert.Equal("hello\r\n", CmdUtility.ExecuteConsleCmd("hello", "/bin/echo"));
        }

        [Fact]
        public void CheckThePSCmdSupportKnowsCommands()
        {
            Assert.True(CmdUtility.CheckThePSCmdSupport("Get-Date"));
            Assert.False(CmdUtility.CheckThePSCmdSupport("Get-NoSuchThing"));
        }

        [Fact]
        public void ExecuteShellScriptPassesParametersToTheScript()
        {
            // The script declares param($Name), and each ShellParameter binds its ShellValue to
            // the parameter named by its ShellKey.
            var result = CmdUtility.ExecuteShellScript(
                new List<string> { "param($Name) \"hi $Name\"" },
                new List<ShellParameter> { new ShellParameter { ShellKey = "Name", ShellValue = "kd" } });

            Assert.Equal("hi kd", result.ToString());
        }

        [Fact]
        public void ConfigReadsAppSettingsAndRefusesUnknownKeys()
        {
            var file = Path.Combine(Helpers.TempDir(), "Config.xml");
            // The value is read from an add element under appSettings.
            File.WriteAllText(file, "<configuration><appSettings><add key='server' value='localhost' /></appSettings></configuration>");

            var config = new Config(file);

            Assert.Equal("localhost", config.ReadConfigValue("server"));
            // An unknown key throws KeyNotFoundException instead of returning null.
            Assert.Throws<KeyNotFoundException>(() => config.ReadConfigValue("port"));
        }

        [Fact]
        public void DeleteFolderSafeRemovesFilesAndSubfolders()
        {
            var dir = Helpers.TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "noext"), "b");
            File.WriteAllText(Path.Combine(dir, "sub", "c.txt"), "c");

            // The tree mixes files with and without an extension and a file in a subfolder, and
            // the whole folder must be gone afterwards.
            FileUtility.DeleteFolderSafe(dir, false);

            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void ClearDirReadOnlyMakesFilesWritable()
        {
            var dir = Helpers.TempDir();
            var file = Path.Combine(dir, "ro.txt");
            File.WriteAllText(file, "x");
            File.SetAttributes(file, FileAttributes.ReadOnly);

            // Starting from the DirectoryInfo, the read-only flag must be cleared from the file
            // inside it.
            PathUtility.ClearDirReadOnly(new DirectoryInfo(dir));

            Assert.False(new FileInfo(file).IsReadOnly);
        }

        [Fact]
        public void MoveFileSafeWithOverwriteReplacesTheTarget()
        {
            var dir = Helpers.TempDir();
            var source = Path.Combine(dir, "new.txt");
            var target = Path.Combine(dir, "old.txt");
            File.WriteAllText(source, "new");
            File.WriteAllText(target, "old");

            // With overwrite true, the existing target is replaced and the source is removed.
            FileUtility.MoveFileSafe(source, target, true);

            Assert.Equal("new", File.ReadAllText(target));
            Assert.False(File.Exists(source));

            // A bare file name is relative to the current directory, so the move must also work
            // when the target has no directory part; the file is deleted afterwards.
            var bare = "moved-" + System.Guid.NewGuid().ToString("N");
            File.WriteAllText(bare, "old");
            FileUtility.MoveFileSafe(target, bare, true);
            Assert.Equal("new", File.ReadAllText(bare));
            File.Delete(bare);
        }
    }
}
