using UnityEngine;

/// <summary>
/// Does the Unity player's part: builds the scenes and runs them on typed input, starting with
/// "MainMenu". Options: -screen-width and -screen-height.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Player.Run("MainMenu", args);
    }
}
