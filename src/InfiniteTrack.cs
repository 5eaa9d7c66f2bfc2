using System.Collections;
using System.Collections.Generic;
using Evvezo.PianoVirtual;
using UnityEngine;

/// <summary>
/// The gameplay track: its theme and road model, the chart's notes, the obstacles placed from them,
/// and the music, played by the AudioSource on the same object.
/// </summary>
public class InfiniteTrack : MonoBehaviour
{
    public int ThemeIdCurrent;
    public AudioClip _currentSong;
    public int ReplayGame;

    private int roadModelId;
    private float obstacleDistance;
    private bool mInitState;

    public List<NoteData> Notes { get; private set; } = new List<NoteData>();
    public List<float> Obstacles { get; } = new List<float>();

    public void SetRoadModelById(int id)
    {
        roadModelId = id;
    }

    public void SetNoteData(List<NoteData> notes)
    {
        Notes = notes;
    }

    /// <summary>
    /// Builds the track over the next frame; GetmInitState tells when it is ready.
    /// </summary>
    public void StartGamePlay()
    {
        mInitState = false;
        Obstacles.Clear();
        StartCoroutine(InitTrack());
    }

    private IEnumerator InitTrack()
    {
        yield return null;
        mInitState = true;
    }

    public bool GetmInitState()
    {
        return mInitState;
    }

    /// <summary>
    /// Places an obstacle for the first note and then for each note that comes at least minNoteSync
    /// seconds after the note of the previous obstacle; each stands obstacleDistance track units
    /// before its note. Obstacles holds those notes' times.
    /// </summary>
    public void GenerateObstacle(float minNoteSync, float obstacleDistance)
    {
        this.obstacleDistance = obstacleDistance;
        Obstacles.Clear();
        foreach (NoteData note in Notes)
        {
            if (Obstacles.Count == 0 || note.time - Obstacles[Obstacles.Count - 1] >= minNoteSync)
            {
                Obstacles.Add(note.time);
            }
        }
    }

    public IEnumerator PlayMusic()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = _currentSong;
        source.Play();
        yield break;
    }
}
