using System;
using System.Collections;
using Torvono.Stage;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and stays across scene loads; the static members are the game's shared
/// entry points to its managers, save and popups.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public static SaveData Data { get; private set; }

    public static ConnectionManager Connection => Instance.connectionManager;
    public static AudioManager Audio => Instance.audioManager;
    public static UICommon CommonUI => UICommon.Instance;
    public static LocalizationManager Localization => LocalizationManager.Instance;
    public static RoomManager RoomManager => Instance.roomManager;
    public static DailyQuestsManager DailyQuestsManager => Instance.dailyQuestsManager;
    public static NotificationRegistry NotificationRegistry => NotificationRegistry.Instance;
    public static Database Database => Database.Instance;

    public static bool IsProductionEnvironment => Instance.connectionProfile.ProductionEnvironment;

    /// <summary>
    /// An alpha build carries "alpha" in the profile's version suffix.
    /// </summary>
    public static bool IsAlphaRelease => !string.IsNullOrEmpty(Instance.connectionProfile.extra) && Instance.connectionProfile.extra.ToLower().Contains("alpha");

    public ConnectionProfile connectionProfile;
    public FileManager fileManager;
    public ConnectionManager connectionManager;
    public AudioManager audioManager;
    public RoomManager roomManager;
    public DailyQuestsManager dailyQuestsManager;
    public GameObject loadingScreen;

    public SceneLoading sceneLoading = new SceneLoading();

    /// <summary>
    /// Sent by the server with the profile once connected.
    /// </summary>
    public ProfileConfig Config => CrossSceneData.profileContract != null ? CrossSceneData.profileContract.config : null;

    public bool UserIsInLobby { get; private set; }

    [Serializable]
    public class SceneLoading
    {
        public bool isLoading;
        public float progress;

        public string ActiveScene()
        {
            return SceneManager.GetActiveScene().name;
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (Instance == this)
        {
            StartCoroutine(StartGame());
        }
    }

    /// <summary>
    /// Database and balance files, localization, the save, audio settings, the connection, then
    /// the lobby; each step waits for the one before. The lobby is loaded anew, on the first start
    /// too, so that its objects are enabled after the managers have started (AudioAmbienceEvent).
    /// </summary>
    private IEnumerator StartGame()
    {
        loadingScreen.SetActive(true);

        fileManager.Init(connectionProfile.GetBucketByServer(connectionProfile.DefaultServer));
        yield return new WaitUntil(() => fileManager.IsDone);

        LocalizationManager.Instance.ChangeLanguage(LocalizationManager.Language);

        Data = SaveManager.Load();
        SaveManager.Save(Data);
        dailyQuestsManager.Initialize();
        dailyQuestsManager.OnDailyLogin();

        AudioManager.ResetSoundLevels();

        bool connected = false;
        bool failed = false;
        Connection.Connect(connectionProfile.DefaultServer, () => connected = true, error => failed = true);
        yield return new WaitUntil(() => connected || failed);

        if (failed)
        {
            AddSystemMessage("Failed to connect!", SystemMessages.MessageType.error);
            yield break;
        }

        // Once connected, the game plays on the data the server object made (offline, the save).
        Data = CrossSceneData.tempSaveData;
        LoadScene("Main", () => PopupOpen<ControllerEarlyAccess>());
    }

    private void EnterLobby()
    {
        UserIsInLobby = true;
        roomManager.EnterLobby();
        UIMain.Instance.Init();
        Audio.PlayBackgroundMusic(BackgroundMusicType.Lobby);
    }

    public string OnGetUserDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Back to the loading screen: the popups close, the connection is dropped and the game starts
    /// again.
    /// </summary>
    public void ForceLoadingScreen()
    {
        PopupCloseAll();
        UserIsInLobby = false;
        roomManager.LeaveLobby();
        Connection.Disconnect();

        // The next Connect builds a new server object; the old one goes with its lobby.
        foreach (Transform server in Connection.transform)
        {
            Destroy(server.gameObject);
        }

        StartCoroutine(StartGame());
    }

    public static T PopupOpen<T>(PopupController previous = null, bool keepPreviousOpen = false)
    {
        return CommonUI.Popups.Open<T>(previous, keepPreviousOpen);
    }

    public static void PopupCloseAll()
    {
        CommonUI.Popups.CloseAll();
    }

    public static void PopupBack(PopupController from)
    {
        CommonUI.Popups.GoBack(from);
    }

    public static void AddSystemMessage(string message, SystemMessages.MessageType type = SystemMessages.MessageType.info)
    {
        CommonUI.SystemMessages.AddMessage(message, type);
    }

    public static void LoadScene(string scene, Action onLoaded = null, bool showLoadingScreen = true, float extraDelay = 0f)
    {
        Instance.StartCoroutine(Instance.LoadSceneRoutine(scene, onLoaded, showLoadingScreen, extraDelay));
    }

    private IEnumerator LoadSceneRoutine(string scene, Action onLoaded, bool showLoadingScreen, float extraDelay)
    {
        sceneLoading.isLoading = true;
        sceneLoading.progress = 0;

        if (showLoadingScreen)
        {
            loadingScreen.SetActive(true);
        }

        if (UserIsInLobby)
        {
            UserIsInLobby = false;
            roomManager.LeaveLobby();
        }

        if (extraDelay > 0)
        {
            yield return new WaitForSecondsRealtime(extraDelay);
        }

        AsyncOperation operation = SceneManager.LoadSceneAsync(scene);

        while (!operation.isDone)
        {
            sceneLoading.progress = operation.progress;
            yield return null;
        }

        sceneLoading.progress = 1;
        sceneLoading.isLoading = false;

        if (scene == "Main")
        {
            EnterLobby();
        }

        onLoaded?.Invoke();

        loadingScreen.SetActive(false);
    }
}
