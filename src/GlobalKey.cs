/*
 * Returns the key strings held by a GameKey component, loading the GameKey prefab from Resources
 * on the first request and caching its component in gamekey; Start also attaches GlobalData.
 */
using RenbeVik.GMConsole;
using UnityEngine;

public class GlobalKey : SingletonMono<GlobalKey>
{
    public GameKey gamekey;
    void Start()
    {
        gameObject.AddComponent<GlobalData>();
    }   

    public string GetGlobalKey()
    {
        if (gamekey == null)
        {
            GameObject go = Resources.Load("GameKey") as GameObject;
            if (go != null)
            {
                gamekey = go.GetComponent<GameKey>();
            }
        }
        return gamekey.key;
    }
	
	public string GetMidiKey()
    {
        // Shares the gamekey cache with GetGlobalKey, so once either method sets it, neither loads
        // again.
        if (gamekey == null)
        {
            GameObject go = Resources.Load("GameKey") as GameObject;
            if (go != null)
            {
                gamekey = go.GetComponent<GameKey>();
            }
        }
        return gamekey.midiKey;
    }
}
