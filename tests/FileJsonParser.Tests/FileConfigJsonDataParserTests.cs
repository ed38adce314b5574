/*
 * Each test writes JSON files under its own temporary root through Write, runs one parser entry
 * point (ReadFile, Compare, Analyze, AnalyzeSingleFile, CompareConfigFiles or the copy step on the
 * results) and checks the section and key model and its backup flags. xUnit builds a new class
 * instance for each test, so every test gets a fresh root and parser, and Dispose removes that
 * root afterwards. CompareFolders builds one shared target and backup layout for three tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using Xunit;

namespace Elvovia.Setup.ClassLibraries.FileJsonParser.Tests
{
    public class FileConfigJsonDataParserTests : IDisposable
    {
        /// <summary>
        /// The Guid without dashes makes the root unique per instance, so tests never see each
        /// other's files; nothing exists on disk until Write runs.
        /// </summary>
        private readonly string _strRoot = Path.Combine(Path.GetTempPath(), "FileJsonParserTests_" + Guid.NewGuid().ToString("N"));
        private readonly FileConfigJsonDataParser _parser = new FileConfigJsonDataParser();

        public void Dispose()
        {
            // The existence check covers tests that never wrote a file, and the recursive delete
            // removes nested folders such as t/sub.
            if (Directory.Exists(_strRoot)) Directory.Delete(_strRoot, true);
        }

        private string Write(string strRelativePath, string strJson)
        {
            string strPath = Path.Combine(_strRoot, strRelativePath);
            // Parent folders are created first so nested paths like t/sub/s.json can be written in
            // one call.
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllText(strPath, strJson);
            return strPath;
        }

        private static ConfigJsonKeyData Key(ConfigJsonData config, string strKeyName)
        {
            // Single fails on zero or several matches, so each lookup also asserts that the key
            // name occurs once across all sections.
            return config.Sections.SelectMany(ss => ss.Keys).Single(kk => kk.KeyName == strKeyName);
        }

        // Target: t/app.json, t/sub/s.json, t/only.json, t/bad.json; backup: b/app.json, b/sub/s.json, b/s.json
        private FileConfigJsonDataCompareResults CompareFolders()
        {
            Write("t/app.json", "{ \"Server\": { \"Host\": \"a\", \"Port\": 5000 }, \"Name\": \"x\", \"Extra\": 1 }");
            Write("b/app.json", "{ \"Server\": { \"Host\": \"a\", \"Port\": 6000 }, \"Name\": \"x\" }");
            Write("t/sub/s.json", "{ \"S\": { \"A\": 1, \"B\": true } }");
            Write("b/sub/s.json", "{ \"S\": { \"A\": 2 } }");
            Write("b/s.json", "{ \"A\": 3 }");
            Write("t/only.json", "{ \"C\": 1 }");
            Write("t/bad.json", "not json");
            // Only the backup path gets a trailing separator, so the pairing assertions also cover
            // that form of folder path.
            return _parser.Compare(Path.Combine(_strRoot, "t"), Path.Combine(_strRoot, "b") + Path.DirectorySeparatorChar);
        }

        [Fact]
        public void ReadFile_MakesSectionsAndKeysByJsonPath()
        {
            string strPath = Write("a.json", "{ \"A\": { \"B\": { \"C\": \"v\" }, \"L\": [ 1, 2 ] }, \"D\": true, \"E\": [], \"F\": \"x[1]\" }");

            ConfigJsonData config = _parser.ReadFile(strPath);

            // Sections are the top-level properties in document order; nested objects and arrays
            // become keys named by path, so "A" yields A.B.C, A.L[0] and A.L[1].
            Assert.Equal(new[] { "A", "D", "E", "F" }, config.Sections.Select(ss => ss.SectionName));
            Assert.Equal(new[] { "A.B.C", "A.L[0]", "A.L[1]" }, config.Sections.GetSectionData("A").Keys.Select(kk => kk.KeyName));
            Assert.Equal("v", Key(config, "A.B.C").Value);
            Assert.Equal("2", Key(config, "A.L[1]").Value);
            // A JSON true is stored as the .NET text "True".
            Assert.Equal("True", Key(config, "D").Value);
            // An empty array still gets one key, E[0], with an empty value.
            Assert.Equal("", Key(config, "E[0]").Value);
            // Brackets inside a string value stay text and are not read as an index.
            Assert.Equal("x[1]", Key(config, "F").Value);
            // strFileConfigName holds the bare file name without its folder.
            Assert.Equal("a.json", config.strFileConfigName);
            Assert.Same(config.Sections.GetSectionData("A"), Key(config, "A.B.C").SectionRef);
        }

        [Fact]
        public void ReadFile_ErrorPaths()
        {
            // An empty path raises ArgumentException, while missing or malformed files raise
            // ConfigJsonParsingException.
            Assert.Throws<ArgumentException>(() => _parser.ReadFile(string.Empty));
            Assert.Throws<ConfigJsonParsingException>(() => _parser.ReadFile(Path.Combine(_strRoot, "missing.json")));
            Assert.Throws<ConfigJsonParsingException>(() => _parser.ReadFile(Write("bad.json", "not json")));
            using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("[ 1, 2 ]"))))
            {
                // A top-level array makes ReadData return null rather than throw.
                Assert.Null(_parser.ReadData(reader));
            }
        }

        [Fact]
        public void AddKey_SamePathKeepsOneKeyWithTheNewValue()
        {
            var keys = new ConfigJsonKeyDataCollection();
            keys.AddKey("A", "a", null, null);
            // A second AddKey with the same path replaces the value, so the collection keeps at
            // most one key per path.
            keys.AddKey("A", "a|b", null, null);

            Assert.Equal("a|b", keys.Single().Value);
        }

        [Fact]
        public void Compare_PairsFilesByNameAndSubfolderAndFlagsDifferences()
        {
            FileConfigJsonDataCompareResults results = CompareFolders();

            ConfigJsonData app = results.ListFileTargetDirectory.Single(ff => ff.strFileConfigName == "app.json");
            // Port is 5000 against 6000 while Host matches, and Extra exists only in the target,
            // so the section count (3 against 2) differs too.
            Assert.True(app.ConfigBkpContentIsDifferent);
            Assert.True(app.ConfigBkpNumberOfSectionsIsDifferent);
            Assert.True(Key(app, "Server.Port").ValueBkpIsDifferent);
            Assert.Equal("6000", Key(app, "Server.Port").ValueBkp);
            Assert.False(Key(app, "Server.Host").ValueBkpIsDifferent);
            // The missing backup is flagged both on the Extra section and on its key.
            Assert.True(app.Sections.GetSectionData("Extra").SectionBkpNotPresent);
            Assert.True(Key(app, "Extra").KeyBkpNotPresent);

            ConfigJsonData sub = results.ListFileTargetDirectory.Single(ff => ff.strFileConfigName == "s.json");
            // t/sub/s.json pairs with b/sub/s.json rather than b/s.json, so matching uses the
            // subfolder as well as the file name.
            Assert.Equal("2", Key(sub, "S.A").ValueBkp);
            Assert.True(Key(sub, "S.B").KeyBkpNotPresent);
            // S holds A and B in the target but only A in the backup, so the key count differs.
            Assert.True(sub.ConfigBkpNumberOfKeysIsDifferent);

            Assert.Equal("s.json", results.ListFileOnlyInBackupDirectory.Single().strFileConfigName);
            Assert.True(results.ListFileTargetDirectory.Single(ff => ff.strFileConfigName == "only.json").ConfigBkpNotPresent);
            // b/s.json has no root-level counterpart, only.json has no backup, and bad.json is
            // listed by path rather than parsed.
            Assert.EndsWith("bad.json", results.ListFileTargetBadConfigFormat.Single());

            // The pattern filters both folders, leaving one app.json on each side.
            FileConfigJsonDataCompareResults appOnly = _parser.Compare(Path.Combine(_strRoot, "t"), Path.Combine(_strRoot, "b"), "app*.json");
            Assert.Equal("app.json", appOnly.ListFileTargetDirectory.Single().strFileConfigName);
            Assert.Single(appOnly.ListFileBackupDirectory);
        }

        [Fact]
        public void Analyze_FlagsEveryFileAsWithoutBackup()
        {
            Write("t/a.json", "{ \"A\": { \"B\": 1 } }");
            Write("t/sub/b.json", "{ \"C\": 2 }");

            // Analyze takes only a target folder, searches subfolders too and treats every file,
            // section and key as having no backup.
            FileConfigJsonDataCompareResults results = _parser.Analyze(Path.Combine(_strRoot, "t"));

            Assert.Equal(2, results.ListFileTargetDirectory.Count);
            Assert.All(results.ListFileTargetDirectory, ff => Assert.True(ff.ConfigBkpNotPresent));
            Assert.True(Key(results.ListFileTargetDirectory.Single(ff => ff.strFileConfigName == "a.json"), "A.B").KeyBkpNotPresent);
            Assert.Empty(results.ListFileOnlyInBackupDirectory);
        }

        [Fact]
        public void AnalyzeSingleFile_ReturnsTheFileOrNull()
        {
            string strPath = Write("a.json", "{ \"A\": 1 }");

            Assert.Equal("1", Key(_parser.AnalyzeSingleFile(strPath), "A").Value);
            Assert.Null(_parser.AnalyzeSingleFile(Path.Combine(_strRoot, "missing.json")));
            // Unlike ReadFile, AnalyzeSingleFile returns null for a missing or malformed file.
            Assert.Null(_parser.AnalyzeSingleFile(Write("bad.json", "not json")));
        }

        [Fact]
        public void CompareConfigFiles_LinksAndFlagsBothFiles()
        {
            string strTarget = Write("t.json", "{ \"A\": \"x\", \"B\": 1 }");
            string strBackup = Write("b.json", "{ \"A\": \" y \" }");

            ConfigJsonData target, backup;
            FileConfigJsonDataCompareResults results = _parser.CompareConfigFiles(strTarget, strBackup, out target, out backup);

            Assert.Same(backup, target.ConfigBackupRef);
            // The file links point both ways, while the key link points from the target key to the
            // backup key.
            Assert.Same(target, backup.ConfigBackupRef);
            Assert.Same(Key(backup, "A"), Key(target, "A").KeyBackupRef);
            // " y " still differs from "x" after its spaces are set aside.
            Assert.True(Key(target, "A").ValueBkpIsDifferent);
            // B exists only in the target, so its section is reached through SectionRef and
            // flagged.
            Assert.True(Key(target, "B").SectionRef.SectionBkpNotPresent);
            Assert.True(target.ConfigBkpContentIsDifferent);
            Assert.Single(results.ListFileTargetDirectory);
            Assert.Single(results.ListFileBackupDirectory);
        }

        [Fact]
        public void CompareConfigFiles_ValuesDifferingOnlyInSpacesAreEqual()
        {
            string strTarget = Write("t.json", "{ \"A\": \"x\" }");
            string strBackup = Write("b.json", "{ \"A\": \" x \" }");

            ConfigJsonData target, backup;
            _parser.CompareConfigFiles(strTarget, strBackup, out target, out backup);

            // " x " and "x" count as equal, so surrounding spaces are not a difference.
            Assert.False(Key(target, "A").ValueBkpIsDifferent);
            Assert.False(target.ConfigBkpContentIsDifferent);
        }

        [Fact]
        public void CopyBackupDirDataToTargetDirData_WritesBackupValuesAndLogs()
        {
            FileConfigJsonDataCompareResults results = CompareFolders();
            var ListLog = new List<string>();
            results.NotifyLogEvent += (sender, a) => ListLog.Add(a.LogMessage);

            // Only differing keys are written: Port becomes 6000 and S.A becomes 2, while Extra,
            // absent from the backup, stays as it was.
            Assert.True(results.CopyBackupDirDataToTargetDirData());

            string strApp = File.ReadAllText(Path.Combine(_strRoot, "t", "app.json"));
            Assert.Contains("\"Port\": 6000", strApp);
            Assert.Contains("\"Extra\": 1", strApp);
            Assert.Contains("\"A\": 2", File.ReadAllText(Path.Combine(_strRoot, "t", "sub", "s.json")));
            // The modified list follows the files and keys as written, app.json first, then
            // sub/s.json.
            Assert.Equal(new[] { "Server.Port", "S.A" }, results.ListKeyTargetModifiedWithCopyBackupDirDataToTargetDirData.Select(kk => kk.KeyName));
            Assert.Contains(ListLog, ll => ll.Contains("Key: Server.Port Backup value: 6000 Target value: 5000"));
            // Each modified key reaches its target file's full path through
            // SectionRef.FileConfigRef.
            Assert.Equal(Path.Combine(_strRoot, "t", "app.json"), results.ListKeyTargetModifiedWithCopyBackupDirDataToTargetDirData[0].SectionRef.FileConfigRef.strFileConfigFullPath);

            // A fresh compare after the copy finds no differing value, so the files on disk were
            // really rewritten.
            Assert.DoesNotContain(_parser.Compare(Path.Combine(_strRoot, "t"), Path.Combine(_strRoot, "b")).ListFileTargetDirectory.SelectMany(ff => ff.Sections).SelectMany(ss => ss.Keys), kk => kk.ValueBkpIsDifferent);
        }

        [Fact]
        public void GetStringInfo_ReportsFoldersAndCounts()
        {
            FileConfigJsonDataCompareResults results = CompareFolders();

            string strInfo = results.GetStringInfo();

            Assert.Contains("Target Config Directory: " + Path.Combine(_strRoot, "t"), strInfo);
            // The target holds four files, and bad.json is counted apart, which leaves 3 valid
            // config files.
            Assert.Contains("Target Directory Number of Config Files: 3", strInfo);
            Assert.Contains("Target Directory Number of Bad Format Config Files: 1", strInfo);
            // The backup count of 3 covers app.json, sub/s.json and the root s.json.
            Assert.Contains("Backup Directory Number of Config Files: 3", strInfo);
            Assert.Contains("Backup Directory Number of Bad Format Config Files: 0", strInfo);
        }
    }
}
