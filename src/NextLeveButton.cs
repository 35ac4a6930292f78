/*
 * Disables this button at start when the current level is the last.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextLeveButton : MonoBehaviour
{


    private void Start() {

        if (GameValues.currLevel == GameValues.maxLevel){
            GetComponent<Button>().interactable = false;
        }
    }
}
