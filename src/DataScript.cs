/*
 * Static store for local settings and session state. Values go to PlayerPrefs under the Keys enum
 * names, and the game settings are kept as one JSON string under SETTINGS. The static constructor
 * runs on first use of the class. It subscribes to messenger events that fill in the user id, the
 * banned flag and the client settings, writes default settings if none are stored, then applies
 * the stored sound flag to the global AudioListener volume. Every Save method flushes PlayerPrefs
 * straight away.
 */
using UnityEngine;

public class DataScript {

    public enum Keys {
        SETTINGS, SMILE_GROUP_ID, IP, UDID
    }

    public const string EMPTY_STRING = "";
    /// <summary>
    /// Holds whatever the last CLIENT_SETTINGS message carried, and stays null until one arrives.
    /// </summary>
    private static ClientSettings currentClientSettings;
    public static bool IsUserBanned { get; private set; }
    public static int userId { get; private set; }
    public static bool firstLobbyLoad  { get; private set; }

    static DataScript() {
        // These listeners are added in the static constructor, so no event is received until some
        // code first touches DataScript.
        Messenger<ClientSettings>.AddListener(USER_COMMAND.CLIENT_SETTINGS, ClientSettings);
        Messenger<UserBannedResponse>.AddListener(USER_COMMAND.USER_BANNED, UserBanned);
        Messenger.AddListener(USER_COMMAND.LOGIN_SUCCESS, StaticPopupView.createInstances);
        Messenger<int>.AddListener(USER_COMMAND.GET_ID, SetId);

        string jsonData = GetString(DataScript.Keys.SETTINGS);
        // GetString returns string.Empty when SETTINGS is absent, so defaults are written only
        // when nothing is stored yet.
        if (jsonData.Equals(string.Empty)) {
            InitData();
        }
        // This runs at every start. A stored soundEnabled of false sets AudioListener.volume to 0
        // and so mutes all audio globally.
        UpdateSettings();
    }

    private static void SetId(int id) {
        userId = id;
    }

    public static void LobbyLoaded() {
        // firstLobbyLoad becomes true only through SetFirstLobbyLoad. The next LobbyLoaded call
        // clears it, so UsersBuffer.OnFirstTimeLobbyLoaded fires once per SetFirstLobbyLoad.
        if (firstLobbyLoad) {
            firstLobbyLoad = false;
            UsersBuffer.OnFirstTimeLobbyLoaded();
        }
    }

    private static void ClientSettings(ClientSettings settings) {
        currentClientSettings = settings;
    }

    public static ClientSettings GetCurrentClientSettings() {
        return currentClientSettings;
    }

    private static void UserBanned(UserBannedResponse response) {
        IsUserBanned = response.IsBanned();
    }

    private static void UpdateSettings() {
        GameSettingsData gameSettings = GetGameSettings();
        // Volume is either 1 or 0; no partial level is kept.
        AudioListener.volume = gameSettings.soundEnabled ? 1 : 0;
    }

    private static void InitData() {
        string jsonData = GetString(DataScript.Keys.SETTINGS);
        GameSettingsData gameSettings = JsonHelper.ToObject<GameSettingsData>(jsonData);

        if (jsonData.Equals(string.Empty) || gameSettings == null) {
            gameSettings = new GameSettingsData();
            jsonData = JsonHelper.ToJson(gameSettings);
            SaveString(DataScript.Keys.SETTINGS, jsonData);
            Debug.Log("DataScript >> Awake: New Data saved");
        } else {
            Debug.Log("DataScript >> Awake: Data available");
        }
    }

    public static void SaveInt(DataScript.Keys key, int value) {
        PlayerPrefs.SetInt(key.ToString(), value);
        SaveData();
    }

    /// <summary>
    /// Integer keys are stored under their decimal text, so key 5 becomes the PlayerPrefs key "5".
    /// These keys are separate from the enum-name keys.
    /// </summary>
    public static void SaveInt(int key, int value) {
        PlayerPrefs.SetInt(key.ToString(), value);
        SaveData();
    }

    public static void SaveFloat(DataScript.Keys key, float value) {
        PlayerPrefs.SetFloat(key.ToString(), value);
        SaveData();
    }

    public static void SaveString(DataScript.Keys key, string value) {
        PlayerPrefs.SetString(key.ToString(), value);
        SaveData();
    }

    public static int GetInt(DataScript.Keys key) { // -1 если ключ не существует
        return PlayerPrefs.GetInt(key.ToString(), -1);
    }

    public static float GetFloat(DataScript.Keys key) { // -1 если ключ не существует
        return PlayerPrefs.GetFloat(key.ToString(), -1);
    }

    public static string GetString(DataScript.Keys key) { // пустая строка если ключ не существует
        return PlayerPrefs.GetString(key.ToString(), string.Empty);
    }

    private static void SaveData() {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads SETTINGS and parses it again on every call; nothing is cached.
    /// </summary>
    public static GameSettingsData GetGameSettings() {
        string jsonData = GetString(DataScript.Keys.SETTINGS);
        GameSettingsData gameSettings = JsonHelper.ToObject<GameSettingsData>(jsonData);
        return gameSettings;
    }

    public static void SaveGameSettings(
        bool soundEnabled,
        bool notificationsEnabled,
        bool suitOrderSuit,
        bool trumpsOnRight,
        bool helpForIdiotEnabled) {

        // All five flags are written together and replace the whole stored JSON. The AudioListener
        // volume set by UpdateSettings is not changed by this call.
        GameSettingsData gameSettings = new GameSettingsData(
            soundEnabled,
            notificationsEnabled,
            suitOrderSuit,
            trumpsOnRight,
            helpForIdiotEnabled);
        string jsonData = JsonUtility.ToJson(gameSettings);
        DataScript.SaveString(DataScript.Keys.SETTINGS, jsonData);
    }

    public static void SetFirstLobbyLoad() {
        firstLobbyLoad = true;
    }
}
