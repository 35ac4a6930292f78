/*
 * Shows and hides the scene's dialogs and loading overlay by switching their GameObjects on or
 * off. Each dialog comes from its Inspector reference or, when that is empty, is found once by
 * name under the cached Canvas and kept in its field. Start caches the Canvas in every scene, but
 * hides the six dialogs at launch only in MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class DialogManager : MonoBehaviour
{

    [SerializeField] private GameObject EmailDialog, VerifyDialog, comfirmeLogoutDialog, confirmeQuitGame, Overlay, StatsDialog, DepositeDialog;
    private GameObject canvas;
    private void Start() {
        string currScene = SceneManager.GetActiveScene().name;

        // Cached before the scene check so the lazy name lookups below also work outside MainMenu.
        canvas = GameObject.Find("Canvas");
        if (currScene != "MainMenu")
            return;
        
        // Hides all six dialogs so the main menu opens with none showing; the stats and deposit
        // dialogs need Inspector references here, since their methods do no lookup.
        HideComfirmLogoutDialog();
        HideConfirmeQuitGame();
        HideDepositeDialog();
        HideEmailDialog();
        HideVerifyDialog();
        HideStatsDialog();
    }

    public void ShowOverLay(){
        // The overlay is found by name only on the first call; later calls reuse the stored field.
        if (Overlay == null)
            Overlay = FindChildObject(canvas,"LoadingOverLay");

        Overlay.SetActive(true);
    }

    public void HideOverLay(){
        if (Overlay == null)
            Overlay = FindChildObject(canvas,"LoadingOverLay");

        Overlay.SetActive(false);
    }

    public void ShowEmailDialog(){

        if (EmailDialog == null){
            EmailDialog = FindChildObject(canvas,"EmailDialog");
        }


        EmailDialog.SetActive(true);
    }

    public void HideEmailDialog()
    {
        if (EmailDialog == null){
            EmailDialog = FindChildObject(canvas,"EmailDialog");
        }

        EmailDialog.SetActive(false);
    }

    public void ShowVerifyDialog(){
        if (VerifyDialog == null){
            VerifyDialog = FindChildObject(canvas,"VerifyDialog");
        }
        VerifyDialog.SetActive(true);
    }

    public void HideVerifyDialog(){
        if (VerifyDialog == null){
            // Unlike the other methods, this one finds the Canvas again instead of using the
            // cached field.
            GameObject canvas = GameObject.Find("Canvas");
            VerifyDialog = FindChildObject(canvas,"VerifyDialog");
        }

        VerifyDialog.SetActive(false);
    }

    public void ShowComfirmLogoutDialog(){
        if (comfirmeLogoutDialog == null){
            comfirmeLogoutDialog = FindChildObject(canvas,"LogOutDialog");
        }
        comfirmeLogoutDialog.SetActive(true);
    }

    public void HideComfirmLogoutDialog(){

        if (comfirmeLogoutDialog == null){
            comfirmeLogoutDialog = FindChildObject(canvas,"LogOutDialog");
        }

        comfirmeLogoutDialog.SetActive(false);
    }

    public void ShowConfirmeQuitGame(){
        if (confirmeQuitGame == null){
            confirmeQuitGame = FindChildObject(canvas,"QuitGameDialog");
        }
        confirmeQuitGame.SetActive(true);
    }

    public void HideConfirmeQuitGame(){
        if (confirmeQuitGame == null){
            confirmeQuitGame = FindChildObject(canvas,"QuitGameDialog");
        }
        confirmeQuitGame.SetActive(false);
    }

    /// <summary>
    /// Searches the parent and every descendant depth-first, inactive ones included, and returns
    /// the first whose name matches exactly, or null when none matches.
    /// </summary>
    public static GameObject FindChildObject(GameObject parent, string name)
    {
        // Search through all the children
        foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
        {
            // Check if the name matches
            if (child.name == name)
                return child.gameObject;
        }

        // Return null if not found
        return null;
    }

    /// <summary>
    /// There is no lookup fallback here, so StatsDialog must be assigned in the Inspector.
    /// </summary>
    public void ShowStatsDialog(){
        StatsDialog.SetActive(true);
    }

    public void HideStatsDialog(){
        StatsDialog.SetActive(false);
    }
    public void ShowDepositeDialog(){
        DepositeDialog.SetActive(true);
    }
    public void HideDepositeDialog(){
        DepositeDialog.SetActive(false);
    }
}
