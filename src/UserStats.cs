using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the signed-in user's name and coins; filled each time the stats dialog opens and after a
/// name change.
/// </summary>
public class UserStats : MonoBehaviour
{
    [SerializeField] private Text UserName;
    [SerializeField] private Text Coins;

    private void OnEnable()
    {
        UpdateValues();
    }

    public void UpdateValues()
    {
        UserName.text = APImanager.user.username;
        Coins.text = APImanager.user.coinsBalance.ToString();
    }
}
