/*
 * Fetches attribute textures by name. It first reads a PNG cached under the persistent data path.
 * Otherwise it downloads the PNG from a remote bucket and writes it to that cache, so later calls
 * load from disk.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class AttributeTextureLoader
{
    private const string AWSBucket = "https://assets.example/attributes";

    private static string RootDirectoryPath {
        get => Application.persistentDataPath + "/Attributes";
    }

    public static async Task<Texture2D> GetTexture(string name) {
        var tex = LoadFile(name);
        // A cached file returns immediately without any network request.
        if (tex != null) return tex;
        
        try {
            var request = UnityWebRequestTexture.GetTexture($"{AWSBucket}/{name}.png");
            await request.SendWebRequest();
            tex = DownloadHandlerTexture.GetContent(request);
            SaveFile(name, tex.EncodeToPNG());
        }
        catch (Exception ex) {
            // Any exception during the download, decode or save is logged, and tex keeps whatever
            // value it already had, which is null if nothing was decoded.
            Debug.LogError($"Error downloading file: {name}. \n{ex}");
        }
        
        return tex;
    }
    
    private static void SaveFile(string name, byte[] bytes) {
        Directory.CreateDirectory(RootDirectoryPath);
        File.WriteAllBytes(RootDirectoryPath + $"/{name}.png", bytes);
    }
    
    private static Texture2D LoadFile(string name) {
        var path = RootDirectoryPath + $"/{name}.png";

        if (File.Exists(path)) {
            var bytes = File.ReadAllBytes(path);
            // The 256x256 size is only initial, because LoadImage resizes the texture to the PNG's
            // own dimensions.
            var tex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
            tex.LoadImage(bytes);
            return tex;
        }

        return null;
    }
}
