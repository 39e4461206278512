/*
 * Asset holding the build version numbers, social and legal links, and the server and file-bucket
 * settings. SetDefaultServer switches the server and both environment flags together, unless
 * IgnorePipelineModifications blocks it. The version getters format the stored numbers for builds
 * and for the backend.
 */
using Torvono;
using static Torvono.ICombatServer;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "ConnectionProfile", menuName = "Scriptable objects/ConnectionProfile", order = 1)]
public class ConnectionProfile: ScriptableObject
{
    #region Major
    public int major;
    public int minor;
    public int revision;
    #endregion

    #region Build
    public int package;
    public string extra;

    /// <summary>
    /// When true, SetDefaultServer returns without changing any server setting.
    /// </summary>
    [SerializeField]
    private bool IgnorePipelineModifications;
    #endregion

    #region Social - Hardcodes
    public string twitterUrl;
    public string discoordUrl;
    public string privacyPolicy;
    public string termsAndServices;
    public string arcadeWebsiteUrl;
    public string arcadeTwitterUrl;
    public string arcadeDiscordUrl;
    #endregion

    #region Server select
    [field: SerializeField]
    public bool SkipNftRequirementLocally { get; private set; }

    [field: SerializeField]
    public bool ProductionEnvironment { get; private set; }

    [field: SerializeField]
    public bool UseManualServerSelect { get; private set; }

    [field: SerializeField]
    public CombatServerEnum DefaultServer { get; private set; }

    public string stageFileBucket = "https://stage-files.example";
    public string prodFileBucket = "https://files.example";

    public void SetDefaultServer(CombatServerEnum newTarget)
    {
        //dev team specific backup measure, they dont need to know the default server has changed
        if (IgnorePipelineModifications)
        {
            return;
        }

        // Prod turns manual selection off and marks production; any other server does the reverse,
        // so after this call the two flags are always opposite.
        DefaultServer = newTarget;
        if (newTarget == CombatServerEnum.Prod)
        {
            UseManualServerSelect = false;
            ProductionEnvironment = true;
        }
        else
        {
            UseManualServerSelect = true;
            ProductionEnvironment = false;
   
        }
    }
    public string GetBucketByServer(CombatServerEnum server) {
        if (server == CombatServerEnum.Prod)
        {
            return prodFileBucket;
        }
        // Every server other than Prod gets the stage bucket.
        return stageFileBucket;
    }
    #endregion

    public string GetVersionForBuilds()
    {
        return string.Format("{0}.{1}.{2}", major, minor, revision);
    }

    public string GetVersionForBackend()
    {
        return string.Format("{0}.{1}.{2}.{3}", major, minor, revision, package);
    }

    public int GetPackageForBuilds()
    {
        return package;
    }

    /// <summary>
    /// package is only ever increased here, on this asset instance.
    /// </summary>
    public void IncreasePackageIndex()
    {
        package++;
    }
}
