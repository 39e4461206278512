using System;
using System.IO;
using System.Threading.Tasks;

/// <summary>
/// Fetches the balance files (creatures, types, abilities, localization) from the file bucket
/// into FileManager.RootDirectory. The bucket is a folder on this machine, given as a file URL
/// or as a path relative to the game's folder.
/// </summary>
public static class LogicFileDownloader
{
    public const string LocalizationDirectory = "localization";

    private static readonly string[] Directories =
    {
        FileManager.ZeesDirectory, FileManager.TypesDirectory, FileManager.AbilitiesDirectory, LocalizationDirectory
    };

    public static Task Init(string url)
    {
        string bucket = new Uri(new Uri(AppContext.BaseDirectory), url).LocalPath;

        foreach (string directory in Directories)
        {
            string target = Path.Combine(FileManager.RootDirectory, directory);
            Directory.CreateDirectory(target);

            foreach (string file in Directory.GetFiles(Path.Combine(bucket, directory), "*.json"))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
        }

        return Task.CompletedTask;
    }
}
