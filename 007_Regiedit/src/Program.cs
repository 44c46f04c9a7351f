/*
 * Backs up or restores one registry key by copying its whole tree to or from a sibling key named
 * with a "_backup" suffix, as chosen by command-line arguments. Main splits the key path into a
 * hive name, a parent path and a last segment, then dispatches to BackupRegistry or
 * RestoreRegistry. Both open the hive's 64-bit view through GetRegRoot and call CopyKey, which
 * clears the destination before RecurseCopyKey copies values and subkeys depth-first. Progress
 * lines and exception reports from SendErrorToText are appended to a text log. Main returns 0 on
 * every path, including failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Regiedit
{
    class Program
    {
        public static int Main(String[] args)
        {
            // Logger path.
            string currentLoggerPath = Path.Combine(Path.GetTempPath(), "Reg_backup_restore.log");
            // Parsing input parameter.
            if (args.Length < 2)
            {
                // With fewer than two arguments only this line is logged and no registry work
                // happens.
                File.AppendAllText(currentLoggerPath, $"Error : More arguement required");
                return 0;
            }
            
            // Expected arguments are an action ("backup" or "restore"), a full key path such as
            // HKLM\SOFTWARE\Foo\Bar, and an optional log file path.
            string action = args[0];
            string key = args[1];

            // Clear the logger file for backup.
            if (action == "backup")
            {
                // Only a backup run empties the temp log, so a restore run's lines are added after
                // those of the preceding backup.
                File.WriteAllText(currentLoggerPath, string.Empty);
            }

            File.AppendAllText(currentLoggerPath, $"Log start\n\n");

            // If continued value provided, Using this as logger file path.
            if (args.Length >= 3)
            {
                // The clearing and the "Log start" line above always go to the temp log; a third
                // argument redirects only the lines written from here on.
                currentLoggerPath = args[2];
            }

            try
            {
                var sp_key = key.Split('\\');

                File.AppendAllText(currentLoggerPath, $"*****Splite registry key*****\n");
                var log_value = $"Action: {action}\nKey: {key}\n";
                File.AppendAllText(currentLoggerPath, $"{log_value}");

                // A path needs at least a hive and a key name; with exactly two parts, such as
                // HKCU\Foo, the parent comes out empty.
                if (sp_key.Length < 2)
                {
                    File.AppendAllText(currentLoggerPath, $"Error : Failed to get the correct registry key");
                    return 0;
                }

                // For HKLM\SOFTWARE\Foo\Bar the four parts give root "HKLM", target_key "Bar"
                // after removing the first and last parts, and parent "SOFTWARE\Foo" from what
                // remains.
                var ls = new List<string>(sp_key);
                var root = ls[0];
                ls.RemoveAt(0);
                var target_key = ls.Last();
                ls.RemoveAt(ls.Count() - 1);
                var parent = String.Join("\\", ls);

                File.AppendAllText(currentLoggerPath, $"parent key is: {parent}\n\n");

                // The comparison is case-sensitive, so "Backup" falls to the default branch.
                switch (action)
                {
                    case "backup":
                        {
                            File.AppendAllText(currentLoggerPath, $"Action: backup\n");
                            BackupRegistry(root, parent, target_key, currentLoggerPath);
                            break;
                        }
                    case "restore":
                        {
                            File.AppendAllText(currentLoggerPath, $"Action: restore\n");
                            RestoreRegistry(root, parent, target_key, currentLoggerPath);
                            break;
                        }
                    default:
                        {
                            File.AppendAllText(currentLoggerPath, $"Action not support\n");
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                SendErrorToText(exception, currentLoggerPath);
            }

            return 0;
        }
        // Error report.
        public static void SendErrorToText(Exception ex, string logfile)
        {
            var line = Environment.NewLine + Environment.NewLine;

            string type = ex.GetType().Name.ToString();
            string eType = ex.GetType().ToString();
            string errorMsg = (ex.Message).ToString();
            string stackTrace = (ex.StackTrace).ToString();         
            System.Reflection.MethodBase errorSite = ex.TargetSite;

            FileStream fs;
            if (File.Exists(logfile))
            {
                fs = new FileStream(logfile, FileMode.Append, FileAccess.Write);
            }
            else
            {
                fs = new FileStream(logfile, FileMode.Create, FileAccess.Write);
            }
            StreamWriter m_streamWriter = new StreamWriter(fs);
            // Only failures while writing the report are swallowed here; opening the stream
            // happens before the try, so an exception there reaches the caller.
            try
            {
                m_streamWriter = new StreamWriter(fs);

                string errorData = "Log Written Date: " + DateTime.Now.ToString() + line +
                                "Error Message: " + type + line + "Exception Type: " + eType + line +
                                "Error Location : " + errorMsg + line +
                                "Error StackTrace : \n" + stackTrace + line + "Error TargetSite: " + errorSite?.ToString()+line;

                m_streamWriter.WriteLine("-----------Exception Details on  " + DateTime.Now.ToString() + "-----------------");
                m_streamWriter.WriteLine("-------------------------------------------------------------------------------------");
                m_streamWriter.WriteLine(line);
                m_streamWriter.WriteLine(errorData);
                m_streamWriter.WriteLine("--------------------------------*End*------------------------------------------");
                m_streamWriter.WriteLine(line);
                m_streamWriter.Flush();
                m_streamWriter.Close();
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }
        // Backup function.
        public static void BackupRegistry(string root, string parent, string targetKeyName, string logfile)
        {
            File.AppendAllText(logfile, $"*****Start backup key*****\n\n");
            var BKeyName = targetKeyName + "_backup";
            // Backup and restore both open the 64-bit view, so a 32-bit process reaches the same
            // keys rather than redirected WOW6432Node paths.
            var registryKey = RegistryKey.OpenBaseKey(GetRegRoot(root), RegistryView.Registry64);
            RegistryKey parentKey = null;

            try
            {
                // OpenSubKey returns null for a missing parent, so the next line then throws and
                // the catch below logs that exception.
                parentKey = registryKey.OpenSubKey(parent, true);
                if (parentKey.OpenSubKey(targetKeyName) != null)
                {
                    // The backup is a sibling under the same parent, for example
                    // SOFTWARE\Foo\Bar_backup, and any earlier backup there is replaced.
                    CopyKey(parentKey, targetKeyName, BKeyName);
                }
                else
                {
                    File.AppendAllText(logfile, $"Key not exist, skip backup\n");
                }
            }
            catch(Exception e)
            {
                SendErrorToText(e, logfile);
            }
            finally
            {
                File.AppendAllText(logfile, $"*****Close keys*****\n");
                // The null check is needed because parentKey stays null when the exception came
                // from opening it.
                parentKey?.Close();
                registryKey.Close();
            }            
        }
        // Restore function
        private static void RestoreRegistry(string root,string parent,string targetKeyName,string logfile)
        {
            File.AppendAllText(logfile, $"*****Start restore key*****\n");
            var BKeyName = targetKeyName + "_backup";
            var registryKey = Microsoft.Win32.RegistryKey.OpenBaseKey(GetRegRoot(root), Microsoft.Win32.RegistryView.Registry64);
            Microsoft.Win32.RegistryKey parentKey = null;

            try
            {
                parentKey = registryKey.OpenSubKey(parent, true);
                // Restore proceeds only when a backup exists; otherwise the live key is left
                // untouched.
                if (parentKey.OpenSubKey(BKeyName) != null)
                {
                    // Passing false means a missing target key is not an error, so a key deleted
                    // since the backup can still be restored.
                    parentKey.DeleteSubKeyTree(targetKeyName, false);
                    CopyKey(parentKey, BKeyName, targetKeyName);
                    // The backup is deleted only after the copy completes; if CopyKey throws, the
                    // catch runs and the backup key stays in place.
                    parentKey.DeleteSubKeyTree(BKeyName);
                }
                else
                {
                    File.AppendAllText(logfile, $"Key not exist, skip restore\n");
                }                
            }
            catch(Exception e)
            {
                SendErrorToText(e, logfile);
            }
            finally
            {
                File.AppendAllText(logfile, $"*****Close keys*****\n");
                parentKey?.Close();
                registryKey.Close();
            }
        }
        // Get RegistryHive for keys.
        private static Microsoft.Win32.RegistryHive GetRegRoot(string root)
        {
            // Any root other than the recognised hive names and abbreviations falls back to
            // LocalMachine.
            Microsoft.Win32.RegistryHive reg = Microsoft.Win32.RegistryHive.LocalMachine;

            // The match is case-sensitive, so "hklm" is not recognised and falls to the
            // LocalMachine default.
            switch (root)
            {
                case (@"HKEY_CLASSES_ROOT"):
                case (@"HKCR"):
                    reg = Microsoft.Win32.RegistryHive.ClassesRoot;
                    break;
                case (@"HKEY_CURRENT_USER"):
                case (@"HKCU"):
                    reg = Microsoft.Win32.RegistryHive.CurrentUser;
                    break;
                case (@"HKEY_LOCAL_MACHINE"):
                case (@"HKLM"):
                    reg = Microsoft.Win32.RegistryHive.LocalMachine;
                    break;
                case (@"HKEY_USERS"):
                case (@"HKU"):
                    reg = Microsoft.Win32.RegistryHive.Users;
                    break;
                default: break;
            }
            return reg;
        }
        //CopyKey
        private static bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string subKeyName)
        {
            // Any existing destination key is removed first, so the copy never merges into an
            // older "_backup" key.
            parentKey.DeleteSubKeyTree(subKeyName, false);
            // CreateSubKey returns a writable key, which the SetValue calls in RecurseCopyKey
            // need.
            RegistryKey destinationKey = parentKey.CreateSubKey(subKeyName);
            RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy, true);
            RecurseCopyKey(sourceKey, destinationKey);

            sourceKey.Close();
            destinationKey.Close();
            // Always true; neither caller uses the return value.
            return true;
        }
        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            //copy all the values
            foreach (string name in sourceKey.GetValueNames())
            {
                // DoNotExpandEnvironmentNames keeps an expandable string such as "%SystemRoot%\x"
                // literal, so the copy stores the unexpanded text.
                object objValue = sourceKey.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Passing the source kind to SetValue keeps the value type, so a DWord stays a
                // DWord instead of being inferred from the object.
                RegistryValueKind valKind = sourceKey.GetValueKind(name);
                destinationKey.SetValue(name, objValue, valKind);
            }

            //For Each subKey 
            //Create a new subKey in destinationKey 
            //Call myself 
            foreach (string sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                // CreateSubKey also opens an existing subkey, and the recursion goes depth-first,
                // copying each subkey's values before its children.
                RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);
                RecurseCopyKey(sourceSubKey, destSubKey);
            }
        }
    }
}
