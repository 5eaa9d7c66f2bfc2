using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;

namespace Evvezo.PianoVirtual
{
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard,
        Expert,
        Expert_Plus
    }

    /// <summary>
    /// A content song's chart tab, numbered from one.
    /// </summary>
    public enum TabMidi
    {
        TabOne = 1,
        TabTwo,
        TabThree,
        TabFour,
        TabFive
    }

    /// <summary>
    /// A note of the chart: its lane and its time in seconds from the song's start.
    /// </summary>
    [Serializable]
    public class NoteData
    {
        public int stringIndex;
        public float time;
    }

    public static class NoteGeneration
    {
        /// <summary>
        /// Reads the chart of a MIDI file at one difficulty. Each difficulty reads one octave of note
        /// numbers (Easy from 60, Normal 72, Hard 84, Expert 96, Expert_Plus 108); a note's
        /// stringIndex is its number less that base, its time in seconds through the file's tempo
        /// map. The notes come in time order. Bytes that are no MIDI file go to onError.
        /// </summary>
        public static void LoadFileContent(byte[] bytes, Difficulty difficulty, Action<List<NoteData>> onSuccess, Action<string> onError)
        {
            MidiFile midiFile;
            try
            {
                midiFile = new MidiFile(new MemoryStream(bytes ?? new byte[0]), false);
            }
            catch (Exception e)
            {
                onError(e.Message);
                return;
            }

            int baseNote = 60 + 12 * (int)difficulty;
            var events = Enumerable.Range(0, midiFile.Tracks).SelectMany(track => midiFile.Events[track]).ToList();
            var tempos = events.OfType<TempoEvent>().OrderBy(tempo => tempo.AbsoluteTime).ToList();
            var notes = events.OfType<NoteOnEvent>()
                .Where(note => note.CommandCode == MidiCommandCode.NoteOn && note.Velocity > 0)
                .Where(note => note.NoteNumber >= baseNote && note.NoteNumber < baseNote + 12)
                .OrderBy(note => note.AbsoluteTime)
                .Select(note => new NoteData
                {
                    stringIndex = note.NoteNumber - baseNote,
                    time = (float)Seconds(note.AbsoluteTime, tempos, midiFile.DeltaTicksPerQuarterNote)
                })
                .ToList();
            onSuccess(notes);
        }

        private static double Seconds(long tick, List<TempoEvent> tempos, int ticksPerQuarter)
        {
            double seconds = 0;
            long lastTick = 0;
            double microsecondsPerQuarter = 500000;
            foreach (var tempo in tempos.TakeWhile(tempo => tempo.AbsoluteTime < tick))
            {
                seconds += (tempo.AbsoluteTime - lastTick) * microsecondsPerQuarter / ticksPerQuarter / 1e6;
                lastTick = tempo.AbsoluteTime;
                microsecondsPerQuarter = tempo.MicrosecondsPerQuarterNote;
            }
            return seconds + (tick - lastTick) * microsecondsPerQuarter / ticksPerQuarter / 1e6;
        }
    }
}
