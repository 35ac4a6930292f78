/*
 * Hides the profile and level-selection panels and shows the start menu, using the three objects
 * Scenes assigns to its fields.
 */
using UnityEngine;

public class UImanager : MonoBehaviour
{
    [SerializeField] private GameObject Profile, LevelSelection, StartMenu;

    public void HideProfile()
    {
        Profile.SetActive(false);
    }

    public void HidLevelSelection()
    {
        LevelSelection.SetActive(false);
    }

    public void ShowStartmenu()
    {
        StartMenu.SetActive(true);
    }
}
