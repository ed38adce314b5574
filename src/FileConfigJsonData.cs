/*
 * Models JSON config files as a tree of file, top-level sections and leaf keys named by JSON path,
 * where each key keeps a reference to its token inside the file's parsed JObject.
 * FileConfigJsonDataCompareResults holds the target and backup file lists and reads the comparison
 * flags on files, sections and keys. Its CopyBackupDirDataToTargetDirData logs each difference
 * through NotifyLogEvent and writes the backup value into the target file with
 * ConfigWriteValueStringEx. Each write replaces one token in the file's shared JsonRootObject and
 * saves the whole tree, so every key of a file must point into that same tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elvovia.Setup.ClassLibraries.FileJsonParser
{
    /// <summary>
    /// FileConfigJsonDataCompareResults Object
    /// </summary>
    public class FileConfigJsonDataCompareResults
    {
        #region [Notify Log Event Handlers]
        /// <summary>
        /// Receives every line passed to Log; with no subscriber the log text is dropped.
        /// </summary>
        public event NotifyConfigJsonLogEventHandler NotifyLogEvent;
        #endregion
        #region [Variables]
        public String strTargetDirectory;
        public String strBackupDirectory;
        public List<ConfigJsonData> ListFileTargetDirectory;
        public List<ConfigJsonData> ListFileBackupDirectory;
        /// <summary>
        /// The constructor leaves this list null, unlike the other lists, so code reading it must
        /// check for null first.
        /// </summary>
        public List<ConfigJsonData> ListFileOnlyInBackupDirectory;
        public List<String> ListFileTargetBadConfigFormat;
        public List<String> ListFileBackupBadConfigFormat;
        /// <summary>
        /// Keys whose backup value was written to the target file, in write order; only
        /// CopyBackupDirDataToTargetDirData adds to it.
        /// </summary>
        public List<ConfigJsonKeyData> ListKeyTargetModifiedWithCopyBackupDirDataToTargetDirData;
        #endregion
        #region [Constructor]
        public FileConfigJsonDataCompareResults()
        {
            strTargetDirectory = String.Empty;
            strBackupDirectory = String.Empty;
            ListFileTargetDirectory = new List<ConfigJsonData>();
            ListFileBackupDirectory = new List<ConfigJsonData>();
            ListFileOnlyInBackupDirectory = null;
            ListFileTargetBadConfigFormat = new List<string>();
            ListFileBackupBadConfigFormat = new List<string>();
            ListKeyTargetModifiedWithCopyBackupDirDataToTargetDirData = new List<ConfigJsonKeyData>();
        }
        #endregion
        #region [Log Methods]
        public void Log(String strLog)
        {
            FireNotifyLogString(strLog);
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// Builds a plain-text summary of both directories and the four list counts; the title line
        /// ends with Environment.NewLine before AppendLine adds another, so a blank line follows
        /// it.
        /// </summary>
        public String GetStringInfo()
        {
            var sbInfo = new StringBuilder();

            sbInfo.AppendLine("Config Files Comparing information" + Environment.NewLine);
            sbInfo.AppendLine("----------------------------------------");
            sbInfo.AppendLine(String.Format("Target Config Directory: {0}", strTargetDirectory));
            sbInfo.AppendLine(String.Format("Backup Config Directory: {0}", strBackupDirectory));
            sbInfo.AppendLine(String.Format("Target Directory Number of Config Files: {0}", ListFileTargetDirectory.Count()));
            sbInfo.AppendLine(String.Format("Target Directory Number of Bad Format Config Files: {0}", ListFileTargetBadConfigFormat.Count()));
            sbInfo.AppendLine(String.Format("Backup Directory Number of Config Files: {0}", ListFileBackupDirectory.Count()));
            sbInfo.AppendLine(String.Format("Backup Directory Number of Bad Format Config Files: {0}", ListFileBackupBadConfigFormat.Count()));
            sbInfo.AppendLine("----------------------------------------");

            return sbInfo.ToString();
        }
        #endregion
        #region [Notify Log Event Methods]

        /// <summary>
        /// Raises NotifyLogEvent with this object as sender; the null check matters because
        /// invoking an event with no handlers throws NullReferenceException.
        /// </summary>
        public void FireNotifyLogString(string strLog)
        {

            // If there are listeners then invoke the delegates (event handlers)
            if (NotifyLogEvent != null)
            {
                // Create event args containing the log string
                NotifyConfigJsonLogEventArgs arg = new NotifyConfigJsonLogEventArgs(strLog);

                // Call each event handler
                NotifyLogEvent(this, arg);
            }

        }
        #endregion
        #region [Copy Backup Dir Data to Target Dir Data]
        /// <summary>
        /// Files without a backup are only logged, and section or key count differences are only
        /// logged too; values are copied only when ConfigBkpContentIsDifferent is set. Returns
        /// false only when an exception escapes, and that stops the whole walk: files after it are
        /// not processed, while files already saved stay changed.
        /// </summary>
        public bool CopyBackupDirDataToTargetDirData()
        {
            bool bResult = true;
            Log("Compare Backup and Target directory");
            try
            {
                foreach (var fileTargetDirData in ListFileTargetDirectory)
                {
                    if (fileTargetDirData.ConfigBkpNotPresent)
                    {
                        Log(String.Format("Config file in backup directory not found - Path Target: {0}", fileTargetDirData.strFileConfigFullPath));
                    }
                    else
                    {
                        if (fileTargetDirData.ConfigBkpNumberOfSectionsIsDifferent)
                        {
                            Log(String.Format("Config file in backup directory has a sections number different - Path: {0}", fileTargetDirData.strFileConfigFullPath));
                        }
                        if (fileTargetDirData.ConfigBkpNumberOfKeysIsDifferent)
                        {
                            Log(String.Format("Config file in backup directory has a keys number different - Path: {0}", fileTargetDirData.strFileConfigFullPath));
                        }

                        if (fileTargetDirData.ConfigBkpContentIsDifferent)
                        {
                            Log(String.Format("Config file in backup directory has different values - Path: {0}", fileTargetDirData.strFileConfigFullPath));
                            // Numbers the differing keys per file, restarting at zero for each
                            // file, so a file with two changed keys logs "1)" then "2)".
                            int nPos = 0;
                            foreach (var sectionTargetDirData in fileTargetDirData.Sections)
                            {
                                // Sections missing from the backup are skipped with all their
                                // keys.
                                if (!sectionTargetDirData.SectionBkpNotPresent)
                                {
                                    foreach (var keyTargetDirData in sectionTargetDirData.Keys)
                                    {
                                        if (!keyTargetDirData.KeyBkpNotPresent && keyTargetDirData.ValueBkpIsDifferent)                                        
                                        {
                                                nPos++;
                                                Log(String.Format("{0}) Section: {1} Key: {2} Backup value: {3} Target value: {4}", nPos, sectionTargetDirData.SectionName, keyTargetDirData.KeyName, keyTargetDirData.ValueBkp, keyTargetDirData.Value));
                                                // Writes ValueBkp over the target value; each call
                                                // saves the whole file, so a file with three
                                                // differing keys is written three times, each save
                                                // carrying the earlier changes held in the shared
                                                // JsonRootObject.
                                                bool bWriteResult = keyTargetDirData.ConfigWriteValueStringEx(fileTargetDirData.strFileConfigFullPath, fileTargetDirData, sectionTargetDirData, keyTargetDirData.ValueBkp, keyTargetDirData.Value, String.Empty);
                                            if (bWriteResult)
                                            {
                                                // Copies the target file's name and paths onto the
                                                // file the key's section points at, so each key in
                                                // the result list leads back to the file written; a
                                                // null SectionRef or FileConfigRef throws here and
                                                // ends the copy through the catch.
                                                keyTargetDirData.SectionRef.FileConfigRef.strFileConfigFullPath = fileTargetDirData.strFileConfigFullPath;
                                                keyTargetDirData.SectionRef.FileConfigRef.strFileConfigName = fileTargetDirData.strFileConfigName;
                                                keyTargetDirData.SectionRef.FileConfigRef.strFilePath = fileTargetDirData.strFilePath;

                                                // Only keys whose write returned true are listed;
                                                // the shown write method either returns true or
                                                // throws.
                                                ListKeyTargetModifiedWithCopyBackupDirDataToTargetDirData.Add(keyTargetDirData);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, from file IO or a null reference, turns into a false result plus
                // one error line in the log.
                bResult = false;
                Log(String.Format("###ERROR: copying backup config data - Error Details: {0}", e.Message));
            }

            return bResult;
        }
        #endregion
    }

    /// <summary>
    /// One parsed config file: its sections, its JSON tree and the flags of a comparison
    /// </summary>
    public class ConfigJsonData : ICloneable
    {
        #region [Variables]
        public String strFileConfigName;
        public String strFileConfigFullPath;
        public String strFilePath;
        /// <summary>
        /// Parsed tree of the whole file; key tokens point into it and ConfigWriteValueStringEx
        /// serializes it back to disk.
        /// </summary>
        public JObject JsonRootObject;
        public ConfigJsonSectionDataCollection Sections;
        /// <summary>
        /// The matching backup file's data, if a comparison found one.
        /// </summary>
        public ConfigJsonData ConfigBackupRef;
        /// <summary>
        /// Comparison flags read by CopyBackupDirDataToTargetDirData; the constructor leaves them
        /// false.
        /// </summary>
        public bool ConfigBkpNotPresent;
        public bool ConfigBkpNumberOfSectionsIsDifferent;
        public bool ConfigBkpNumberOfKeysIsDifferent;
        public bool ConfigBkpContentIsDifferent;
        #endregion
        #region [Constructor]
        /// <summary>
        /// JsonRootObject and ConfigBackupRef stay null until set from outside.
        /// </summary>
        public ConfigJsonData()
        {
            strFileConfigName = String.Empty;
            strFileConfigFullPath = String.Empty;
            strFilePath = String.Empty;
            Sections = new ConfigJsonSectionDataCollection();
        }
        #endregion
        #region [Methods]
        /// <summary>
        /// The file's folder relative to strRootPath, empty for a file directly in it.
        /// </summary>
        public String GetRelativePath(String strRootPath)
        {
            // Example: root "C:\cfg\" and strFilePath "C:\cfg\app\sub" give "app\sub"; trimming
            // the root's trailing separator keeps the cut point the same with or without it.
            String strRoot = Path.GetFullPath(strRootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            String strFolder = Path.GetFullPath(strFilePath);
            // A folder no longer than the root, such as the root itself, yields an empty string.
            if (strFolder.Length <= strRoot.Length)
                return String.Empty;
            return strFolder.Substring(strRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Member-wise copy: the clone shares the sections and the JSON tree.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion
    }

    /// <summary>
    /// The sections of a config file
    /// </summary>
    public class ConfigJsonSectionDataCollection : List<ConfigJsonSectionData>
    {
        /// <summary>
        /// Appends a section with an empty key list without checking the name, so a name can occur
        /// twice; the token argument is not stored.
        /// </summary>
        public void AddSection(String strSectionName, JToken sectionJTokenRef)
        {
            ConfigJsonSectionData sectionData = new ConfigJsonSectionData();
            sectionData.SectionName = strSectionName;
            Add(sectionData);
        }

        public ConfigJsonSectionData GetSectionData(String strSectionName)
        {
            // Ordinal, case-sensitive match; returns the first section with that name, or null.
            return Find(ii => ii.SectionName == strSectionName);
        }
    }

    /// <summary>
    /// One top-level property of a config file
    /// </summary>
    public class ConfigJsonSectionData
    {
        #region [Variables]
        public String SectionName;
        public ConfigJsonKeyDataCollection Keys;
        /// <summary>
        /// The file this section belongs to; CopyBackupDirDataToTargetDirData writes path fields
        /// through it.
        /// </summary>
        public ConfigJsonData FileConfigRef;
        public bool SectionBkpNotPresent;
        public bool SectionBkpNumberOfKeysIsDifferent;
        public int KeysBkpNum;
        #endregion
        #region [Constructor]
        public ConfigJsonSectionData()
        {
            SectionName = String.Empty;
            Keys = new ConfigJsonKeyDataCollection();
        }
        #endregion
    }

    /// <summary>
    /// The keys of a section, one for each JSON path
    /// </summary>
    public class ConfigJsonKeyDataCollection : List<ConfigJsonKeyData>
    {
        /// <summary>
        /// A path already present gets the new (joined) value on the key already there.
        /// </summary>
        public void AddKey(String strKeyName, String strValue, ConfigJsonSectionData sectionData, JToken keyJTokenRef)
        {
            // An existing key keeps its first SectionRef and token and only its Value changes, so
            // a later write replaces the first token found for that path.
            ConfigJsonKeyData keyData = Find(ii => ii.KeyName == strKeyName);
            if (keyData == null)
            {
                keyData = new ConfigJsonKeyData();
                keyData.KeyName = strKeyName;
                keyData.SectionRef = sectionData;
                keyData.KeyJTokenRef = keyJTokenRef;
                Add(keyData);
            }
            keyData.Value = strValue;
        }
    }

    /// <summary>
    /// One leaf value of a config file, named by its JSON path
    /// </summary>
    public class ConfigJsonKeyData
    {
        #region [Variables]
        public String KeyName;
        public String Value;
        /// <summary>
        /// Value of the matching backup key; this is what CopyBackupDirDataToTargetDirData writes
        /// into the target.
        /// </summary>
        public String ValueBkp;
        /// <summary>
        /// Token inside the file's JsonRootObject; each write replaces it in the tree and repoints
        /// this field at the new token.
        /// </summary>
        public JToken KeyJTokenRef;
        public ConfigJsonSectionData SectionRef;
        public ConfigJsonKeyData KeyBackupRef;
        public bool KeyBkpNotPresent;
        public bool ValueBkpIsDifferent;
        #endregion
        #region [Constructor]
        public ConfigJsonKeyData()
        {
            KeyName = String.Empty;
            Value = String.Empty;
            ValueBkp = String.Empty;
        }
        #endregion
        #region [Methods]
        /// <summary>
        /// Sets this key to strNewValue in the file's JSON tree and saves the tree to strFileConfigFullPath.
        /// A number or a boolean keeps its JSON type when strNewValue reads as one; any other value is a string.
        /// </summary>
        public bool ConfigWriteValueStringEx(String strFileConfigFullPath, ConfigJsonData fileConfigData, ConfigJsonSectionData sectionData, String strNewValue, String strOldValue, String strComment)
        {
            // Starts as a JSON string; the checks below switch to a typed value only when the
            // current token's type and the parse agree. Examples: on an Integer token "42" becomes
            // long 42 and "4.5" fails as long but becomes double 4.5; on a Boolean token "True"
            // becomes true; on a String token "42" stays the string "42"; with invariant culture
            // "4,5" parses as no number and stays a string.
            JValue jNewValue = new JValue(strNewValue);
            long lValue;
            double dValue;
            bool bValue;
            if (KeyJTokenRef.Type == JTokenType.Integer && long.TryParse(strNewValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
                jNewValue = new JValue(lValue);
            else if ((KeyJTokenRef.Type == JTokenType.Integer || KeyJTokenRef.Type == JTokenType.Float) && double.TryParse(strNewValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                jNewValue = new JValue(dValue);
            else if (KeyJTokenRef.Type == JTokenType.Boolean && bool.TryParse(strNewValue, out bValue))
                jNewValue = new JValue(bValue);

            // Replace swaps the token within its parent in JsonRootObject; repointing KeyJTokenRef
            // right after keeps a second write to this key working on the live token, not the
            // detached one.
            KeyJTokenRef.Replace(jNewValue);
            KeyJTokenRef = jNewValue;
            // JObject.ToString writes indented JSON, so the saved file takes that layout whatever
            // its earlier formatting; IO errors propagate to the caller.
            File.WriteAllText(strFileConfigFullPath, fileConfigData.JsonRootObject.ToString());
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Messages always start with "Parsing Error: " and carry the kind of error and the field it
    /// concerns.
    /// </summary>
    public class ConfigJsonParsingException : Exception
    {
        public enum ConfigJsonParsingExceptionType
        {
            /// <summary>
            /// Numbering starts at 1, so the default value 0 is not one of the named kinds.
            /// </summary>
            DuplicateKey = 1,
            DuplicateSection,
            Format,
            EmptySectionName,
            KeysWithoutSection
        }
        public ConfigJsonParsingExceptionType exType;
        public string fieldError;

        public ConfigJsonParsingException(string msg, ConfigJsonParsingExceptionType type, string field) : base("Parsing Error: " + msg)
        {
            exType = type;
            fieldError = field;
        }
        public ConfigJsonParsingException(string msg, ConfigJsonParsingExceptionType type, string field, Exception innerException) : base("Parsing Error: " + msg, innerException)
        {
            exType = type;
            fieldError = field;
        }

    }

}
