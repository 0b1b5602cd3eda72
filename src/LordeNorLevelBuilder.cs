/*
 * Keeps one instance alive across scene loads, destroying any later copy, and serves the level
 * list from its settings object: the whole list, a random entry, or the first match by scene name
 * or display name, with null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class LordeNorLevelBuilder : MonoBehaviour {
    public static LordeNorLevelBuilder instance;
    public LevelBuilderSettings ScriptRef;

    private void Awake() {
        if (!instance) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }
    public List<TaldetoLevel> GetLevels() {
        return ScriptRef.levels;
    }
    public TaldetoLevel GetRandomLevel() {
        // Random.Range with int bounds excludes the upper one, so 3 levels give index 0, 1 or 2.
        // An empty list gives index 0, which is out of range.
        return ScriptRef.levels[UnityEngine.Random.Range(0, ScriptRef.levels.Count)];
    }

    public TaldetoLevel GetLevelByUnityName(string ID) {
        return ScriptRef.levels.Find(x => x.SceneUnityName == ID);
    }

    public TaldetoLevel GetLevelByFriendlyName(string ID) {
        return ScriptRef.levels.Find(x => x.Name == ID);
    }
}
