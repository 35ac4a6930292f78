using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

/// <summary>
/// Sends level results and end-of-game state to the server, then moves to the main menu, a restart
/// or the next level once the upload coroutine has finished.
/// </summary>
public class ClearLevelHandler : MonoBehaviour
{
    [SerializeField] private GameObject Overlay;
    private APImanager aPImanager;
    private void Start(){
        aPImanager = GameObject.Find("APIManager").GetComponent<APImanager>();
    }
    /// <summary>
    /// Only the first entry of levelsCleard is applied locally, and only after the server accepts
    /// the upload; an empty list would throw there on success.
    /// </summary>
    IEnumerator UploadClearLevel(List<LevelCleared> levelsCleard)
    {
        // The flag is set before the request and cleared after it on both the error and success
        // paths, so other code can wait on it.
        APImanager.isFetching = true;

        // Convert your data object into JSON string
        string request_body = JsonUtility.ToJson(new EndGameWrapper(new EndGame(GameValues.coinsColectedInLevel, levelsCleard)));

        // Create a UnityWebRequest and set the method to PUT
        using (UnityWebRequest www = new UnityWebRequest(APImanager.baseURL +"/game/"+GameValues.gameData.id, "PUT"))
        {
            // Convert the data into JSON formatted string and attach it to the body of the request
            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(request_body);
            www.uploadHandler = new UploadHandlerRaw(jsonToSend);

            // Decide on how the server will respond to your request. In this case, we are expecting a response text body.
            www.downloadHandler = new DownloadHandlerBuffer();

            // Set the headers here. This is how you let the server know that you are sending JSON
            // and also tell it the Access-token you got from the session setup, so that the server trusts you.
            www.SetRequestHeader("session-token", APImanager.sesstion.accessToken);
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("v","1");

            // Send the request. The IEnumerator will continue after the server has responded
            yield return www.SendWebRequest();

            // Check for errors during upload
            if (www.result != UnityWebRequest.Result.Success) 
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else 
            {
                // Here, you process the information you get from the server.
                GameValues.ClearLevel(levelsCleard[0].level,
                                      levelsCleard[0].stars,
                                      levelsCleard[0].coinsColected);
            }
        }

        APImanager.isFetching = false;
    }
    /// <summary>
    /// Ends the game with empty coin and level lists; the local collected coins are only cleared
    /// once the server accepts.
    /// </summary>
    IEnumerator EndGame()
    {
        APImanager.isFetching = true;

        // Convert your data object into JSON string
        string request_body = JsonUtility.ToJson(new EndGameWrapper(new EndGame(new List<CoinCollected>(),new List<LevelCleared>())));

        // Create a UnityWebRequest and set the method to PUT
        using (UnityWebRequest www = new UnityWebRequest(APImanager.baseURL +"/game/"+GameValues.gameData.id, "PUT"))
        {
            // Convert the data into JSON formatted string and attach it to the body of the request
            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(request_body);
            www.uploadHandler = new UploadHandlerRaw(jsonToSend);

            // Decide on how the server will respond to your request. In this case, we are expecting a response text body.
            www.downloadHandler = new DownloadHandlerBuffer();

            // Set the headers here. This is how you let the server know that you are sending JSON
            // and also tell it the Access-token you got from the session setup, so that the server trusts you.
            www.SetRequestHeader("session-token", APImanager.sesstion.accessToken);
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("v","1");

            // Send the request. The IEnumerator will continue after the server has responded
            yield return www.SendWebRequest();

            // Check for errors during upload
            if (www.result != UnityWebRequest.Result.Success) 
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else 
            {
                GameValues.coinsColectedInLevel.Clear();
            }
        }

        APImanager.isFetching = false;
    }
    /// <summary>
    /// In normal mode the menu loads once the upload has finished; other modes skip the upload and
    /// load it at once.
    /// </summary>
    public void GoToMainMenu(string winOrLos){


        if (GameValues.GameMode == "normal")
        {
            StartCoroutine(HandleGoToMainMenu(winOrLos));
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// Waits for the matching upload ("lose" ends the game, anything else marks the global state
    /// completed) before loading the menu, so the request completes first.
    /// </summary>
    IEnumerator HandleGoToMainMenu(string winOrLos)
    {
        if (winOrLos == "lose")
        {
            yield return StartCoroutine(EndGame());
        }
        else
        {
            yield return StartCoroutine(UploadGlobalState());
        }

        SceneManager.LoadScene("MainMenu");
    }


    public void RequestRestartGame()
    {
        StartCoroutine(HandleRestartGame());
    }

    /// <summary>
    /// The game is ended on the server before the same level is reloaded.
    /// </summary>
    IEnumerator HandleRestartGame()
    {
        yield return StartCoroutine(EndGame());
        aPImanager.LoadLevel(GameValues.currLevel);
    }

    public void RequestNextLEvel()
    {
        StartCoroutine(HandleNextLEvel());
    }
    
    /// <summary>
    /// The global state is uploaded before the next level loads; on failure the next level still
    /// loads, and the collected coins are then not cleared.
    /// </summary>
    IEnumerator HandleNextLEvel(){
        yield return StartCoroutine(UploadGlobalState());
        Debug.Log("Loading Next Level");
        aPImanager.LoadLevel(GameValues.currLevel+1);
    }


    /// <summary>
    /// Marks the global state "completed"; on success the coins collected in the level are cleared
    /// so they are not sent again.
    /// </summary>
    IEnumerator UploadGlobalState()
    {
        FakeState fs = new FakeState();
        fs.state = "completed";
        
        APImanager.isFetching = true;

        // Convert your data object into JSON string
        string request_body = JsonUtility.ToJson(fs);

        // Create a UnityWebRequest and set the method to PUT
        using (UnityWebRequest www = new UnityWebRequest(APImanager.baseURL +"/global-state", "PUT"))
        {
            // Convert the data into JSON formatted string and attach it to the body of the request
            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(request_body);
            www.uploadHandler = new UploadHandlerRaw(jsonToSend);

            // Decide on how the server will respond to your request. In this case, we are expecting a response text body.
            www.downloadHandler = new DownloadHandlerBuffer();

            // Set the headers here. This is how you let the server know that you are sending JSON
            // and also tell it the Access-token you got from the session setup, so that the server trusts you.
            www.SetRequestHeader("session-token", APImanager.sesstion.accessToken);
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("v","1");

            // Send the request. The IEnumerator will continue after the server has responded
            yield return www.SendWebRequest();

            // Check for errors during upload
            if (www.result != UnityWebRequest.Result.Success) 
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else 
            {
                Debug.Log("Global State Updated");
                GameValues.coinsColectedInLevel.Clear();
            }
        }

        APImanager.isFetching = false;
    }
    public void ClearLevel(List<LevelCleared> levelsCleard){
        StartCoroutine(UploadClearLevel(levelsCleard));
    }

    /// <summary>
    /// JsonUtility serializes its public field, giving a body of {"state":"completed"}.
    /// </summary>
    private struct FakeState{
        public string state;
    }
}
