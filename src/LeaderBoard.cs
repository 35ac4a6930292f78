using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Fetches the leaderboard each time it is enabled and rebuilds the rows; they are destroyed on
/// disable.
/// </summary>
public class LeaderBoard : MonoBehaviour
{

    [SerializeField] GameObject leaderBoardItemPrefab;

    [SerializeField] Color defaultColor, ownerColor;

    private float leaderboarditemHeight = 75f;
    // The container height the scene gives, set back when the board closes.
    private float startHeight;

    private LeaderBoardResponse leaderBoardResponse;
    [SerializeField] GameObject Loading;

    /// <summary>
    /// A new request runs each time the board opens, since OnDisable removes the old rows.
    /// </summary>
    private void OnEnable() {
        startHeight = GetComponent<RectTransform>().sizeDelta.y;
        StartCoroutine(FetchLeaderBoard());
    }

    IEnumerator FetchLeaderBoard()
    {
        Loading.SetActive(true);
        // Create a UnityWebRequest and set the method to GET
        using (UnityWebRequest www = new UnityWebRequest(APImanager.baseURL +"/user/leaderboard2", "GET"))
        {
            // Decide on how the server will respond to your request. In this case, we are expecting a response text body.
            www.downloadHandler = new DownloadHandlerBuffer();

            // Set the headers here. This is how you let the server know that you are trying to revalidate you session
            // and also tell it the Access-token you got from the session setup, so that the server trusts you.
            www.SetRequestHeader("session-token", APImanager.sesstion.accessToken);
            www.SetRequestHeader("v","1");

            // Send the request. The IEnumerator will continue after the server has responded
            yield return www.SendWebRequest();

            // Check for errors and build the leaderboard if the call was successful
            if (www.result != UnityWebRequest.Result.Success) 
            {
                Debug.LogError("Error: " + www.error);
                Debug.LogError("Response Code: " + www.responseCode);
                Debug.LogError("Response: " + www.downloadHandler.text);
            }
            else 
            {
                // Here, you process the information you get from the server. In this case we are converting JSON into the LeaderBoardResponse datatype.
                leaderBoardResponse = JsonUtility.FromJson<LeaderBoardResponse>(www.downloadHandler.text);
                Debug.Log(www.downloadHandler.text);

                SetUpLeaderBoard();
            }
            // Loading is hidden on both paths, but an exception in SetUpLeaderBoard would skip
            // this.
            Loading.SetActive(false);
        }
    }

    /// <summary>
    /// This destroys every child of this transform, so only leaderboard rows should be placed under
    /// it.
    /// </summary>
    private void OnDisable() {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, startHeight);
    }

    /// <summary>
    /// Child 0 is rank, child 1 is name and child 2 is coin balance.
    /// </summary>
    void SetUpLeaderBoard(){


        GameObject leaderBoardItemObject;
        // If the current user is not in the returned list, an extra highlighted row with the
        // server rank goes first.
        var listedCurrentUser = leaderBoardResponse.leaderboard.Find(x => x.id == leaderBoardResponse.currentuser.user.id);

        if (listedCurrentUser == null)
        {            
            leaderBoardItemObject = Instantiate(leaderBoardItemPrefab,transform); 

            leaderBoardItemObject.GetComponent<Image>().color = ownerColor;

            leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().text = leaderBoardResponse.currentuser.rank;

            leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().color = Color.white;

            leaderBoardItemObject.transform.GetChild(1).GetComponent<Text>().color = Color.white;
            leaderBoardItemObject.transform.GetChild(1).GetComponent<Text>().text = leaderBoardResponse.currentuser.user.username;

            leaderBoardItemObject.transform.GetChild(2).GetComponent<Text>().color = Color.white;
            leaderBoardItemObject.transform.GetChild(2).GetComponent<Text>().text = FormatValue(leaderBoardResponse.currentuser.user.coinsBalance);
        }       
        
        // The list order is taken as the rank: the first three get yellow "1ST", "2ND", "3RD"; the
        // rest show i + 1.
        for (int i = 0; i < leaderBoardResponse.leaderboard.Count; i++)
        {


            leaderBoardItemObject = Instantiate(leaderBoardItemPrefab,transform);            

            leaderBoardItemObject.GetComponent<Image>().color = leaderBoardResponse.leaderboard[i].id == leaderBoardResponse.currentuser.user.id ? ownerColor : defaultColor;

            if (i < 3){
                if (i == 0)
                    leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().text = (i + 1).ToString() + "ST";
                else if (i == 1)
                    leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().text = (i + 1).ToString() + "ND";
                else if (i == 2)
                    leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().text = (i + 1).ToString() + "RD";

                leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().color = Color.yellow;
                
                leaderBoardItemObject.transform.GetChild(1).GetComponent<Text>().color = Color.yellow;
                leaderBoardItemObject.transform.GetChild(1).GetComponent<Text>().text = leaderBoardResponse.leaderboard[i].username;

                leaderBoardItemObject.transform.GetChild(2).GetComponent<Text>().color = Color.yellow;
            }else{
                leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().text = (i + 1).ToString();
                leaderBoardItemObject.transform.GetChild(0).GetComponent<Text>().color = Color.white;
                

                leaderBoardItemObject.transform.GetChild(1).GetComponent<Text>().color = Color.white;
                leaderBoardItemObject.transform.GetChild(1).GetComponent<Text>().text = leaderBoardResponse.leaderboard[i].username;

                leaderBoardItemObject.transform.GetChild(2).GetComponent<Text>().color = Color.white;
            }

            leaderBoardItemObject.transform.GetChild(2).GetComponent<Text>().text = FormatValue(leaderBoardResponse.leaderboard[i].coinsBalance);

            // Grows the container height by 75 per listed row; the extra current-user row does not
            // add height. OnDisable sets the height back.
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, GetComponent<RectTransform>().sizeDelta.y + leaderboarditemHeight);
        }        
    }

    /// <summary>
    /// Formats with group separators for the current culture, e.g. 1234567 becomes "1,234,567".
    /// </summary>
    string FormatValue(int value){
        return string.Format("{0:n0}",value);
    }
}
