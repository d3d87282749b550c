/*
 * Collects a visitor registration form, checks it, and stores each record twice: as JSON files in
 * a local Data folder, and in a Firebase Realtime Database under a subtree keyed by the machine's
 * id. Start sets the singleton and begins Firebase setup without waiting for it. It then attaches
 * the input filters, makes sure the folder exists and loads the three local stores into memory.
 * Each later offline save changes those in-memory collections and rewrites the whole file. A
 * registration that passes the checks counts a play and shows the start panel for two seconds.
 * Later game results add to per-date status counters and stamp the result onto the visitor's
 * entry. Online paths need reference and userId to be set first; offline paths need the loaded
 * collections and userIdOffline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Database;
using Firebase.Extensions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

public class FireBaseManager : MonoBehaviour
{
    /// <summary>
    /// Static access point for other scripts, assigned in Start, so it reads null until this
    /// component's Start has run.
    /// </summary>
    public static FireBaseManager instance;

    //Input Feild
    public InputField playerName, city, age, mobileNumber;

    //buttons

    public Button cancelButton, confirmButton;

    /// <summary>
    /// Index 0 is the male button and index 1 the female button, as SetGender and ResetForm use
    /// them.
    /// </summary>
    public Button[] genderButtons;

    /// <summary>
    /// The record built by the most recent save; each online or offline save replaces it.
    /// </summary>
    private PlayerData _playerData;

    //url
    string url = "https://YOUR_FIREBASE_DATABASE_URL/";
    /// <summary>
    /// Root of the configured database. It stays null until the dependency check in
    /// InitializeFirebase succeeds.
    /// </summary>
    DatabaseReference reference;

    /// <summary>
    /// Captured once when the component is created, so a session that runs past midnight keeps
    /// filing users and offline counts under the starting day.
    /// </summary>
    string date = DateTime.Today.ToString("MM-dd-yyyy");

    //Firebaseready
    bool isFirebaseReady = false;

    //GameStartObj
    public GameObject gameStart, aggrementBtn;

    //Gender
    public string gender = "Male";
    public Sprite maleSelectedSprite, maleDefaultSprite, femaleSelectedSprite, femaleDefaultSprite;

    /// <summary>
    /// Push key of the last online registration; UpdateUserResultOnline and GameResultUpdateOnline
    /// write the result under it.
    /// </summary>
    public string userId;
    /// <summary>
    /// Unix time in milliseconds at the last offline save, used as the visitor's key in the local
    /// user store.
    /// </summary>
    public string userIdOffline;

    /// <summary>
    /// Set by DisableAgrrementButton and cleared by ResetForm; both save paths return early while
    /// it is false.
    /// </summary>
    public bool isAgreed = false;

    /// <summary>
    /// InitDataOffline must finish before any save, because the offline methods dereference
    /// userData, gameData and resultData without null checks.
    /// </summary>
    private void Start()
    {
        instance = this;
        // The dependency check completes later, so a save made right after startup can still find
        // reference null.
        InitializeFirebase();

        RestrictToNumbers(age);
        RestrictToNumbers(mobileNumber);
        RestrictToAlphabets(playerName);
        RestrictToAlphabets(city);

        // InitDataOffline builds its file paths inside this folder, so it has to exist before any
        // offline write.
        string folderPath = Path.Combine(Application.dataPath, "Data");

        // Check if the folder exists, if not, create it
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
            Debug.Log("Folder created at: " + folderPath);
        }
        else
        {
            Debug.Log("Folder already exists at: " + folderPath);
        }
        InitDataOffline();
    }

    #region OfflineDataMenegement

    string filePathUserData;
    string filePathGameData;
    string filePathResultData;

    /// <summary>
    /// Each file name is prefixed with the MachineId preference, or "default" when none is stored.
    /// For an id of M1 the user store is Data/M1_UserData.json.
    /// </summary>
    public void InitDataOffline()
    {
        string machineId = PlayerPrefs.GetString("MachineId", "default");
        filePathUserData = Application.dataPath + "/Data/" + machineId + "_UserData.json";
        filePathGameData = Application.dataPath + "/Data/" + machineId + "_GameData.json";
        filePathResultData = Application.dataPath + "/Data/" + machineId + "_GiftsData.json";
        initUserData();
        initGameData();
        initResultData();
    }

    [System.Serializable]
    public class PlayerDatabase
    {
        public List<DailyData> dailyData = new List<DailyData>();
    }

    [System.Serializable]
    public class DailyData
    {
        public string date;
        public List<PlayerData> players = new List<PlayerData>();
    }

    PlayerDatabase playerDatabase;

    /// <summary>
    /// A list of single-entry maps from date to play count, with one map per date.
    /// </summary>
    List<Dictionary<string, int>> gameData;
    List<Dictionary<string, int>> ResultData;

    /// <summary>
    /// Maps date to status key to count, for example date → "3" → 2.
    /// </summary>
    Dictionary<string, Dictionary<string, int>> resultData;

    /// <summary>
    /// Has the same shape as the online Users path: "Users" → date → offline id → record.
    /// </summary>
    Dictionary<string, Dictionary<string, Dictionary<string, PlayerData>>> userData;
    #endregion

    #region Gender
    /// <summary>
    /// Index 0 selects Male; any other index selects Female. Each case shows its selected sprite
    /// and resets the other button to its default sprite.
    /// </summary>
    public void SetGender(int index)
    {
        Debug.Log("Cap" + index);
        if (index == 0)
        {
            gender = "Male";
            genderButtons[index].GetComponent<Image>().sprite = maleSelectedSprite;
            genderButtons[1].GetComponent<Image>().sprite = femaleDefaultSprite;
        }
        else { 
            gender = "Female";
            genderButtons[index].GetComponent<Image>().sprite = femaleSelectedSprite;
            genderButtons[0].GetComponent<Image>().sprite = maleDefaultSprite;
        }
    }
    #endregion

    #region Initalise Firebase
    private void InitializeFirebase()
    {
        // The continuation runs on Unity's main thread, so reference and the ready flag are set
        // where the rest of the component reads them.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            if (task.Result == DependencyStatus.Available)
            {
                FirebaseApp app = FirebaseApp.DefaultInstance;
                reference = FirebaseDatabase.GetInstance(app, url).RootReference;
                isFirebaseReady = true;
                Debug.Log("Firebase initialized successfully.");
            }
            else
            {
                Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", task.Result));
            }
        });
    }
    #endregion

    #region Save Entire Data from Registration
    /// <summary>
    /// The offline save runs first, so the local record is written even if the network write fails.
    /// Each path runs its own checks.
    /// </summary>
    public async void SaveData()
    {
        SaveUserOffline();
        SaveUserOnline();
    }
    public async void SaveUserOnline()
    {
         // Every text field must be filled, age must parse as an int, a gender must be chosen
         // (ResetForm sets "empty"), and the agreement must be accepted. Otherwise the method
         // returns without any message.
         if (playerName.text == "" || city.text == "" ||!int.TryParse(age.text, out _) ||gender == "empty" || isAgreed == false ||mobileNumber.text == "")
          {

                return;
          }

        string machineId = PlayerPrefs.GetString("MachineId", "default");
        try
        {
            _playerData = new PlayerData(playerName.text, city.text, int.Parse(age.text), mobileNumber.text, gender);

            string userDataJson = JsonUtility.ToJson(_playerData);

            // Push makes a unique key on the client. The null-conditionals turn a missing
            // reference into a null userId, which the next check catches.
            userId = reference?
            .Child(machineId + "/Users/" + date)?
            .Push()?
            .Key;

            if (string.IsNullOrEmpty(userId))
            {
                Debug.LogError("Failed to generate userId. Firebase reference might not be initialized.");
                return;
            }

          // The write is awaited, so the start panel opens only after the write succeeds; a
          // failure goes to the catch and skips it.
          await reference.Child(machineId + "/Users/" + date).Child(userId).SetRawJsonValueAsync(userDataJson);

            gameStart.SetActive(true);
            // Not awaited, so the play count is updated in the background while the panel opens.
            GameCountOnline();
            StartCoroutine(StartMainGame());
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data " + e.Message);
        }
    }

    public async void SaveUserOffline()
    {
        if (playerName.text == "" || city.text == "" || !int.TryParse(age.text, out _) || gender == "empty" || isAgreed == false || mobileNumber.text == "")
        {

            return;
        }

        // The offline record starts with an empty result, and a result is later written into it.
        _playerData = new PlayerData(playerName.text, city.text, int.Parse(age.text), mobileNumber.text, gender, "");

        // Missing levels are created on first use, so the first save on a new day builds the date
        // map.
        if (!userData.ContainsKey("Users"))
        {
            userData["Users"] = new Dictionary<string, Dictionary<string, PlayerData>>();
        }

        if (!userData["Users"].ContainsKey(date))
        {
            userData["Users"][date] = new Dictionary<string, PlayerData>();
        }

        // Two saves in the same millisecond get the same key, and the second replaces the first.
        userIdOffline = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        
        userData["Users"][date][userIdOffline] = _playerData;

        try{
            // Newtonsoft is used because the nested dictionaries are rewritten as one whole
            // document; the earlier records come from initUserData.
            string jsonData = JsonConvert.SerializeObject(userData, Formatting.Indented);
            File.WriteAllText(filePathUserData, jsonData);
            Debug.Log("User Data Saved: " + jsonData);
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data Offline");
        }

        // This runs after the try/catch, so the game still starts if the file write fails.
        gameStart.SetActive(true);
        GameCountOffline();
        StartCoroutine(StartMainGame());
    }

    /// <summary>
    /// Results are stored only when GameManager's personal-data flag is on, and then both stores
    /// are updated.
    /// </summary>
    public void UpdateUserResult(string newResult)
    {
        if (GameManager.Instance.isPersonalData)
        {
            UpdateUserResultOnline(newResult);
            UpdateUserResultOffline(newResult);
        }
    }

    public async void UpdateUserResultOnline(string score)
    {
        string machineId = PlayerPrefs.GetString("MachineId", "default");
        try
        {
            // Writes only the result child of the visitor's entry, leaving the other registration
            // fields unchanged.
            await reference.Child(machineId + "/Users/" + date).Child(userId).Child("result").SetValueAsync(score);
           
        }
        catch (Exception e)
        {
            Debug.Log("Failed to UpdateUserResult data Offline");
        }
    }

    public void UpdateUserResultOffline(string newResult)
    {

        // All three levels must exist; the entry is found when this session saved a visitor
        // offline under the current date.
        if (userData.ContainsKey("Users") && userData["Users"].ContainsKey(date) && userData["Users"][date].ContainsKey(userIdOffline))
        {
            userData["Users"][date][userIdOffline].result = newResult;

            try
            {
                string jsonData = JsonConvert.SerializeObject(userData, Formatting.Indented);
                File.WriteAllText(filePathUserData, jsonData);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to UpdateUserResult data Offline");
            }

            Debug.Log("Updated result for user " + userIdOffline + " on " + date + " to " + newResult);
        }
        else
        {
            Debug.LogWarning("User " + userIdOffline + " on " + date + " not found.");
        }
    }

    void initUserData()
    {
        if (File.Exists(filePathUserData))
        {
            string jsonData = File.ReadAllText(filePathUserData);
            // A null result from an empty file falls back to an empty dictionary.
            userData = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, PlayerData>>>>(jsonData) ?? new Dictionary<string, Dictionary<string, Dictionary<string, PlayerData>>>();
        
            Debug.Log("User Data Loaded: " + jsonData);
        }
        else
        {
            userData = new Dictionary<string, Dictionary<string, Dictionary<string, PlayerData>>>();
            Debug.Log("No existing user data file found, starting fresh.");

        }
    }
    #endregion

    #region Game count
    /// <summary>
    /// Unlike GameCountOnline, this reads today's date at call time and does not use the date
    /// field.
    /// </summary>
    public async void GameCount()
    {
        string machineId = PlayerPrefs.GetString("MachineId", "default");
        try
        {
            string date = DateTime.Today.ToString("MM-dd-yyyy");

            // The transaction reads, adds one and writes back, and Firebase retries it if another
            // client changed the value in between. A missing node starts from 0, so the first play
            // stores 1.
            await reference.Child(machineId+"/No_Of_Times_Played/" + date).RunTransaction(mutableData =>
            {
                int currentValue = mutableData.Value == null ? 0 : Convert.ToInt32(mutableData.Value);
                mutableData.Value = currentValue + 1;
                return TransactionResult.Success(mutableData);
            });
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data ");
        }
    }

    public async void GameCountOnline()
    {
        string machineId = PlayerPrefs.GetString("MachineId", "default");

        try
        {
            await reference.Child(machineId + "/No_Of_Times_Played/" + date).RunTransaction(mutableData =>
            {
                int currentValue = mutableData.Value == null ? 0 : Convert.ToInt32(mutableData.Value);
                mutableData.Value = currentValue + 1;
                return TransactionResult.Success(mutableData);
            });
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data ");
        }
    }

    /// <summary>
    /// Finds the first map that holds the current date and adds one, for example 2 becomes 3. If no
    /// map holds it, appends a new map with the count 1. The whole list is then rewritten to the
    /// file.
    /// </summary>
    public void GameCountOffline()
    {
        
        bool dateFound = false;
        foreach (var dailyCount in gameData)
        {
            if (dailyCount.ContainsKey(date))
            {
                dailyCount[date] += 1;
                dateFound = true;
                break;
            }
        }

        if (!dateFound)
        {
            gameData.Add(new Dictionary<string, int> { { date, 1 } });
        }

        try
        {
            string jsonData = JsonConvert.SerializeObject(gameData, Formatting.Indented);
            File.WriteAllText(filePathGameData, jsonData);
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data Offline");
        }
    }

    void initGameData()
    {
        if (File.Exists(filePathGameData))
        {
            string jsonData = File.ReadAllText(filePathGameData);
            // An empty or null file gives an empty list, so GameCountOffline always has a list to
            // search.
            gameData = JsonConvert.DeserializeObject<List<Dictionary<string, int>>>(jsonData) ?? new List<Dictionary<string, int>>();
        }
        else
        {
            gameData = new List<Dictionary<string, int>>();
        }
    }
    #endregion

    #region Game Result
    /// <summary>
    /// Gated by the same personal-data flag as UpdateUserResult.
    /// </summary>
    public async void GameResultUpdate(string status)
    {
        if (GameManager.Instance.isPersonalData)
        {
            GameResultUpdateOnline(status);
            GameResultUpdateOffline(status);
        }
    }
    public async void GameResultUpdateOnline(string status)
    {
        string MachineId = PlayerPrefs.GetString("MachineId", "default");
        try
        {
            string date = DateTime.Today.ToString("MM-dd-yyyy");
            // Adds one to a counter for this status under today's date. A status of "3" increments
            // Gifts/date/3.
            await reference.Child(MachineId+ "/Gifts/" + date + "/" + status).RunTransaction(mutableData =>
            {
                int currentValue = mutableData.Value == null ? 0 : Convert.ToInt32(mutableData.Value);
                mutableData.Value = currentValue + 1;
                return TransactionResult.Success(mutableData);
            });

            // The visitor's entry is kept under the date it was registered on.
            await reference.Child(MachineId + "/Users/" + this.date).Child(userId).Child("result").SetValueAsync(status);
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data ");
        }
    }

    public void GameResultUpdateOffline(string status)
    {
        if (!resultData.ContainsKey(date))
        {
            // A new day starts with counters "0" to "7" at zero. Any other status is rejected
            // below, and then neither the file nor the user entry is updated.
            resultData[date] = new Dictionary<string, int>
            {
                { "0", 0 },
                { "1", 0 },
                { "2", 0 },
                { "3", 0 },
                { "4", 0 },
                { "5", 0 },
                { "6", 0 },
                { "7", 0 }
            };
        }

        if (resultData[date].ContainsKey(status))
        {
            resultData[date][status]++;
        }
        else
        {
            Debug.LogWarning("Invalid type '" + status + "'. Use 'success' or 'failed'.");
            return;
        }

        try
        {
            // Wrapping under "Result" matches the key that initResultData unwraps when loading.
            string jsonData = JsonConvert.SerializeObject(new { Result = resultData }, Formatting.Indented);
            File.WriteAllText(filePathResultData, jsonData);
            Debug.Log("Data Saved: " + jsonData);
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data Offline");
        }

        // Stamps the status onto the visitor's offline entry, as GameResultUpdateOnline does
        // online.
        UpdateUserResultOffline(status);
    }


    void initResultData()
    {
        if (File.Exists(filePathResultData))
        {
            // Starts empty so that a file without a "Result" key still leaves a usable store.
            resultData = new Dictionary<string, Dictionary<string, int>>();
            string jsonData = File.ReadAllText(filePathResultData);
            var json = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, Dictionary<string, int>>>>(jsonData);

            if (json != null && json.ContainsKey("Result"))
            {
                resultData = json["Result"];
            }

            Debug.Log("Data Loaded: " + jsonData);
        }
        else
        {
            resultData = new Dictionary<string, Dictionary<string, int>>();
            Debug.Log("No existing data file found, starting fresh.");

        }
    }
    #endregion

    #region Save Gifts
    /// <summary>
    /// Pushes a new record of string pairs under today's date. These records sit beside the status
    /// counters that GameResultUpdateOnline keeps under the same Gifts date node.
    /// </summary>
    public async void SaveGameData(Dictionary<string, string> giftData)
    {
        string date = DateTime.Today.ToString("MM-dd-yyyy");
        string MachineId = PlayerPrefs.GetString("MachineId", "default");
        try
        {
            string giftDataJson = DictionaryToJson(giftData);

            string giftId = reference?
            .Child(MachineId +"/Gifts/" + date)?
            .Push()?
            .Key;

            if (string.IsNullOrEmpty(giftId))
            {
                Debug.LogError("Failed to generate userId. Firebase reference might not be initialized.");
                return;
            }
          await reference.Child(MachineId + "/Gifts/" + date).Child(giftId).SetRawJsonValueAsync(giftDataJson);

        }
        catch (Exception e)
        {
            Debug.Log("Failed to save data " + e.Message);
        }

    }

    /// <summary>
    /// Builds a flat JSON object by hand. JsonConvert.ToString quotes and escapes each key and
    /// value, and a null value becomes an empty string. Given a→1 and b→2 it returns {"a": "1","b":
    /// "2"}. An empty dictionary gives {}, because TrimEnd finds no comma to remove.
    /// </summary>
    public string DictionaryToJson(Dictionary<string, string> dictionary)
    {
        string json = "{";

        foreach (KeyValuePair<string, string> entry in dictionary)
        {
            json += JsonConvert.ToString(entry.Key ?? "") + ": " + JsonConvert.ToString(entry.Value ?? "") + ",";
        }

        json = json.TrimEnd(',') + "}"; // Remove the last comma and close the JSON
        return json;
    }

    #endregion

    #region Start GameScene

    /// <summary>
    /// Leaves the start panel visible for two seconds, then hides it and the second game panel.
    /// </summary>
    IEnumerator StartMainGame()
    {
        yield return new WaitForSeconds(2f);

        // Start Main Game
        gameStart.SetActive(false);
        GameManager.Instance.gamePanels[1].SetActive(false);
    }
    #endregion

    #region Agreement
    /// <summary>
    /// Agreement can be given once per visitor; ResetForm enables the button again.
    /// </summary>
    public void DisableAgrrementButton()
    {
        aggrementBtn.GetComponent<Button>().interactable = false;
        isAgreed = true;

    }
    #endregion

    #region Reset Registration Form

    /// <summary>
    /// Readies the form for the next visitor, who has to choose a gender and agree again.
    /// </summary>
    public void ResetForm()
    {
        // Clear all input fields
        playerName.text = string.Empty;
        city.text = string.Empty;
        age.text = string.Empty;
        mobileNumber.text = string.Empty;

        // Reset gender selection
        gender = "empty";
        genderButtons[0].GetComponent<Image>().sprite = maleDefaultSprite;
        genderButtons[1].GetComponent<Image>().sprite = femaleDefaultSprite;

        // Reset agreement button
        aggrementBtn.GetComponent<Button>().interactable = true;
        isAgreed = false;

        Debug.Log("Form reset successfully.");
    }
    #endregion

    #region Restrict Feild to Numbers Only
    /// <summary>
    /// Keeps only digits and spaces. Writing the filtered text raises onValueChanged again, but the
    /// second pass finds nothing to change, so the loop stops. An age with an inner space passes
    /// this filter but fails int.TryParse in the save checks.
    /// </summary>
    public void RestrictToNumbers(InputField inputField)
    {
        inputField.onValueChanged.AddListener(delegate {
            // Remove all characters except digits and spaces from the input text
            string filteredValue = new string(inputField.text.Where(c => char.IsDigit(c) || c == ' ').ToArray());

            // If the filtered text is different from the original, update the input field
            if (inputField.text != filteredValue)
            {
                inputField.text = filteredValue;
            }
        });
    }
    #endregion

    #region Restrict Feild to Alphabets only
    /// <summary>
    /// char.IsLetter accepts letters from any script, not only Latin ones.
    /// </summary>
    public void RestrictToAlphabets(InputField inputField)
    {
        inputField.onValueChanged.AddListener(delegate {
            // Remove all non-alphabetic characters except for spaces
            string filteredValue = new string(inputField.text.Where(c => char.IsLetter(c) || c == ' ').ToArray());

            // If the filtered value is different from the original, update the input field
            if (inputField.text != filteredValue)
            {
                inputField.text = filteredValue;
            }
        });
    }
    #endregion
}


/// <summary>
/// Public fields are what both JsonUtility (online) and Newtonsoft (offline) write and read, and
/// Newtonsoft uses the parameterless constructor to load offline records.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string playerName;
    public string city;
    public int age;
    public string mobileNumber;
    public string gender;
    public string result;

    // Constructor for Online PlayerData (5 parameters)
    public PlayerData(string playerName, string city, int age, string mobileNumber, string gender)
    {
        this.playerName = playerName;
        this.city = city;
        this.age = age;
        this.mobileNumber = mobileNumber;
        this.gender = gender;
    }

    // Constructor for Offline PlayerData (6 parameters including result)
    public PlayerData(string playerName, string city, int age, string mobileNumber, string gender ,string result)
    {
        this.playerName = playerName;
        this.city = city;
        this.age = age;
        this.mobileNumber = mobileNumber;
        this.gender = gender;
        this.result = result;
    }

    public PlayerData()
    {

    }
}
