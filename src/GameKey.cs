using UnityEngine;

public class GameKey : MonoBehaviour
{
    /// <summary>
    /// Empty until set on the "GameKey" prefab; GlobalKey returns this value unchanged.
    /// </summary>
    public string key = string.Empty;
	public string midiKey = "MIDI_KEY_PLACEHOLDER";

    void Start()
    {
		
    }

    // Update is called once per frame
    void Update()
    {

    }
}
