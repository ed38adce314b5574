using System;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

// Compares a target folder with a backup folder, then writes the backup values into the target files.
if (args.Length != 2)
{
    Console.WriteLine("Usage: CompareConfigFolders <target folder> <backup folder>");
    return 1;
}

FileConfigJsonDataParser parser = new FileConfigJsonDataParser();
parser.NotifyGuiEvent += (sender, a) => Console.WriteLine($"[{a.enStatus}] {a.StatusMessage}");

FileConfigJsonDataCompareResults results = parser.Compare(args[0], args[1]);
results.NotifyLogEvent += (sender, a) => Console.WriteLine($"[Log] {a.LogMessage}");
Console.Write(results.GetStringInfo());

bool bResult = results.CopyBackupDirDataToTargetDirData();
Console.WriteLine($"Copy result: {bResult}, keys written: {results.ListKeyTargetModifiedWithCopyBackupDirDataToTargetDirData.Count}");
return 0;
