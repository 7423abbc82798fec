/*
 * Plays note text through AudioManager. A background song loops as one coroutine per song id, and
 * each PlaySingleNote call plays one step of the button-sound song. A note cell can hold a volume
 * tag, chords joined by '|' and timed steps joined by ','; Play splits these, and PlayNoteData
 * sets the channel volume and plays the sound named by the note. Static fields keep the
 * single-note cursor, channel volumes and play flags across instances. Awake must run first, since
 * it sets Instance, the song service and the button sound data.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using EvroVan.Service;
using System.Text.RegularExpressions;
using EvroVan.Game;
using static EvroVan.Common.Constant;
using EvroVan.VO;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Audio;
using EvroVan.Manager.Resource;

namespace EvroVan.Manager
{
    public class SongManager : MonoBehaviour
    {
        /// <summary>
        /// Group 1 is an optional volume tag such as "&lt;V80&gt;", and group 2 the note after it,
        /// which is compared with "0" to find rests.
        /// </summary>
        static Regex noteRegex = new Regex(@"(<V\d+>)?(.*)");
        static int bgSongId = 10002;
        /// <summary>
        /// Volume per channel index, shared by every song: a channel starts at 1 and keeps the last
        /// tagged volume until another tag changes it.
        /// </summary>
        static readonly Dictionary<int, float> channelVolume = new Dictionary<int, float>();
        static SongPlayData buttonSoundData;
        /// <summary>
        /// Cursor for PlaySingleNote: the section index and the note index within that section.
        /// </summary>
        static int lastPlaySectionIndex = 0;
        static int lastPlayIndex = 0;
        static int lastPlaySongId = -1;
        public static SongManager Instance;
        ISongService songService;
        string audioBasePath = "audios";

        /// <summary>
        /// True while a song's background loop should play; StopBackgroundSong sets it false, which
        /// stops IntervalPlay from starting new notes.
        /// </summary>
        private static Dictionary<int, bool> playState = new Dictionary<int, bool>();

        /// <summary>
        /// The running background loop per song id, stopped by StopBackgroundSong.
        /// </summary>
        private readonly Dictionary<int, Coroutine> playCoroutines = new Dictionary<int, Coroutine>();

        private void Awake()
        {
            Instance = this;

            songService = Facade.SongService;
            buttonSoundData = JsonManager.Load<SongPlayData>(ConfigResourceName.ButtonSound);
            Debug.LogFormat("buttonSoundData:{0}", buttonSoundData);
        }

        private void PlayNoteData(InstrumentType type, int channel, string singleNoteData)
        {
            if(!channelVolume.ContainsKey(channel))
            {
                channelVolume[channel] = 1;
            }
            string singleNote = singleNoteData;
            // Example: "<V80>C4" takes "80" between "<V" and ">", sets the channel volume to 0.8
            // and plays "C4". A "0" after the tag is a rest that plays nothing but still changes
            // the volume.
            if(singleNoteData.StartsWith("<V"))
            {
                string volumeStr = singleNoteData.Substring(singleNoteData.IndexOf("<V") + 2, singleNoteData.IndexOf(">")-singleNoteData.IndexOf("<V") - 2);
                channelVolume[channel] = System.Convert.ToSingle(volumeStr) / 100;
                singleNote = singleNoteData.Substring(singleNoteData.IndexOf(">") + 1);
            }
            if(singleNote == "0")
            {
                return;
            }

            
            // The sound is looked up under "audios/" plus the instrument type name in lower case.
            string path = this.audioBasePath +"/" + type.ToString().ToLower();
            
            AudioManager.Instance.SoundPlay(path, singleNote, channelVolume[channel]);
        }
        
        public IEnumerator Play(InstrumentType type, string noteData, int channel, int speed)
        {
            if (noteData.Equals("0"))
            {
                yield break;
            }
            else
            {
                if (noteData.Contains(","))
                {
                    string[] steps = noteData.Split(',');
                    float waitSeconds = 0;
                    if (steps.Length > 1)
                    {
                        // The step time spreads the section speed, in milliseconds, over the
                        // steps. "C4,D4|E4,F4" at speed 600 gives 600/(1000*3) = 0.2 s: it plays
                        // C4, waits, plays D4 and E4 together, waits, then plays F4, with no wait
                        // after the last step.
                        waitSeconds = speed / (1000f * steps.Length);
                    }
                    for (int i = 0; i < steps.Length; i++)
                    {
                        string note = steps[i];
                        string[] chord = note.Split('|');
                        foreach (var str in chord)
                        {
                            PlayNoteData(type, channel, str);
                        }
                        if (steps.Length > 1 && i < steps.Length - 1)
                        {
                            yield return new WaitForSeconds(waitSeconds);
                        }
                    }
                }
                else
                {
                    if (noteData.Contains("|"))
                    {
                        string[] chord = noteData.Split('|');
                        foreach (var str in chord)
                        {
                            PlayNoteData(type, channel, str);
                        }
                    }
                    else
                    {
                        PlayNoteData(type, channel, noteData);
                    }
                }
            }
        }  

        public void PlayBackgroundSong()
        {
            PlayBackgroundSong(bgSongId);
        }

        public void StopBackgroundSong()
        {
            StopBackgroundSong(bgSongId);
        }

        public void PlayBackgroundSong(int songId)
        {
            SongVO songVo = songService.GetSongVoBySongId(songId);
            if (playState.ContainsKey(songId))
            {
                bool state = playState[songId];
                // A song already flagged as playing is not started a second time.
                if (state)
                {
                    return;
                }
            }

            playState[songId] = true;
            
            SongPlayData playData = Facade.SongService.GetSongPlayDataBySongId(songVo.id);

            playCoroutines[songId] = StartCoroutine(IntervalPlay(songId, playData));
        }

        public void StopBackgroundSong(int songId)
        {
            playState[songId] = false;
            if (playCoroutines.TryGetValue(songId, out var coroutine))
            {
                StopCoroutine(coroutine);
                playCoroutines.Remove(songId);
            }
        }

        IEnumerator IntervalPlay(int songId, SongPlayData playData)
        {
            foreach(var section in playData.sections)
            {
                // Section speed is in milliseconds, e.g. 600 gives 0.6 s between steps; the raw
                // value also goes to Play, so a cell's ',' steps fit inside one section step.
                float speed = section.speed / 1000f;
                List<Instrument> instruments = section.instruments;
                int channelLength = instruments.Count;
                // The first instrument's note count sets the step count, so every instrument in a
                // section is expected to have at least that many notes.
                int noteLength = instruments[0].notes.Count;

                for (int noteIndex = 0; noteIndex < noteLength; noteIndex++)
                {
                    if (playState[songId])
                    {
                        for (var channelIndex = 0; channelIndex < channelLength; channelIndex++)
                        {
                            Instrument instrument = instruments[channelIndex];
                            string note = instrument.notes[noteIndex];
                            if (!note.Equals("0"))
                            {
                                // Each non-rest cell starts its own Play coroutine with the
                                // instrument's channel index, so all channels of a step sound
                                // together.
                                StartCoroutine(Play(instrument.type, note, channelIndex, section.speed));
                            }
                        }

                        yield return new WaitForSeconds(speed);
                    }
                }
            }

            // After its last step the song starts again from the first, until it is stopped.
            if (playState[songId])
            {
                playCoroutines[songId] = StartCoroutine(IntervalPlay(songId, playData));
            }
        }

        public void PlaySingleNote()
        {
            PlaySingleNote(buttonSoundData);
        }

        public void ResetSingleNote()
        {
            lastPlaySectionIndex = 0;
            lastPlayIndex = 0;
        }

        private void PlaySingleNote(int songId)
        {
            SongVO songVo = songService.GetSongVoBySongId(songId);
            if(songVo.id != lastPlaySongId)
            {
                lastPlaySongId = songVo.id;
                lastPlaySectionIndex = 0;
                lastPlayIndex = 0;
            }
            SongPlayData playData = Facade.SongService.GetSongPlayDataBySongId(songVo.id);
            PlaySingleNote(playData);
        }

        private void PlaySingleNote(SongPlayData playData)
        {
            Debug.Log("sectionIndex:" + lastPlaySectionIndex + ",playIndex:" + lastPlayIndex);

            int sectionLength = playData.sections.Count;
            // Past the last section, the cursor resets to the start and the call repeats.
            if (lastPlaySectionIndex >= sectionLength)
            {
                lastPlaySectionIndex = 0;
                lastPlayIndex = 0;
                PlaySingleNote(playData);
                return;
            }
            SongSection section = playData.sections[lastPlaySectionIndex];
            List<Instrument> instruments = section.instruments;
            if(instruments.Count == 0)
            {
                MoveToNextNote(sectionLength, 0);
                return;
            }

            int sectionNoteLength = instruments[0].notes.Count;
            // A note index at or past the section's length means the previous call played the last
            // step. MoveToNextNote then advances to the next section, or wraps to the first, and
            // the call repeats.
            if(lastPlayIndex >= sectionNoteLength)
            {
                MoveToNextNote(sectionLength, sectionNoteLength);
                PlaySingleNote(playData);
                return;
            }
            int channelLength = instruments.Count;

            bool find = false;
            for (var channelIndex = 0; channelIndex < channelLength; channelIndex++)
            {
                Instrument instrument = instruments[channelIndex];
                string note = instrument.notes[lastPlayIndex];
                Match match = noteRegex.Match(note);
                if(match.Success)
                {
                    string realNote = match.Groups[2].Value;
                    if(!realNote.Equals("0"))
                    {
                        find = true;
                        StartCoroutine(Play(instrument.type, note, channelIndex, section.speed));
                    }
                }
            }

            // Rests are skipped by retrying at the next step, so each press plays the next step
            // that has at least one sound.
            if(!find)
            {
                MoveToNextNote(sectionLength, sectionNoteLength);
                PlaySingleNote(playData);
                return;
            }

            // Example with 3 steps: after playing index 2 the cursor becomes 3. The next press
            // sees 3 >= 3, moves to the next section at index 0 and plays there.
            MoveToNextNote(sectionLength, sectionNoteLength);
        }

        private void MoveToNextNote(int sectionLength, int sectionNoteLength)
        {
            if (lastPlayIndex >= sectionNoteLength)
            {
                if (lastPlaySectionIndex + 1 < sectionLength)
                {
                    lastPlaySectionIndex++;
                    lastPlayIndex = 0;
                }
                else
                {
                    lastPlaySectionIndex = 0;
                    lastPlayIndex = 0;
                }
            }
            else
            {
                lastPlayIndex++;
            }
        }
    }
}
