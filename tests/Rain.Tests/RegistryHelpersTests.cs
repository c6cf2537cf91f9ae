/*
 * Tests the registry helpers that write and read typed values under the current-user and
 * local-machine hives, and the lookups that use those values to find the installed program.
 * RegistryHelpersTests round-trips values under a fresh key. InstallPathTests writes an add-in
 * manifest, a recorded install folder and an uninstall entry, creates an empty executable file,
 * and checks which folder and file the helpers resolve. Writing to the local-machine hive needs
 * rights to that hive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Rain;
using Xunit;

namespace Rain.Tests
{
    public class RegistryHelpersTests
    {
        [Fact]
        public void UserAndMachineValuesAreWrittenAndReadBack()
        {
            // A new GUID in format N, which is 32 hex digits, keeps each run's values apart from
            // values left by other runs.
            string key = "Software\\RainTests\\" + Guid.NewGuid().ToString("N");

            RegistryHelpers.SetRegistryValue(key, "Theme", RegistryValueKind.String, "dark");
            RegistryHelpers.SetRegistryValue_HKLM(key, "Channel", RegistryValueKind.String, "stable");
            RegistryHelpers.SetRegistryValue_HKLM(key, "Count", RegistryValueKind.DWord, 3);

            Assert.Equal("dark", RegistryHelpers.GetRegistryValue(key, "Theme", RegistryValueKind.String));
            Assert.Equal("stable", RegistryHelpers.GetRegistryValue_HKLM(key, "Channel", RegistryValueKind.String));
            Assert.NotNull(RegistryHelpers.GetRegistryKey(key));
            // Count was written only under the machine hive, yet this overload reads 3, so it
            // reaches that hive.
            Assert.Equal(3, RegistryHelpers.GetRegistryValue(key, "Count"));
            Assert.Null(RegistryHelpers.GetRegistryValue(key + "\\Missing", "Count"));
            Assert.Null(RegistryHelpers.GetRegistryValue("", "Count"));
            // a value of another kind reads as null
            Assert.Null(RegistryHelpers.GetRegistryValue(key, "Theme", RegistryValueKind.DWord));
            Assert.Null(RegistryHelpers.GetRegistryValue_HKLM(key, "Count", RegistryValueKind.String));

            // rewriting a value with another kind replaces it
            RegistryHelpers.SetRegistryValue(key, "Theme", RegistryValueKind.DWord, 7);
            Assert.Null(RegistryHelpers.GetRegistryValue(key, "Theme", RegistryValueKind.String));

            Registry.CurrentUser.DeleteSubKeyTree(key);
            Registry.LocalMachine.DeleteSubKeyTree(key);
        }
    }
}

namespace Rain.Tests
{
    public class InstallPathTests : IDisposable
    {
        private const string Addin = "Software\\Microsoft\\Office\\PowerPoint\\Addins\\rain_classroom";
        private const string Recorded = "Software\\RainClassroom";
        private const string Live = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\RainClassroomLive";
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Dispose runs first to clear keys and folders left by an earlier run. xUnit builds a new
        /// instance for each test and disposes it afterwards, so every test starts without these
        /// keys.
        /// </summary>
        public InstallPathTests()
        {
            Dispose();
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            foreach (var key in new[] { Addin, Recorded })
            {
                // Passing false turns a missing key into a no-op instead of an error.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
            Registry.LocalMachine.DeleteSubKeyTree(Live, false);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// Creates an empty RainClassroom\RainClassroom.exe under the given folder. The lookups
        /// below only need the file to exist.
        /// </summary>
        private static string MakeExe(string installDir)
        {
            Directory.CreateDirectory(Path.Combine(installDir, "RainClassroom"));
            string exe = Path.Combine(installDir, "RainClassroom", "RainClassroom.exe");
            File.WriteAllText(exe, "");
            return exe;
        }

        [Fact]
        public void InstalledProgramIsFoundFromTheRegistry()
        {
            RegistryHelpers.SetRegistryValue(Addin, "Manifest", RegistryValueKind.String, "file:///" + dir + "/bin/RainClassroom.vsto|vstolocal");
            RegistryHelpers.SetRegistryValue_HKLM(Recorded, "InstallDate", RegistryValueKind.String, "2024-03-05 08:30:00");
            RegistryHelpers.SetRegistryValue_HKLM(Live, "DisplayIcon", RegistryValueKind.String, "C:\\Live\\live.exe");
            string exe = MakeExe(dir);
            var log = new List<string>();

            // A manifest under dir/bin with the |vstolocal suffix resolves to dir. The logger
            // receives each step's level and message.
            Assert.Equal(dir, RegistryHelpers.GetInstallPath((message, level, ex) => log.Add(level + " " + message)));
            Assert.Contains("Debug Get VSTO Manifest InstallDir: " + dir, log);
            Assert.Equal(exe, RegistryHelpers.GetExePath());
            // The stored value is local time and comes back converted to UTC. A missing value name
            // gives null.
            Assert.Equal(DateTime.Parse("2024-03-05 08:30:00").ToUniversalTime(), RegistryHelpers.GetInstallDateTime("InstallDate"));
            Assert.Null(RegistryHelpers.GetInstallDateTime("UninstallDate"));
            Assert.Equal("C:\\Live\\live.exe", RegistryHelpers.KUAISHOU_EXECUTABLE);
        }

        [Fact]
        public void MachineManifestComesBeforeTheUserOne()
        {
            string machineDir = Path.Combine(dir, "machine");
            RegistryHelpers.SetRegistryValue(Addin, "Manifest", RegistryValueKind.String, "file:///" + dir + "/vsto/RainClassroom.vsto");
            // When only the user manifest exists, and it has no suffix, a manifest under dir/vsto
            // resolves to dir.
            Assert.Equal(dir, RegistryHelpers.GetInstallPath());

            RegistryHelpers.SetRegistryValue_HKLM(Addin, "Manifest", RegistryValueKind.String, "file:///" + machineDir + "/RainClassroom.vsto|vstolocal");
            // Once the machine hive also holds a manifest, that folder wins over the user one.
            Assert.Equal(machineDir, RegistryHelpers.GetInstallPath());
        }

        [Fact]
        public void RecordedFolderIsUsedWhenTheManifestHasNoPath()
        {
            string recorded = Path.Combine(dir, "recorded");
            RegistryHelpers.SetRegistryValue(Addin, "Manifest", RegistryValueKind.String, "|vstolocal");
            RegistryHelpers.SetRegistryValue(Recorded, "", RegistryValueKind.String, recorded);
            // With no path before the suffix, GetInstallPath2 finds nothing, even though a
            // recorded folder is set as the key's default value, the value with the empty name.
            Assert.Null(RegistryHelpers.GetInstallPath2());

            string exe = MakeExe(recorded);
            // Once the executable exists in the recorded folder, GetInstallPath falls back to that
            // folder.
            Assert.Equal(recorded, RegistryHelpers.GetInstallPath());
            Assert.Equal(exe, RegistryHelpers.GetExePath());
        }

        [Fact]
        public void ExeIsLookedUpInTheRecordedFolderWhenTheManifestFolderLacksIt()
        {
            string recorded = Path.Combine(dir, "recorded");
            RegistryHelpers.SetRegistryValue(Addin, "Manifest", RegistryValueKind.String, "file:///" + dir + "/bin/RainClassroom.vsto|vstolocal");
            RegistryHelpers.SetRegistryValue(Recorded, "", RegistryValueKind.String, recorded);
            // Neither the manifest's folder nor the recorded folder holds the executable yet, so
            // no path is returned.
            Assert.Null(RegistryHelpers.GetExePath());

            string exe = MakeExe(recorded);
            Assert.Equal(exe, RegistryHelpers.GetExePath());
        }
    }
}
