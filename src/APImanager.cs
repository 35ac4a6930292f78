/*
 * Runs the email-and-code sign-in flow against a web API, stores the resulting session, user and
 * wallet in static fields, and sends level-load and name-change requests. Awake restores the saved
 * session from PlayerPrefs and, if there is one, asks /user/me for fresh user data. Start connects
 * the input fields to ValueChangeCheck, which copies their text into private fields. Each frame,
 * Update enables the submit buttons from those fields and UpdateDialogs shows the dialog for
 * currentStep ("email", "verify" or "done"). Each request runs as a coroutine that sets the static
 * isFetching flag, which drives the loading overlay, and clears it once the request is done. The
 * small serializable classes are the JSON bodies and replies that JsonUtility reads and writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Firesplash.GameDevAssets.SocketIOPlus;
using Newtonsoft.Json;

/// <summary>
/// Shape of the PUT /user/me reply as read by JsonUtility; only its user field is used afterwards.
/// </summary>
[System.Serializable]
class ChangeNameResWrapper
{
    public User user;
    public ChangeNameResWrapper(User user)
    {
        this.user = user;
    }
}
/// <summary>
/// Body of POST /otp, serialized as an object with one email field.
/// </summary>
[System.Serializable]
class OtpRequest
{
    public string email;
    public OtpRequest(string email)
    {
        this.email = email;
    }
}
[System.Serializable]
class ChangeUserNameRequest
{
    public string username;
    public ChangeUserNameRequest(string username)
    {
        this.username = username;
    }
}
/// <summary>
/// Body of POST /game; the reply comes back as a GameDataWrapper whose game field supplies id, seed
/// and level to GameValues.LoadLevel.
/// </summary>
[System.Serializable]
public class GameLevel
{
    public int level;
    public GameLevel(int level)
    {
        this.level = level;
    }
}

/// <summary>
/// Body of POST /otp/verify: the email the code was sent to, plus the code typed by the player.
/// </summary>
[System.Serializable]
class OtpVerify
{
    public string email;
    public string otp;
    public OtpVerify(string email, string otp)
    {
        this.email = email;
        this.otp = otp;
    }
}

[System.Serializable]
public class EndGame
{
    public List<CoinCollected> coinsColectedInLevel;
    public List<LevelCleared> levelsCleard;
    public EndGame(List<CoinCollected> coinsColectedInLevel, List<LevelCleared> levelsCleard)
    {
        this.coinsColectedInLevel = coinsColectedInLevel;
        this.levelsCleard = levelsCleard;
    }
}
/// <summary>
/// Nests an EndGame under a top-level state key when serialized, so both lists sit inside that
/// object.
/// </summary>
[System.Serializable]
public class EndGameWrapper
{
    public EndGame state;
    public EndGameWrapper(EndGame state)
    {
        this.state = state;
    }
}
[System.Serializable]
public class GameData
{
    public string id;
    public int seed;
    public int level;
    public GameData(string id, int seed, int level)
    {
        this.id = id;
        this.seed = seed;
        this.level = level;
    }
}
[System.Serializable]
public class GameDataWrapper
{
    public GameData game;
    public GameDataWrapper(GameData game)
    {
        this.game = game;
    }
}

public class APImanager : MonoBehaviour
{
    /// <summary>
    /// Static, so every script and every instance in later scenes reads the same values; only the
    /// session is written to PlayerPrefs, while user and wallet are filled again from /user/me.
    /// </summary>
    public static Sesstion sesstion;

    public static User user;

    public static Wallet wallet;

    // Input fields and buttons
    [Header("Input fields and buttons")]
    [SerializeField] private InputField emailInput;
    [SerializeField] private Button submitEmailButton;
    [SerializeField] private InputField ChangeUserNameInput;
    [SerializeField] private InputField otpInput;
    [SerializeField] GameObject invalidOtp;
    [SerializeField] private Button submitOtpButton;
    [SerializeField] private Button ChangeUserNameButton;

    [SerializeField] QRcodeGenerator qRcodeGenerator;

    // dialog manager
    [Header("dialog manager")]
    DialogManager dialogManager;

    /// <summary>
    /// Starts true so the invalid-code notice stays hidden until a verify request fails; editing
    /// the code field sets it back to true.
    /// </summary>
    private bool otpValid = true;
    private string email = "";
    private string otp = "";
    /// <summary>
    /// UpdateDialogs reads this each frame; any value other than "email", "verify" or "done" leaves
    /// the dialogs as they are.
    /// </summary>
    private string currentStep = "email";
    private string UserName = "";
    /// <summary>
    /// Set true at the start of each request coroutine and false after it ends; while true,
    /// UpdateDialogs shows the overlay in every scene.
    /// </summary>
    public static bool isFetching = false;

    // Base URL of the API; the environment variable GAME_API_URL points it elsewhere
    public static readonly string baseURL = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://game-api.example";
    public static int nextReviveCost = 1;


    /// <summary>
    /// The dialog manager is fetched before the scene check because UpdateDialogs uses it in
    /// Gameplay too; LoadSession has to come before GetMe, which picks its path by whether sesstion
    /// is null.
    /// </summary>
    private void Awake()
    {
        dialogManager = GetComponentInChildren<DialogManager>();

        if(SceneManager.GetActiveScene().name == "Gameplay")
        {
            return;
        }
        LoadSession();

        GetMe();


    }
    /// <summary>
    /// Clears every listener on these controls, including any set in the Inspector, then registers
    /// the handlers below, so each control runs only these.
    /// </summary>
    private void Start()
    {
        if(SceneManager.GetActiveScene().name == "Gameplay")
        {
            return;
        }
        // remove listeners
        emailInput.onValueChanged.RemoveAllListeners();
        submitEmailButton.onClick.RemoveAllListeners();
        otpInput.onValueChanged.RemoveAllListeners();
        submitOtpButton.onClick.RemoveAllListeners();
        ChangeUserNameInput.onValueChanged.RemoveAllListeners();
        ChangeUserNameButton.onClick.RemoveAllListeners();
        // Register button click events
        emailInput.onValueChanged.AddListener(b => ValueChangeCheck("email"));
        submitEmailButton.onClick.AddListener(RequestOTP);
        otpInput.onValueChanged.AddListener(b => ValueChangeCheck("otp"));
        submitOtpButton.onClick.AddListener(VerifyOTP);
        ChangeUserNameInput.onValueChanged.AddListener(b => ValueChangeCheck("username"));
        // The lambda reads UserName when the button is clicked, so it sends whatever the field
        // held at that moment, not at registration.
        ChangeUserNameButton.onClick.AddListener(() => RequestChangeUserName(UserName));

    }

    /// <summary>
    /// The listeners ignore the new-text argument and read the field's text again; an unknown input
    /// name changes nothing.
    /// </summary>
    public void ValueChangeCheck(string input)
    {
        if (input == "email")
        {
            email = emailInput.text;
        }
        else if (input == "otp")
        {
            otp = otpInput.text;
            otpValid = true;
        }
        else if (input == "username")
        {
            UserName = ChangeUserNameInput.text;
        }
    }
    /// <summary>
    /// UpdateDialogs runs in every scene so the overlay follows isFetching during gameplay too; the
    /// button checks only apply to the menu's sign-in and name fields.
    /// </summary>
    private void Update()
    {
        string activeSceneName = SceneManager.GetActiveScene().name;
        UpdateDialogs();
        if(activeSceneName == "Gameplay")
        {
            return;
        }
        CheckEmail();
        CheckOtp();
        CheckUserName();
    }
    private void UpdateDialogs()
    {
        if (isFetching)
        {
            dialogManager.ShowOverLay();
        }
        else
        {
            dialogManager.HideOverLay();
        }
        if (SceneManager.GetActiveScene().name == "Gameplay")
        {
            return;
        }
        if (currentStep == "email")
        {
            dialogManager.ShowEmailDialog();
            dialogManager.HideVerifyDialog();
        }
        else if (currentStep == "verify")
        {
            // The notice is visible only while otpValid is false, that is, after a failed verify
            // and before the code field is edited again.
            invalidOtp.SetActive(!otpValid);
            dialogManager.HideEmailDialog();
            dialogManager.ShowVerifyDialog();
        }
        else if (currentStep == "done")
        {
            dialogManager.HideEmailDialog();
            dialogManager.HideVerifyDialog();
        }
    }

    /// <summary>
    /// Posts the email to /otp; on success the flow moves to the verify step, and on failure it
    /// only logs, so the email step stays. isFetching is cleared in both cases after the request is
    /// disposed.
    /// </summary>
    private IEnumerator RequestOTP(string email)
    {
        isFetching = true;

        // Create JSON body
        string jsonData = JsonUtility.ToJson(new OtpRequest(email));

        // Send OTP request
        using (UnityWebRequest www = new UnityWebRequest(baseURL + "/otp", "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            // Every request in this file sends the header "v" with value "1".
            www.SetRequestHeader("v", "1");

            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else
            {
                // Handle successful response
                Debug.Log("Response: " + www.downloadHandler.text);
                SetCurrentStep("verify");

            }
        }
        isFetching = false;
    }

    /// <summary>
    /// On failure this clears the session and user, sets otpValid false and saves the cleared
    /// session; on success it copies session, user, game state and wallet from the reply, moves to
    /// "done" and saves.
    /// </summary>
    private IEnumerator VerifyOTP(string email, string otp)
    {
        isFetching = true;

        // Create JSON body
        string jsonData = JsonUtility.ToJson(new OtpVerify(email, otp));

        // Send OTP verification request
        using (UnityWebRequest www = new UnityWebRequest(baseURL + "/otp/verify", "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("v", "1");

            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);

                otpValid = false;
                sesstion = null;
                user = null;
                // The verify step stays, so the invalid-code notice shows and the code can be retried.
                currentStep = "verify";
                SaveSession();
            }
            else
            {
                // Handle successful response
                OtpResponce response = JsonUtility.FromJson<OtpResponce>(www.downloadHandler.text);

                // The reply carries session, user, state and wallet together, which is why
                // /user/me is read with the same OtpResponce shape.
                sesstion = response.sesstion;
                user = response.user;
                GameValues.state = response.state;

                currentStep = "done";

                wallet = response.wallet;
                SaveSession();
            }
        }
        isFetching = false;

    }

    /// <summary>
    /// Assumes sesstion is not null, since its access token goes into the header; GetMe checks this
    /// before starting it. A failed request sends the player back to the email step but leaves the
    /// stored session in PlayerPrefs.
    /// </summary>
    private IEnumerator RequestGetMe()
    {
        isFetching = true;
        using (UnityWebRequest www = new UnityWebRequest(baseURL + "/user/me", "GET"))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("session-token", sesstion.accessToken);
            www.SetRequestHeader("v", "1");

            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);


                currentStep = "email";
            }
            else
            {
                // Handle successful response
                OtpResponce response = JsonUtility.FromJson<OtpResponce>(www.downloadHandler.text);

                sesstion = response.sesstion;
                user = response.user;
                wallet = response.wallet;
                GameValues.state = response.state;

                currentStep = "done";

                // Saved again because the reply may carry a different session than the one that
                // was loaded.
                SaveSession();
            }
        }
        isFetching = false;
    }

    /// <summary>
    /// Uses the session passed in by LoadLevel, not the static field at the time of sending. On
    /// success the reply's id, seed and level go to GameValues.LoadLevel; on failure it only logs.
    /// </summary>
    private IEnumerator LoadLVL(Sesstion sesstion, int level)
    {
        isFetching = true;
        string jsonData = JsonUtility.ToJson(new GameLevel(level));

        // Send POST request
        using (UnityWebRequest www = new UnityWebRequest(baseURL + "/game", "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("session-token", sesstion.accessToken);
            www.SetRequestHeader("v", "1");
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else
            {
                GameDataWrapper gameData = JsonUtility.FromJson<GameDataWrapper>(www.downloadHandler.text);
            
                GameValues.LoadLevel(gameData.game.id, gameData.game.seed, gameData.game.level);

                Debug.Log("Level Loaded");
            }
        }
        isFetching = false;
    }


    /// <summary>
    /// On success the reply's user replaces the static one and both the field and UserName are
    /// emptied, so CheckUserName disables the button on the next frame; UpdateStats then redraws
    /// the stats dialog.
    /// </summary>
    private IEnumerator ChangeUserName(string name)
    {
        isFetching = true;

        // check user name
        string jsonData = JsonUtility.ToJson(new ChangeUserNameRequest(name));

        // Send PUT request
        using (UnityWebRequest www = new UnityWebRequest(baseURL + "/user/me", "PUT"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("session-token", sesstion.accessToken);
            www.SetRequestHeader("v", "1");
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else
            {
                ChangeNameResWrapper response = JsonUtility.FromJson<ChangeNameResWrapper>(www.downloadHandler.text);
                user = response.user;
                ChangeUserNameInput.text = "";
                UserName = "";
                UpdateStats();
                 
            }
        }
        isFetching = false;

    }

    public void RequestChangeUserName(string name)
    {
        StartCoroutine(ChangeUserName(name));
    }
    /// <summary>
    /// With no session it sends no request and just shows the email step.
    /// </summary>
    public void GetMe()
    {
        if(sesstion == null)
        {
            currentStep = "email";
            return;
        }
        StartCoroutine(RequestGetMe());
    }
    public void RequestOTP()
    {
        StartCoroutine(RequestOTP(email));
    }

    public void VerifyOTP()
    {
        StartCoroutine(VerifyOTP(email, otp));
    }

    /// <summary>
    /// Only checks that both characters appear somewhere, in any order: "a.b@c" passes, while
    /// "ab@c" keeps the button disabled.
    /// </summary>
    private void CheckEmail()
    {
        if(email.Contains("@") && email.Contains("."))
        {
            submitEmailButton.interactable = true;
        }
        else
        {
            submitEmailButton.interactable = false;
        }
    }

    /// <summary>
    /// Exactly six characters enables the button: "123456" passes, while five or seven do not.
    /// </summary>
    private void CheckOtp()
    {
        if (otp.Length == 6)
        {
            submitOtpButton.interactable = true;
        }
        else
        {
            submitOtpButton.interactable = false;
        }
    }

    /// <summary>
    /// Seven or more characters enable the button: "player1" (7) passes, "player" (6) does not.
    /// </summary>
    private void CheckUserName()
    {
        if(UserName.Length < 7)
        {
            ChangeUserNameButton.interactable = false;
        }
        else
        {
            ChangeUserNameButton.interactable = true;
        }
    }
    public void SetCurrentStep(string step)
    {
        currentStep = step;
    }

    public void LoadLevel(int  level)
    {
        StartCoroutine(LoadLVL(sesstion, level));  
    }

    /// <summary>
    /// Only the session is stored, under the key "sesstion"; LoadSession reads the same key.
    /// </summary>
    private void SaveSession()
    {
        PlayerPrefs.SetString("sesstion", JsonUtility.ToJson(sesstion));
        PlayerPrefs.Save();
    }

    private void LoadSession()
    {
        sesstion = JsonUtility.FromJson<Sesstion>(PlayerPrefs.GetString("sesstion"));
    }

    /// <summary>
    /// Resets the static data and the saved progress lists in GameValues. PlayerPrefs.DeleteAll
    /// removes every stored preference, not only the session, before the UI goes back to the start
    /// menu.
    /// </summary>
    public void Logout()
    {
        user = null;
        sesstion = null;
        wallet = new Wallet("0", "");
        GameValues.state.levelsCleard = new List<LevelCleared>();
        GameValues.state.coinsColected = new List<CoinCollected>();
        PlayerPrefs.DeleteAll();
        currentStep = "email";

        // ui manager
        UImanager uImanager = FindObjectOfType<UImanager>();

        uImanager.HideProfile();
        uImanager.HidLevelSelection();
        uImanager.ShowStartmenu();

        // Clear input fields
        emailInput.text = "";
        otpInput.text = "";
        email = "";
        otp = "";


    }

    public void QuitGame()
    {
        Application.Quit();
    }
    /// <summary>
    /// Walks Canvas, then its child StatsDialog, then that child's first child, and asks the
    /// UserStats there to redraw; this path has to exist in the scene.
    /// </summary>
    private void UpdateStats()
    {
        GameObject canvas = GameObject.Find("Canvas");
        Transform statsDialogTransform = canvas.transform.Find("StatsDialog");
        Transform statsHolder = statsDialogTransform.transform.GetChild(0);

        UserStats stats = statsHolder.GetComponent<UserStats>();

        stats.UpdateValues();
    }


}
