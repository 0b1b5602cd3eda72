/*
 * Serializable level entry holding a display name, a scene name and a preview sprite.
 */
using System;
using UnityEngine;


[System.Serializable]
public class TaldetoLevel
{
    public string Name;
    public string SceneUnityName;
    public Sprite LevelOverallImage;
}
