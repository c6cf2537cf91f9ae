/*
 * Reads and writes registry values under HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE and uses them to
 * locate the installed application. The install directory is resolved in a fixed order: the add-in
 * Manifest value under HKLM, then under HKCU, and if neither yields a usable path, the default
 * value of the application key in HKCU, kept only if that directory exists on disk. GetExePath
 * turns the chosen directory into the path of the executable inside it and retries with the
 * recorded directory when the first lacks the file. Most helpers swallow registry errors, so
 * callers see null or no change rather than exceptions.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;

namespace Rain
{
    class RegistryHelpers
    {
        /// <summary>
        /// Uninstall entries read by KUAISHOU_EXECUTABLE: the first names the Wow6432Node branch,
        /// the second the plain branch.
        /// </summary>
        private const string KUAISHOU_REGISTRY_64 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\RainClassroomLive";
        private const string KUAISHOU_REGISTRY_32 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\RainClassroomLive";


        /// <summary>
        /// Writes a value under HKCU\regSubKeyStr, creating the key path if missing. An existing
        /// value of a different kind is deleted first and then written anew with valueKind; any
        /// exception is swallowed, so the caller gets no signal that the write failed.
        /// </summary>
        public static void SetRegistryValue(string regSubKeyStr, string name, RegistryValueKind valueKind, object value)
        {
            RegistryKey currentUser = null;
            RegistryKey regKey = null;
            try
            {
                currentUser = Registry.CurrentUser;
                regKey = currentUser.CreateSubKey(regSubKeyStr);
                if (regKey != null)
                {
                    if (regKey.GetValue(name) != null)
                    {
                        if (regKey.GetValueKind(name) != valueKind)
                        {
                            regKey.DeleteValue(name);
                        }
                    }

                    regKey.SetValue(name, value, valueKind);
                }
            }
            catch { }
            finally
            {
                if (currentUser != null)
                {
                    currentUser.Close();
                    currentUser = null;
                }
                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
            }
        }
        
        /// <summary>
        /// Same write under HKLM, which normally needs administrative rights; on a 64-bit OS the
        /// 64-bit view is opened explicitly so a 32-bit process is not redirected into Wow6432Node.
        /// </summary>
        public static void SetRegistryValue_HKLM(string regSubKeyStr, string name, RegistryValueKind valueKind, object value)
        {
            RegistryKey lm = null;
            RegistryKey regKey = null;
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                // Falls back to the process's default HKLM view.
                if (lm == null)
                {
                    lm = Registry.LocalMachine;
                }
                if (lm != null)
                {
                    regKey = lm.CreateSubKey(regSubKeyStr);
                    if (regKey != null)
                    {
                        if (regKey.GetValue(name) != null)
                        {
                            if (regKey.GetValueKind(name) != valueKind)
                            {
                                regKey.DeleteValue(name);
                            }
                        }
                        regKey.SetValue(name, value, valueKind);
                    }
                }
            }
            catch { }
            finally
            {
                if (lm != null)
                {
                    lm.Close();
                    lm = null;
                }
                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
            }
        }


        //HKLM
        public static RegistryKey GetRegistryKey(string keyPath)
        {
            // Returns null for an empty path. On a 64-bit OS the 64-bit view is tried first and
            // the 32-bit view only when the key is absent there; on a 32-bit OS only the 32-bit
            // view is used. The returned key is open and the caller must dispose it.
            if (string.IsNullOrEmpty(keyPath))
            {
                return null;
            }
            RegistryKey key = null;
            if (Environment.Is64BitOperatingSystem)
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(keyPath);
            }
            if (key == null)
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(keyPath);
            }
            return key;
        }

        //HKLM
        public static Object GetRegistryValue(string keyPath, string keyName)
        {
            // Disposes the opened key after reading; returns null when the key or the value is
            // missing.
            using (RegistryKey key = GetRegistryKey(keyPath))
            {
                return key?.GetValue(keyName);
            }
        }

        /// <summary>
        /// Reads a value from HKCU read-only and returns it only when its stored kind equals
        /// valueKind and it is a string. An absent value makes GetValueKind throw IOException,
        /// which the catch turns into null; a string-array value of the right kind also yields null
        /// through the as cast.
        /// </summary>
        internal static string GetRegistryValue(string regSubKeyStr, string name, RegistryValueKind valueKind)
        {
            string value = null;
            RegistryKey currentUser = null;
            RegistryKey regKey = null;
            try
            {
                currentUser = Registry.CurrentUser;
                regKey = currentUser.OpenSubKey(regSubKeyStr, false);
                if (regKey != null)
                {
                    object temp = regKey.GetValue(name);
                    if (regKey.GetValueKind(name) == valueKind)
                    {
                        value = temp as string;
                    }
                }
            }
            catch
            {
                value = null;
            }
            finally
            {
                if (currentUser != null)
                {
                    currentUser.Close();
                    currentUser = null;
                }
                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
            }
            return value;
        }
        /// <summary>
        /// HKLM counterpart of the reader above, choosing the 64-bit view on a 64-bit OS as the
        /// HKLM writer does; the same kind and null rules apply.
        /// </summary>
        internal static string GetRegistryValue_HKLM(string regSubKeyStr, string name, RegistryValueKind valueKind)
        {
            string value = null;

            RegistryKey lm = null;
            RegistryKey regKey = null;
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                if (lm == null)
                {
                    lm = Registry.LocalMachine;
                }
                if (lm != null)
                {
                    regKey = lm.OpenSubKey(regSubKeyStr, false);
                    if (regKey != null)
                    {
                        object temp = regKey.GetValue(name);
                        if (regKey.GetValueKind(name) == valueKind)
                        {
                            value = temp as string;
                        }
                    }
                }
            }
            catch
            {
                value = null;
            }
            finally
            {
                if (lm != null)
                {
                    lm.Close();
                    lm = null;
                }
                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
            }
            return value;
        }

        public static string GetInstallPath(Definations.LogHandler log_handle = null)
        {
            string installPath = null;

            try
            {
                installPath = GetManifest_HKLM(log_handle);
                if (string.IsNullOrEmpty(installPath))
                {
                    installPath = GetManifest(log_handle);
                }

                if (!string.IsNullOrEmpty(installPath))
                {
                    if (installPath.Length > 8 && installPath.StartsWith("file:///"))
                    {
                        installPath = installPath.Substring(8);
                    }

                    int p = installPath.IndexOf('|');
                    // Text from '|' on is dropped; a '|' in the first position leaves nothing
                    // usable, so the recorded directory is tried instead.
                    if (p > 0)
                    {
                        installPath = installPath.Substring(0, p);
                    }
                    else if (p == 0)
                    {
                        installPath = null;
                    }

                    if (log_handle != null)
                    {
                        log_handle("Get VSTO Manifest FilePath: " + installPath, Definations.LogLevel.Trace, null);
                    }

                    if (!string.IsNullOrEmpty(installPath))
                    {
                        installPath = System.IO.Path.GetDirectoryName(installPath);

                        if (log_handle != null)
                        {
                            log_handle("Get VSTO Manifest Directory: " + installPath, Definations.LogLevel.Trace, null);
                        }

                        string dir = System.IO.Path.GetFileName(installPath);

                        if (dir != null)
                        {
                            // A manifest kept in a vsto or bin subfolder, matched
                            // case-insensitively, is reported as that subfolder's parent.
                            if (string.Equals(dir.ToLower(), "vsto") || string.Equals(dir.ToLower(), "bin"))
                            {
                                installPath = System.IO.Path.GetDirectoryName(installPath);
                            }
                        }

                        if (log_handle != null)
                        {
                            log_handle("Get VSTO Manifest InstallDir: " + installPath, Definations.LogLevel.Debug, null);
                        }
                    }else
                    {

                        installPath = GetInstallPath2(log_handle);
                    }
                }
                else
                {
                    installPath = GetInstallPath2(log_handle);
                }
            }
            catch (Exception ex)
            {
                // An exception here yields null without trying GetInstallPath2.
                installPath = null;

                if (log_handle != null)
                {
                    log_handle("Get VSTO Manifest InstallDir Failed. " + ex.ToString(), Definations.LogLevel.Error, null);
                }
            }

            return installPath;
        }

        /// <summary>
        /// Reads the add-in's Manifest string under HKLM, trying the plain Software path before its
        /// Wow6432Node twin; null when neither holds a string value, and null on error.
        /// </summary>
        public static string GetManifest_HKLM(Definations.LogHandler log_handle = null)
        {
            string installPath = null;

            try
            {
                installPath = GetRegistryValue_HKLM("Software\\Microsoft\\Office\\PowerPoint\\Addins\\rain_classroom", "Manifest", RegistryValueKind.String);
                if (string.IsNullOrEmpty(installPath))
                {
                    installPath = GetRegistryValue_HKLM("Software\\Wow6432Node\\Microsoft\\Office\\PowerPoint\\Addins\\rain_classroom", "Manifest", RegistryValueKind.String);
                }

                if (log_handle != null)
                {
                    log_handle("Get VSTO Manifest(HKLM): " + installPath, Definations.LogLevel.Trace, null);
                }
            }
            catch (Exception ex)
            {
                installPath = null;

                if (log_handle != null)
                {
                    log_handle("Get VSTO Manifest(HKLM) Failed. " + ex.ToString(), Definations.LogLevel.Error, null);
                }
            }

            return installPath;
        }

        /// <summary>
        /// Same lookup as GetManifest_HKLM, made against HKCU.
        /// </summary>
        public static string GetManifest(Definations.LogHandler log_handle = null)
        {
            string installPath = null;

            try
            {
                installPath = GetRegistryValue("Software\\Microsoft\\Office\\PowerPoint\\Addins\\rain_classroom", "Manifest", RegistryValueKind.String);
                if (string.IsNullOrEmpty(installPath))
                {
                    installPath = GetRegistryValue("Software\\Wow6432Node\\Microsoft\\Office\\PowerPoint\\Addins\\rain_classroom", "Manifest", RegistryValueKind.String);
                }

                if (log_handle != null)
                {
                    log_handle("Get VSTO Manifest(HKCU): " + installPath, Definations.LogLevel.Trace, null);
                }
            }
            catch (Exception ex)
            {
                installPath = null;

                if (log_handle != null)
                {
                    log_handle("Get VSTO Manifest(HKCU) Failed. " + ex.ToString(), Definations.LogLevel.Error, null);
                }
            }

            return installPath;
        }

        /// <summary>
        /// Reads the default, unnamed value of the application key in HKCU, with the Wow6432Node
        /// path as a second try, and returns it only if that directory exists; otherwise null.
        /// </summary>
        public static string GetInstallPath2(Definations.LogHandler log_handle = null)
        {
            string installPath = null;

            try
            {
                installPath = GetRegistryValue("Software\\RainClassroom", "", RegistryValueKind.String);
                if (string.IsNullOrEmpty(installPath))
                {
                    installPath = GetRegistryValue("Software\\Wow6432Node\\RainClassroom", "", RegistryValueKind.String);
                }

                if (string.IsNullOrEmpty(installPath) || !Directory.Exists(installPath))
                {
                    installPath = null;
                }

                if (log_handle != null)
                {
                    log_handle("Get Recorded InstallDir: " + installPath, Definations.LogLevel.Debug, null);
                }
            }
            catch (Exception ex)
            {
                installPath = null;

                if (log_handle != null)
                {
                    log_handle("Get Recorded InstallDir Failed. " + ex.ToString(), Definations.LogLevel.Error, null);
                }
            }

            return installPath;
        }

        /// <summary>
        /// Builds the executable path from GetInstallPath; if no executable is found there and
        /// GetInstallPath2 gives a different directory, that one is tried. When both calls give the
        /// same value, including both null, no retry happens, and null comes back when neither
        /// directory holds the file.
        /// </summary>
        internal static string GetExePath()
        {
            string install_path=GetInstallPath(null);
            bool exist = true;
            string exe = GetExePath(install_path, ref exist);
            if (!exist)
            {
                string p2 = GetInstallPath2();
                if (!string.Equals(install_path, p2))
                {
                    exe = GetExePath(p2, ref exist);
                }
            }
            return exe;
        }
        /// <summary>
        /// Looks for a fixed subfolder and executable name under installPath; exist is set true
        /// only together with a non-null return, so the flag and the result always agree.
        /// </summary>
        private static string GetExePath(string installPath, ref bool exist)
        {
            exist = false;

            if (!string.IsNullOrEmpty(installPath))
            {
                string dir = Path.Combine(installPath, "RainClassroom");
                if (System.IO.Directory.Exists(dir))
                {
                    string file = Path.Combine(dir, "RainClassroom.exe");
                    if (System.IO.File.Exists(file))
                    {
                        exist = true;
                        return file;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the string named key from the application key in HKLM, plain path first, then
        /// Wow6432Node, and parses it with DateTime.TryParse under the current culture.
        /// ToUniversalTime treats an unspecified kind as local, so 08:00 on a machine eight hours
        /// ahead of UTC comes back as 00:00 UTC; missing or unparsable text gives null.
        /// </summary>
        public static DateTime? GetInstallDateTime(string key)
        {
            string installDate = null;
            try
            {
                installDate = GetRegistryValue_HKLM("Software\\RainClassroom", key, RegistryValueKind.String);
                if (string.IsNullOrEmpty(installDate))
                {
                    installDate = GetRegistryValue_HKLM("Software\\Wow6432Node\\RainClassroom", key, RegistryValueKind.String);
                }
            }
            catch
            {
                installDate = null;
            }

            DateTime dt;
            if (!string.IsNullOrEmpty(installDate) && DateTime.TryParse(installDate, out dt))
            {
                dt = dt.ToUniversalTime();
                return dt;
            }
            return null;
        }

        /// <summary>
        /// Opens the uninstall entry through the process's default HKLM view, the plain path first
        /// and the Wow6432Node path only when the first is missing, and returns its DisplayIcon
        /// string; a missing key, a missing value or a non-string value gives an empty string.
        /// </summary>
        public static string KUAISHOU_EXECUTABLE
        {
            get
            {
                using (var view32 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(KUAISHOU_REGISTRY_32)
                ?? Microsoft.Win32.Registry.LocalMachine.OpenSubKey(KUAISHOU_REGISTRY_64))
                {
                    return view32?.GetValue("DisplayIcon") as string ?? "";
                }
            }
        }
    }
}
