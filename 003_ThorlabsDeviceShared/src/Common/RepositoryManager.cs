/*
 * Runs the file dialogs that load and save XML profiles and other files, and remembers the last
 * folder used in the personalization configuration. Each dialog opens in GetCurrentDirectory. That
 * returns the stored "currentDirectory" setting while the user may write there, and the Personal
 * (Documents) folder otherwise. Both save methods reopen their dialog until the chosen folder
 * passes HasWritePrivilege, which reads the folder's access rules for the current user and groups.
 * After a successful load or save, SetCurrentDirectory stores the chosen file's folder. Profiles
 * go through XmlSerializer, while SaveFile and LoadFile hand the chosen path to the caller's
 * delegate.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Xml.Serialization;

using Microsoft.Win32;

namespace Thorlabs.Device.Shared.Common
{
    public class RepositoryManager
    {
        /// <summary>
        /// Callback that receives the full path the user picked and does the actual reading or
        /// writing.
        /// </summary>
        public delegate void WriteLoadFileEventHandler(string fileName);

        public static T LoadProfile<T>() where T : new()
        {
            var directory = GetCurrentDirectory();

            var serializer = new XmlSerializer(typeof(T));

            var open = new OpenFileDialog
            {
                InitialDirectory = directory,
                Filter = @"Xml files (*.xml)|*.xml;",
            };

            var result = open.ShowDialog();
            if (!result.Value)
            {
                // On cancel this returns default(T), which is null when T is a class, so callers
                // must check the result.
                return default(T);
            }

            T profile;
            using (var reader = new FileStream(open.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Deserialize throws on XML that does not match T; the exception leaves this
                // method before SetCurrentDirectory, so the stored folder is unchanged.
                profile = (T)serializer.Deserialize(reader);
            }
            // The folder is the text before the last backslash, e.g. C:\Data\run1.xml gives
            // C:\Data.
            directory = open.FileName.Substring(0, open.FileName.LastIndexOf('\\'));
            SetCurrentDirectory(directory);
            return profile;
        }

        public static bool SaveProfile<T>(T profile) where T : new()
        {
            var directory = GetCurrentDirectory();

            var serializer = new XmlSerializer(typeof(T));

            var save = new SaveFileDialog
            {
                InitialDirectory = directory,
                Filter = @"Xml files (*.xml)|*.xml;"
            };

            bool writePrivilege;
            // Loops until the user picks a writable folder or cancels; each refusal shows a
            // message and reopens the same dialog.
            do
            {
                var result = save.ShowDialog();
                if (!result.HasValue || !result.Value)
                {
                    return false;
                }
                writePrivilege = HasWritePrivilege(save.FileName.Substring(0, save.FileName.LastIndexOf('\\')));
                if (!writePrivilege)
                {
                    MessageBox.Show("You don't have write privilege to this directory.");
                }
            } while (!writePrivilege);
            // FileMode.Create truncates an existing file, so a profile already saved under that
            // name is overwritten.
            using (var writer = new FileStream(save.FileName, FileMode.Create))
            {
                serializer.Serialize(writer, profile);
            }
            directory = save.FileName.Substring(0, save.FileName.LastIndexOf('\\'));
            SetCurrentDirectory(directory);
            return true;
        }

        /// <summary>
        /// Returns 0 after onWrite has run and 1 when the dialog is cancelled; fileName is only the
        /// suggested name and filter uses the dialog's "text|pattern" form.
        /// </summary>
        public static int SaveFile(string fileName, string filter, WriteLoadFileEventHandler onWrite)
        {
            var directory = GetCurrentDirectory();
            var save = new SaveFileDialog
            {
                InitialDirectory = directory,
                Filter = filter,
                FileName = fileName
            };

            bool writePrivilege;
            do
            {
                var result = save.ShowDialog();
                if (!result.HasValue || !result.Value)
                {
                    return 1;
                }
                writePrivilege = HasWritePrivilege(save.FileName.Substring(0, save.FileName.LastIndexOf('\\')));
                if (!writePrivilege)
                {
                    MessageBox.Show("You don't have write privilege to this directory.");
                }
            } while (!writePrivilege);
            // onWrite does the writing; if it throws, the folder is not stored.
            onWrite(save.FileName);
            directory = save.FileName.Substring(0, save.FileName.LastIndexOf('\\'));
            SetCurrentDirectory(directory);
            return 0;
        }

        /// <summary>
        /// Returns 0 after onLoad has run with the chosen path and 1 on cancel; it makes no
        /// permission check, since the file is only opened.
        /// </summary>
        public static int LoadFile(string filter, WriteLoadFileEventHandler onLoad)
        {
            var directory = GetCurrentDirectory();
            var open = new OpenFileDialog
            {
                InitialDirectory = directory,
                Filter = filter,
            };

            var result = open.ShowDialog();
            if (!result.Value)
            {
                return 1;
            }
            onLoad(open.FileName);
            directory = open.FileName.Substring(0, open.FileName.LastIndexOf('\\'));
            SetCurrentDirectory(directory);
            return 0;
        }

        /// <summary>
        /// Get current working directory
        /// </summary>
        /// <returns></returns>
        public static String GetCurrentDirectory()
        {
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // The stored folder is used only while it exists and is writable, so a deleted or
            // locked folder falls back to Documents.
            if (ThorlabsProduct.PersonalizationConfig.AppSettings.Settings.AllKeys.Contains("currentDirectory"))
            {
                var current = ThorlabsProduct.PersonalizationConfig.AppSettings.Settings["currentDirectory"].Value;
                directory = HasWritePrivilege(current) ? current : directory;
            }

            return directory;
        }

        /// <summary>
        /// Check user has the write privilege for a specific directory.
        /// </summary>
        /// <param name="dirpath">specific directory path</param>
        /// <returns>User has write privilege or not.</returns>
        private static bool HasWritePrivilege(string dirpath)
        {
            bool writePrivilege = false;
            bool denied = false;

            // A null or missing folder gives false without reading any rules.
            if ((dirpath != null) && (Directory.Exists(dirpath)))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dirpath);
                DirectorySecurity directorySec = dirInfo.GetAccessControl();
                if (directorySec == null)
                {
                    return false;
                }

                // Explicit and inherited rules are read with SIDs as identities. Only rules for the
                // current user or one of the groups in effect for that user count.
                var user = WindowsIdentity.GetCurrent();
                var ruleCollection = directorySec.GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>()
                    .Where(rule => rule.IdentityReference.Equals(user.User) || user.Groups.Contains(rule.IdentityReference));
                // Only rules whose rights include every Write bit count, e.g. a rule granting
                // FullControl matches, one granting only ReadData does not.
                foreach (var rule in ruleCollection.Where(rule => ((int)FileSystemRights.Write & (int)rule.FileSystemRights) == (int)FileSystemRights.Write))
                {
                    switch (rule.AccessControlType)
                    {
                        case AccessControlType.Allow:
                            writePrivilege = true;
                            break;
                        case AccessControlType.Deny:
                            denied = true;
                            break;
                    }
                }
            }

            // Any matching Deny outweighs any Allow, whatever the rule order, and no matching rule
            // at all also gives false.
            return writePrivilege && !denied;
        }

        /// <summary>
        /// set current working directory
        /// </summary>
        /// <param name="currentDirectory"></param>
        public static void SetCurrentDirectory(String currentDirectory)
        {
            var config = ThorlabsProduct.PersonalizationConfig;
            // Updates the key in place if present, otherwise adds it on first use.
            if (config.AppSettings.Settings.AllKeys.Contains("currentDirectory"))
            {
                config.AppSettings.Settings["currentDirectory"].Value = currentDirectory;
            }
            else
            {
                config.AppSettings.Settings.Add("currentDirectory", currentDirectory);
            }

            try
            {
                // A failed save is ignored, so the folder is then not written to the configuration
                // file.
                config.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception)
            {

            }
        }
    }
}
