using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for the level's own play, which is not in these files: it hands the scripts only a
/// coin collected and the level's end with the typed number of stars.
/// </summary>
public class LevelPlay : MonoBehaviour
{
    [SerializeField] private InputField Stars;
    [SerializeField] private Text Progress;

    private void Update()
    {
        Progress.text = "Level " + GameValues.currLevel + ", coins " + GameValues.coinsColectedInLevel.Count;
    }

    public void CollectCoin()
    {
        string section = GameValues.currLevel <= 12 ? "moon" : GameValues.currLevel <= 24 ? "mars" : "spaceStation";
        GameValues.coinsColectedInLevel.Add(new CoinCollected { section = section });
        AudioManager.instance.PlaySFX("Coin");
    }

    public void EndLevel()
    {
        int.TryParse(Stars.text, out int stars);
        GetComponent<ClearLevelHandler>().ClearLevel(new List<LevelCleared> { new LevelCleared(GameValues.currLevel, stars, GameValues.coinsColectedInLevel.Count) });
    }
}
