/*
 * Holds a SaveData in a field named state, so its JSON nests the data under that key.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

[System.Serializable]
public class StateWrapper
{
    public SaveData state;
    public StateWrapper(SaveData state)
    {
        this.state = state;
    }
}
