/*
 * Keeps one LevelMap, created with the component, and returns that same instance from getMap to
 * every caller.
 */
using UnityEngine;
[ExecuteInEditMode]
public class LevelSaverLoader : MonoBehaviour {

    public string SaveLoadName;
    public ObjectsManager manager;
    LevelMap map = new LevelMap();

    public LevelSaverLoader() { }

    public LevelMap getMap() { return map; }

    void Start() {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
