using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Elvovia.Setup.ClassLibraries.FileJsonParser
{
    /// <summary>
    /// Parses JSON config files into sections and keys and compares target and backup folders,
    /// marking what is missing or different on the parsed objects themselves.
    /// </summary>
    public class FileConfigJsonDataParser
    {
        private object _oLockCompare = new object();
        /// <summary>
        /// Set while a Compare runs so that a second call made meanwhile returns null instead of
        /// waiting on the lock.
        /// </summary>
        private bool _bInCompare;

        public FileConfigJsonDataParser()
        {
        }

        /////////////

        private void AddKeyToKeyValueCollection(string key, string value, ConfigJsonKeyDataCollection keyDataCollection, ConfigJsonSectionData sectionData, JToken keyJTokenRef)
        {
            keyDataCollection.AddKey(key, value, sectionData, keyJTokenRef);
        }

        //////////////////////////////////

        #region GuiNotificationEvents

        public event FileConfigParserNotifyGuiEventHandler NotifyGuiEvent;

        public void FireConfigParserNotifyGuiEvent(string strMsg, FileConfiJsonParserNotifyGuiEventArgs.enumActionStatus status)
        {
            // With no subscribers the message is dropped.
            if (NotifyGuiEvent != null)
            {
                FileConfiJsonParserNotifyGuiEventArgs n = new FileConfiJsonParserNotifyGuiEventArgs(strMsg, status);
                NotifyGuiEvent(this, n);
            }
        }
        #endregion

        ////////////////////////////////////////////////////////////

        /// <summary>
        /// Legge gli attributi da un file di ConfigJson
        /// </summary>
        /// <param name="strFileConfigPath">Il percorso qualificato del file da leggere</param>
        /// <param name="fileEncoding">Encoding del file da leggere</param>
        /// <returns></returns>
        public ConfigJsonData ReadFile(string strFileConfigPath, Encoding fileEncoding)
        {
            try
            {
                ConfigJsonData F = null;
                // Only the empty string is checked here; the file open rejects other bad paths.
                if (strFileConfigPath == string.Empty)
                    throw new ArgumentException("Bad filename.");

                // Opened read-only, so another process may still hold the file open for reading.
                using (FileStream fs = File.Open(strFileConfigPath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs, fileEncoding))
                    {
                        // ReadData yields null when the JSON does not parse.
                        F = ReadData(sr);
                        if (F == null)
                            throw new ConfigJsonParsingException($"Could not parse file {strFileConfigPath}", ConfigJsonParsingException.ConfigJsonParsingExceptionType.Format, "");
                        F.strFileConfigName = Path.GetFileName(strFileConfigPath);
                        F.strFileConfigFullPath = strFileConfigPath;
                        F.strFilePath = Path.GetDirectoryName(strFileConfigPath);
                    }
                }
                return F;
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped; other exceptions reach the caller unchanged.
                throw new ConfigJsonParsingException($"Could not parse file {strFileConfigPath}", ConfigJsonParsingException.ConfigJsonParsingExceptionType.Format, "", ex);
            }
        }

        public ConfigJsonData ReadFile(string fileName)
        {
            // Encoding.Default is the system ANSI code page on .NET Framework, not UTF-8.
            return ReadFile(fileName, Encoding.Default);
        }

        /// <summary>
        /// Legge i dati di configJson da un data stream
        /// </summary>
        /// <param name="reader">Il data stream to leggere</param>
        /// <returns></returns>
        public ConfigJsonData ReadData(StreamReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            return Parse(reader);
        }


        /// <summary>
        /// Walks the token tree depth-first: each top-level property becomes a section and each
        /// leaf value becomes a key named by its JSON path. Returns true for containers and false
        /// for leaves.
        /// </summary>
        private bool ParseJson(ref ConfigJsonData configData, int iLeafLevel, ConfigJsonSectionData currentSection, JToken token, Dictionary<string,string> nodes, string parentLocation = "")
        {
            if (token.HasValues)
            {
                // since the token is an object, loop throughout its children   
                var allSiblings = token.Children();

                foreach (var sibling in allSiblings)
                {
                    // if it's a JProperty then update counting variables for next call 
                    // and don't use the root element node path variable                
                    if (token.Type == JTokenType.Property)
                    {
                        // The first property name seen at the root is taken as the section name,
                        // and deeper properties switch to the full path and raise the level.
                        if (parentLocation == "")
                        {
                            parentLocation = ((JProperty)token).Name;
                        }
                        else
                        {
                            parentLocation = ((JProperty)token).Path;
                            iLeafLevel++;
                        }

                    }

                    // Sections are only made at level zero, and a name already present is not
                    // added twice, so a repeated top-level name reuses nothing and keeps the
                    // section that was set before.
                    if (iLeafLevel == 0 && !string.IsNullOrEmpty(parentLocation))
                    {
                        if (configData.Sections.FirstOrDefault(ii => ii.SectionName == parentLocation) == null)
                        {
                            configData.Sections.AddSection(parentLocation, token);
                            currentSection = configData.Sections.GetSectionData(parentLocation);
                            currentSection.FileConfigRef = configData;

                        }
                    }

                    //  and continue with recursively in-deeper search                                
                    ParseJson(ref configData, iLeafLevel, currentSection, sibling, nodes, parentLocation);
                }

                return true;
            }
            else
            {
                // the token is a leaf value
                if (nodes.ContainsKey(parentLocation))
                {
                    // A path already seen gets the new value appended after a pipe, for example
                    // "a" then "b" gives "a|b", and the key is added again with the joined value.
                    nodes[parentLocation] = nodes[parentLocation] + '|' + token.ToString();

                    AddKeyToKeyValueCollection(parentLocation, nodes[parentLocation], currentSection.Keys, currentSection, token);
                }
                else
                {
                    if (token.Path == parentLocation)
                    {
                        // foo[,,,]

                        if (token.Type == JTokenType.Array)
                        {
                            // An empty array is stored as path "[0]" with an empty value.
                            nodes.Add(parentLocation + "[0]", "");

                            var strSecKeyName = parentLocation + "[0]";
                            AddKeyToKeyValueCollection(strSecKeyName, nodes[strSecKeyName], currentSection.Keys, currentSection, token);

                        }
                        else
                        {
                            // Dictionary.Add throws if this path is already present; the
                            // ContainsKey test above guards the same key.
                            nodes.Add(parentLocation, token.ToString());

                            AddKeyToKeyValueCollection(parentLocation, nodes[parentLocation], currentSection.Keys, currentSection, token);

                        }

                    }
                    else
                    {
                        // foo
                        nodes.Add(token.Path, token.ToString());

                        AddKeyToKeyValueCollection(token.Path, nodes[token.Path], currentSection.Keys, currentSection, token);
                    }
                }
                return false;
            }
        }


        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Interpreta un file di configurazione in formato .json
        /// </summary>
        /// <param name="reader">StreamReader contenente il file</param>
        /// <returns>La configurazione presente nel file</returns>
        public ConfigJsonData Parse(StreamReader reader)
        {
            // A null reader gives an empty result rather than an error.
            ConfigJsonData F=new ConfigJsonData();

            if (reader == null)
                return F;

            try
            {
                // Leggi il file e parsalo
                string json = reader.ReadToEnd();

                // JObject.Parse requires a JSON object at the root; an array or a bare value
                // throws and ends here as null.
                F.JsonRootObject = JObject.Parse(json);

                // An empty root object has no sections and no keys.
                if (F.JsonRootObject != null && F.JsonRootObject.HasValues)
                {
                    var nodes = new Dictionary<string, string>();
                    ParseJson(ref F, 0, null, F.JsonRootObject, nodes);
                }
            }
            catch (Exception ex)
            {
                // Any parse failure, including invalid JSON, is reported only as a null result.
                return null;

            }
            // The caller gets a clone rather than the instance that was filled.
            return (ConfigJsonData)F.Clone();
        }

        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Effettua la scansione di tutti i file di configurazione del tipo .json sotto il percorso specificato
        /// </summary>
        /// <param name="strPathToScan">Il punto di partenza della scansione</param>
        /// <param name="ListFileBadConfigFormat">L'elenco di eventuali file con errori interpretati durante la scansione (in format WebConfig non valido)</param>
        /// <param name="strSearchPattern">Il campo di ricerca specifico</param>
        /// <returns>Elenco dei file trovati e analizzati</returns>
        private List<ConfigJsonData> GetListOfFileConfig(string strPathToScan, ref List<string> ListFileBadConfigFormat, string strSearchPattern)
        {
            List<ConfigJsonData> ListFile = new List<ConfigJsonData>();

            // A missing folder gives an empty list, not an error.
            if (!Directory.Exists(strPathToScan)) return ListFile;

            // Scansiona ricorsivamente il path dato per la ricerca di file di configurazione 
            var sFilesFound = Directory.GetFiles(strPathToScan, strSearchPattern, SearchOption.AllDirectories);

            // Parse the found files
            foreach (string sConfigFile in sFilesFound)
            {
                try
                {
                    // Files that throw while reading are listed as bad instead of stopping the
                    // scan.
                    ConfigJsonData F = ReadFile(sConfigFile);
                    ListFile.Add(F);
                }
                catch (Exception ex)
                {
                    ListFileBadConfigFormat.Add(sConfigFile);
                }
            }

            return ListFile;
        }


        /// <summary>
        /// Effettua la scansione del path specificato per la ricerca di file .json 
        /// </summary>
        /// <param name="strPathTargetDirectory">Path da analizzare (deve essere il path dell'aggiornamento)</param>
        /// <returns>Un'oggetto di tipo FileConfigJsonDataCompareResults contenente tutte le liste ,indipendentemente dal risultato della comparazione</returns>
        public FileConfigJsonDataCompareResults Analyze(String strPathTargetDirectory)
        {
            // Effettua la comparazione per capire se il path include dei file .json
            return Compare(strPathTargetDirectory, String.Empty);
        }

        /////////////////////////////////////////////////////////////////



        /// <summary>
        /// Analizza il testo passato in input in cerca di chiavi (mai esito positivo se non ci sono i path target e backup)
        /// </summary>
        /// <param name="strPathSingleFile">Il percorso qualificato del file da analizzare in cerca di chiavi </param>
        /// <returns>Restituisce un oggetto vuoto nel caso in cui il path non contenga il file, altrimenti l'oggetto</returns>
        public ConfigJsonData AnalyzeSingleFile(String strPathSingleFile)
        {
            ConfigJsonData ConfigTarget = null;


            // A missing file gives null here, and so does a file that cannot be read, because the
            // error below is swallowed.
            if (!File.Exists(strPathSingleFile)) return null;

            try
            {
                ConfigTarget = ReadFile(strPathSingleFile);
            }
            catch (Exception ex)
            {

            }
            return ConfigTarget;
        }


        /// <summary>
        /// Effettua la comparazione fra il file di configurazione Target e quello di Backup
        /// </summary>
        /// <param name="strPathFileTarget">Percorso del file da comparare</param>
        /// <param name="strPathFileBackup">Percorso del file di backup</param>
        /// <param name="ConfigTarget">Il file da comparare in formato ConfigJsonData</param>
        /// <param name="ConfigBackup">Il file di backup in formato ConfigJsonData</param>
        /// <returns>Restituisce un oggetto vuoto nel caso in cui i path non contengano i file da comparare, altrimenti l'oggetto</returns>
        public FileConfigJsonDataCompareResults CompareConfigFiles(String strPathFileTarget, String strPathFileBackup , out ConfigJsonData ConfigTarget,out ConfigJsonData ConfigBackup)
        {
            FileConfigJsonDataCompareResults configCompareResults = new FileConfigJsonDataCompareResults();
            ConfigTarget = null;
            ConfigBackup = null;

            // Parse the found targets
            if (File.Exists(strPathFileTarget))
            {
                ConfigTarget = ReadFile(strPathFileTarget);
                if (ConfigTarget != null)
                {
                    configCompareResults.ListFileTargetDirectory.Add(ConfigTarget);
                }
            }

            // Parse the found backups 
            if (File.Exists(strPathFileBackup))
            {
                ConfigBackup = ReadFile(strPathFileBackup);
                if (ConfigBackup != null)
                {
                    configCompareResults.ListFileBackupDirectory.Add(ConfigBackup);
                }
            }

            // Effettua la comparazione
            CompareConfigFilesScanBackup(ConfigTarget, ConfigBackup);
            CompareConfigFilesScanTarget(ConfigTarget, ConfigBackup);

            return configCompareResults;
        }


        /// <summary>
        ///  Effettua la comparazione fra i file che gli giungono in input
        /// </summary>
        /// <param name="ConfigTarget">Il file di target (ossia quello in fase di comparazione) in formato ConfigJsonData</param>
        /// <param name="ConfigBkp">Il file di backup (ossia quello di riferimento) in formato ConfigJsonData</param>
        private void CompareConfigFilesScanBackup(ConfigJsonData ConfigTarget, ConfigJsonData ConfigBkp)
        {
            if (ConfigBkp == null)
                return;

            if (ConfigTarget != null)
            {
                // The two files are linked both ways so either side can reach its counterpart.
                ConfigTarget.ConfigBackupRef = ConfigBkp;
                ConfigBkp.ConfigBackupRef = ConfigTarget;

                // A different section count is flagged on both files even when the names would
                // match.
                if (ConfigTarget.Sections.Count != ConfigBkp.Sections.Count)
                {
                    ConfigTarget.ConfigBkpNumberOfSectionsIsDifferent = true;
                    ConfigBkp.ConfigBkpNumberOfSectionsIsDifferent = true;
                }
                // Check  if Config in Backup file are all in target file
                foreach (ConfigJsonSectionData SectionBkp in ConfigBkp.Sections)
                {
                    // Section and key names are matched without regard to case; the first match
                    // wins if names differ only in case.
                    var SectionTarget = ConfigTarget.Sections.FirstOrDefault(jj => jj.SectionName.ToUpper() == SectionBkp.SectionName.ToUpper());
                    if (SectionTarget != null)
                    {
                        if (SectionTarget.Keys.Count != SectionBkp.Keys.Count)
                        {
                            SectionTarget.SectionBkpNumberOfKeysIsDifferent = true;
                            ConfigTarget.ConfigBkpNumberOfKeysIsDifferent = true;
                            SectionTarget.KeysBkpNum = SectionBkp.Keys.Count;
                            // Each side stores the other side's key count.
                            SectionBkp.KeysBkpNum = SectionTarget.Keys.Count;
                        }

                        foreach (ConfigJsonKeyData KeyBkp in SectionBkp.Keys)
                        {
                            var KeyTarget = SectionTarget.Keys.FirstOrDefault(kk => kk.KeyName.ToUpper() == KeyBkp.KeyName.ToUpper());
                            if (KeyTarget != null)
                            {
                                KeyBkp.ValueBkp = KeyTarget.Value;
                                KeyTarget.ValueBkp = KeyBkp.Value;
                                KeyTarget.KeyBackupRef = KeyBkp;
                                KeyBkp.KeyBackupRef = KeyTarget;

                                // Values are compared after trimming, so leading or trailing
                                // spaces alone are not a difference.
                                if (KeyBkp.Value.Trim() != KeyTarget.Value.Trim())
                                {
                                    KeyTarget.ValueBkp = KeyBkp.Value;
                                    KeyBkp.ValueBkp = KeyTarget.Value;
                                    KeyTarget.ValueBkpIsDifferent = true;
                                    KeyBkp.ValueBkpIsDifferent = true;
                                    ConfigTarget.ConfigBkpContentIsDifferent = true;
                                    ConfigBkp.ConfigBkpContentIsDifferent = true;
                                }
                            }
                            else
                            {
                                // A backup key with no target counterpart is flagged on the backup
                                // key only.
                                KeyBkp.KeyBkpNotPresent = true;
                                ConfigTarget.ConfigBkpContentIsDifferent = true;
                                ConfigBkp.ConfigBkpContentIsDifferent = true;
                            }
                        }
                    }
                    else
                    {
                        SectionBkp.SectionBkpNotPresent = true;
                        ConfigTarget.ConfigBkpContentIsDifferent = true;
                        ConfigBkp.ConfigBkpContentIsDifferent = true;
                    }
                }
            }
        }



        /// <summary>
        ///  Effettua la comparazione fra i file che gli giungono in input
        /// </summary>
        /// <param name="ConfigTarget">Il file di target (ossia quello in fase di comparazione) in formato ConfigJsonData</param>
        /// <param name="ConfigBackup">Il file di backup (ossia quello di riferimento) in formato ConfigJsonData</param>
        private void CompareConfigFilesScanTarget(ConfigJsonData ConfigTarget, ConfigJsonData ConfigBackup)
        {
            if (ConfigTarget == null)
                return;

            // This pass only flags what is in the target but not the backup; value differences are
            // left to the backup scan.
            if (ConfigBackup != null)
            {
                // Check if Config in Targetfile file are all in backup file
                foreach (ConfigJsonSectionData sectionTarget in ConfigTarget.Sections)
                {
                    var SectionBkp = ConfigBackup.Sections.FirstOrDefault(ii => ii.SectionName.ToUpper() == sectionTarget.SectionName.ToUpper());
                    if (SectionBkp != null)
                    {
                        foreach (ConfigJsonKeyData keyTarget in sectionTarget.Keys)
                        {
                            var KeyBkp = SectionBkp.Keys.FirstOrDefault(ii => ii.KeyName.ToUpper() == keyTarget.KeyName.ToUpper());
                            if (KeyBkp != null)
                            {
                            }
                            else
                            {
                                keyTarget.KeyBkpNotPresent = true;
                                ConfigTarget.ConfigBkpContentIsDifferent = true;
                                ConfigBackup.ConfigBkpContentIsDifferent = true;
                            }
                        }
                    }
                    else
                    {
                        sectionTarget.SectionBkpNotPresent = true;
                        ConfigTarget.ConfigBkpContentIsDifferent = true;
                        ConfigBackup.ConfigBkpContentIsDifferent = true;
                        // When the whole section is missing, every key in it is flagged as missing
                        // too.
                        foreach (ConfigJsonKeyData kk in sectionTarget.Keys)
                        {
                            kk.KeyBkpNotPresent = true;
                        }
                    }

                }
            }
        }



        /// <summary>
        /// Effettua la comparazione fra i file .json trovati nei path passati per parametro usando il campo di ricerca
        /// </summary>
        /// <param name="strPathTargetDirectory">Path su cui effettuare la comparazione dei file (individua i file target)</param>
        /// <param name="strPathBackupDirectory">Path su cui effettuare la comparazione dei file (individua i file backup)</param>
        /// <returns>Restituisce un'oggetto vuoto nel caso in cui la comparazione non abbia trovato i file nei path suddetti, altrimenti l'oggetto contenente il risultato della comparazione</returns>
        public FileConfigJsonDataCompareResults Compare(String strPathTargetDirectory , String strPathBackupDirectory)
        {
            return Compare(strPathTargetDirectory, strPathBackupDirectory, "*.json");
        }

        /// <summary>
        /// Effettua la comparazione fra i file .json trovati nei path passati per parametro
        /// </summary>
        /// <param name="strPathTargetDirectory">Path su cui effettuare la comparazione dei file (individua i file target)</param>
        /// <param name="strPathBackupDirectory">Path su cui effettuare la comparazione dei file (individua i file backup)</param>
        /// <param name="strSearchPattern">Il campo di ricerca specificato </param>
        /// <returns>Restituisce un'oggetto vuoto nel caso in cui la comparazione non abbia trovato i file nei path suddetti, altrimenti l'oggetto contenente il risultato della comparazione</returns>
        public FileConfigJsonDataCompareResults Compare(String strPathTargetDirectory , String strPathBackupDirectory, String strSearchPattern)
        {
            // Built before the busy check, but a busy call returns null rather than this object.
            FileConfigJsonDataCompareResults ConfigCompareResults = new FileConfigJsonDataCompareResults();

            if (strSearchPattern == null || strSearchPattern == string.Empty)
            {
                strSearchPattern = "*.json";
            }

            // The lock is only tried, so a call made while another Compare holds it returns null
            // instead of queuing.
            if (_bInCompare || !Monitor.TryEnter(_oLockCompare))
                return null;

            try
            {
                _bInCompare = true;
                try
                {
                    // *** SCANSIONE DELLE CARTELLE  ***

                    // Analisi directory TARGET
                    if (strPathTargetDirectory != string.Empty && Directory.Exists(strPathTargetDirectory))
                    {
                        ConfigCompareResults.strTargetDirectory = strPathTargetDirectory;

                        FireConfigParserNotifyGuiEvent($"Target Dir: {strPathTargetDirectory}", FileConfiJsonParserNotifyGuiEventArgs.enumActionStatus.Normal);

                        // Restituisce l'elenco dei file da analizzare in formato ConfigJsonData
                        ConfigCompareResults.ListFileTargetDirectory = GetListOfFileConfig(strPathTargetDirectory, ref ConfigCompareResults.ListFileTargetBadConfigFormat, strSearchPattern);

                    }

                    // Analisi directory BACKUP
                    if (strPathBackupDirectory != string.Empty && Directory.Exists(strPathBackupDirectory))
                    {
                        ConfigCompareResults.strBackupDirectory = strPathBackupDirectory;

                        FireConfigParserNotifyGuiEvent($"Backup Dir: {strPathBackupDirectory}", FileConfiJsonParserNotifyGuiEventArgs.enumActionStatus.Normal);

                        // Restituisce l'elenco dei file di backup in formato ConfigJsonData
                        ConfigCompareResults.ListFileBackupDirectory = GetListOfFileConfig(strPathBackupDirectory, ref ConfigCompareResults.ListFileBackupBadConfigFormat, strSearchPattern);

                    }




                    // *** CONFRONTO PROFONDO DEI FILE  ***
                    if (ConfigCompareResults.ListFileTargetDirectory != null && ConfigCompareResults.ListFileBackupDirectory != null)
                    {
                        // Check if  ConfigFiles in Backup file are all in Target file
                        foreach (ConfigJsonData ConfigBkp in ConfigCompareResults.ListFileBackupDirectory)
                        {
                            try
                            {
                                // A pair must match on file name and on path relative to its own
                                // root, ignoring case, so equal names in different subfolders stay
                                // apart.
                                ConfigJsonData ConfigTarget = ConfigCompareResults.ListFileTargetDirectory.FirstOrDefault(ii => ii.strFileConfigName.ToUpper() == ConfigBkp.strFileConfigName.ToUpper() && ii.GetRelativePath(strPathTargetDirectory).ToUpper() == ConfigBkp.GetRelativePath(strPathBackupDirectory).ToUpper());
                                if (ConfigTarget != null)
                                {
                                    // The backup pass must run before the target pass: it sets the
                                    // refs and value differences that the target pass only adds
                                    // to.
                                    CompareConfigFilesScanBackup(ConfigTarget, ConfigBkp);
                                }
                                else
                                {
                                    ConfigBkp.ConfigBkpNotPresent = true;
                                    // A backup file with no target is cut loose from any ref set
                                    // before.
                                    ConfigBkp.ConfigBackupRef = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is reported to the GUI and the loop goes
                                // on with the next file.
                                FireConfigParserNotifyGuiEvent($"###ERROR: File Config Parser - {ex.Message}", FileConfiJsonParserNotifyGuiEventArgs.enumActionStatus.Error);
                            }
                        }

                        // Check if  ConfigFiles in Target file are all in Backup file
                        foreach (ConfigJsonData ConfigTarget in ConfigCompareResults.ListFileTargetDirectory)
                        {
                            try
                            {
                                ConfigJsonData ConfigBkp = ConfigCompareResults.ListFileBackupDirectory.FirstOrDefault(ii => ii.strFileConfigName.ToUpper() == ConfigTarget.strFileConfigName.ToUpper() && ii.GetRelativePath(strPathBackupDirectory).ToUpper() == ConfigTarget.GetRelativePath(strPathTargetDirectory).ToUpper());
                                if (ConfigBkp != null)
                                {
                                    CompareConfigFilesScanTarget(ConfigTarget, ConfigBkp);
                                }
                                else
                                {
                                    // A target file with no backup has every section and key
                                    // flagged as missing.
                                    ConfigTarget.ConfigBkpNotPresent = true;
                                    ConfigTarget.ConfigBackupRef = null;
                                    foreach (ConfigJsonSectionData section in ConfigTarget.Sections)
                                    {
                                        section.SectionBkpNotPresent = true;
                                        foreach (ConfigJsonKeyData key in section.Keys)
                                        {
                                            key.KeyBkpNotPresent = true;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                FireConfigParserNotifyGuiEvent($"###ERROR: File Config Parser - {ex.Message}", FileConfiJsonParserNotifyGuiEventArgs.enumActionStatus.Error);
                            }
                        }
                    }


                    // *** ASSEGNO DELLA ref BACKUP SUI FILE CONFIG  ***
                    ConfigCompareResults.ListFileOnlyInBackupDirectory = new List<ConfigJsonData>();

                    // Get all ConfigFiles File not present in Backup scansion
                    if (ConfigCompareResults.ListFileBackupDirectory != null)
                    {
                        foreach (ConfigJsonData ConfigFile in ConfigCompareResults.ListFileBackupDirectory)
                        {
                            if (ConfigFile.ConfigBkpNotPresent) ConfigCompareResults.ListFileOnlyInBackupDirectory.Add(ConfigFile);
                        }
                    }

                }
                finally
                {
                    // Cleared in finally so an exception does not leave every later Compare call
                    // returning null.
                    _bInCompare = false;
                }

                return ConfigCompareResults;
            }
            finally
            {
                Monitor.Exit(_oLockCompare);
            }

        }

       
    }
}
