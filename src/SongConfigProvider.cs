/*
 * Plain serializable records for a song list: a wrapper holding an array of song items, each of
 * which exposes its settings as auto-properties.
 */
using System;

[System.Serializable]
public class InHouseAcmSongData
{
    /// <summary>
    /// Null until assigned, since no constructor creates the array.
    /// </summary>
    public AcmConfigSongItem[] songList { get; set; }
}

/// <summary>
/// Song Config Item
/// </summary>
[System.Serializable]
public class AcmConfigSongItem
{
    /// <summary>
    /// Every member here is an auto-property, and Unity's built-in serializer reads only fields, so
    /// these values need a serializer that handles properties.
    /// </summary>
    public int ID
    {
        get;
        set;
    }
    public string SongName
    {
        get;
        set;
    }

    public string Singer
    {
        get;
        set;
    }

    public int LevelUnlock
    {
        get;
        set;
    }

    public int DiamonUnlock
    {
        get;
        set;
    }

    public bool isLocal
    {
        get;
        set;
    }
    public string URLSongData
    {
        get;
        set;
    }
    public string URLNotesData
    {
        get;
        set;
    }
    public float Velocity
    {
        get;
        set;
    }
    public int ThemeId
    {
        get;
        set;
    }
    public bool isTutorial
    {
        get;
        set;
    }
    public float rotateScale
    {
        get;
        set;
    }
    public float rotateFrequency
    {
        get;
        set;
    }
    public int IdShow
    {
        get;
        set;
    }
}
