/*
 * Queues sound files in four priority levels and plays them one at a time on a BackgroundWorker,
 * calling back after each play. AddSound files a Sound under its level, registers its callback and
 * tries to start playback; if a sound is already playing it just waits, since each completion
 * calls PlaySoundFromCollection again. Each completion adds one to the key's play count, reports
 * the key, remaining plays and level size to the callback, and drops a sound that has reached a
 * positive PlayCount. The next sound comes from a higher non-empty level if one exists, otherwise
 * from the next entry of the current level, wrapping around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Media;
using System.ComponentModel;

namespace WelneTro.Utility.SoundManage
{
    /// <summary>
    /// One queued sound; Key ties it to its entries in the level dictionaries, the play-count map
    /// and the callback map.
    /// </summary>
    internal class Sound
    {
        public string Key { get; set; }
        public String FilePath { get; set; }
        public SoundLevel Level { get; set; }
        /// <summary>
        /// Number of completed plays after which the sound is removed; zero or a negative value
        /// never passes the positive-count check on completion, so such a sound repeats until
        /// Remove or Clear.
        /// </summary>
        public int PlayCount { get; set; }
    }

    public class SoundManage
    {
        /// <summary>
        /// Callback run after each play, given an array of the key, PlayCount minus plays so far,
        /// and the number of sounds in that sound's level. For PlayCount 0 the second value is
        /// negative, for example -1 after the first play.
        /// </summary>
        public delegate void DelPlaySoundEnd(Object[] pars);
        /// <summary>
        /// Single shared instance, created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static SoundManage s_singleSoundManage;
        /// <summary>
        /// Sound most recently started; it stays set between plays so the next pick can rotate from
        /// it, and when null the next pick starts from the top level.
        /// </summary>
        private Sound m_playingSound;
        /// <summary>
        /// One dictionary per level; a key is unique within a level, but AddSound does not remove
        /// it from the other levels.
        /// </summary>
        private Dictionary<string, Sound> m_highesterListSounds = new Dictionary<string, Sound>();
        private Dictionary<string, Sound> m_middleListSounds = new Dictionary<string, Sound>();
        private Dictionary<string, Sound> m_normalListSounds = new Dictionary<string, Sound>();
        private Dictionary<string, Sound> m_lowListSounds = new Dictionary<string, Sound>();

        /// <summary>
        /// Completed plays per key, shared by every level holding that key; an entry is added with
        /// 0 just before a sound starts and removed when the sound finishes its PlayCount.
        /// </summary>
        private Dictionary<string, int> m_soundPlayedCount = new Dictionary<string, int>();
        /// <summary>
        /// Callback per key, replaced on each AddSound; a null value is accepted and is skipped on
        /// completion.
        /// </summary>
        private Dictionary<string, DelPlaySoundEnd> m_soundPlayEndAction = new Dictionary<string, DelPlaySoundEnd>();
        /// <summary>
        /// The only player; while it is busy no other sound can start, which is what makes playback
        /// one sound at a time.
        /// </summary>
        private BackgroundWorker m_bwPlayingSound;

        /// <summary>
        /// Wires the worker so DoWork plays a file and RunWorkerCompleted does the bookkeeping and
        /// starts the next sound.
        /// </summary>
        private SoundManage()
        {
            m_bwPlayingSound = new BackgroundWorker();
            m_bwPlayingSound.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_bwPlayingSound_RunWorkerCompleted);
            m_bwPlayingSound.DoWork += new DoWorkEventHandler(m_bwPlayingSound_DoWork);
        }

        public static SoundManage GetInstance()
        {
            if (s_singleSoundManage == null)
            {
                s_singleSoundManage = new SoundManage();
            }
            return s_singleSoundManage;
        }

        /// <summary>
        /// Drops the key from every level and from the count and callback maps. If that sound is
        /// current, only the reference is cleared: audio already playing runs to its end, after
        /// which completion finds no current sound, skips counting and the callback, and picks from
        /// the top level.
        /// </summary>
        public void Remove(string key)
        {
            try
            {
                if (m_highesterListSounds.ContainsKey(key))
                {
                    m_highesterListSounds.Remove(key);
                }
                if (m_middleListSounds.ContainsKey(key))
                {
                    m_middleListSounds.Remove(key);
                }

                if (m_normalListSounds.ContainsKey(key))
                {
                    m_normalListSounds.Remove(key);
                }
                if (m_lowListSounds.ContainsKey(key))
                {
                    m_lowListSounds.Remove(key);
                }

                if (m_soundPlayedCount.ContainsKey(key))
                {
                    m_soundPlayedCount.Remove(key);
                }

                if (m_soundPlayEndAction.ContainsKey(key))
                {
                    m_soundPlayEndAction.Remove(key);
                }
                if (m_playingSound != null && m_playingSound.Key == key)
                {
                    m_playingSound = null;
                }
            }
            catch (Exception)
            {
            }
         
        }

        /// <summary>
        /// Empties all queues and maps; a sound already playing still finishes, and the completion
        /// that follows finds nothing left to play.
        /// </summary>
        public void Clear()
        {
            try
            {
                m_highesterListSounds.Clear();
                m_middleListSounds.Clear();
                m_normalListSounds.Clear();
                m_lowListSounds.Clear();

                m_soundPlayedCount.Clear();
                m_soundPlayEndAction.Clear();
                m_playingSound = null;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Queues or replaces a sound and tries to play at once. Re-adding a key whose count entry
        /// still exists keeps that count, so a key played twice and re-added with PlayCount 5 has
        /// three plays left.
        /// </summary>
        public void AddSound(string key, String filePath, SoundLevel level, int playcount, DelPlaySoundEnd action)
        {
            try
            {
                Sound sound = new Sound();
                sound.FilePath = filePath;
                sound.Level = level;
                sound.PlayCount = playcount;
                sound.Key = key;

                // A level outside the four enum values matches no case, so the sound is stored in
                // no level but its callback is still registered below.
                switch (level)
                {
                    case SoundLevel.HighLevel:
                        if (m_highesterListSounds.Count == 0)
                        {
                            m_highesterListSounds = new Dictionary<string, Sound>();
                        }
                        if (m_highesterListSounds.ContainsKey(key))
                        {
                            m_highesterListSounds.Remove(key);
                        }
                        m_highesterListSounds.Add(key, sound);
                        break;
                    case SoundLevel.MiddleLevel:
                        if (m_middleListSounds.Count == 0)
                        {
                            m_middleListSounds = new Dictionary<string, Sound>();
                        }
                        if (m_middleListSounds.ContainsKey(key))
                        {
                            m_middleListSounds.Remove(key);
                        }
                        m_middleListSounds.Add(key, sound);
                        break;
                    case SoundLevel.NormalLevel:
                        if (m_normalListSounds.Count == 0)
                        {
                            m_normalListSounds = new Dictionary<string, Sound>();
                        }
                        if ( m_normalListSounds.ContainsKey(key))
                        {
                            m_normalListSounds.Remove(key);
                        }
                        m_normalListSounds.Add(key, sound);
                        break;
                    case SoundLevel.LowLevel:
                        if (m_lowListSounds.Count == 0)
                        {
                            m_lowListSounds = new Dictionary<string, Sound>();
                        }
                        if ( m_lowListSounds.ContainsKey(key))
                        {
                            m_lowListSounds.Remove(key);
                        }
                        m_lowListSounds.Add(key, sound);
                        break;

                }
                // The callback map is keyed only by key, so this replaces any callback registered
                // for the same key at another level.
                if (m_soundPlayEndAction.ContainsKey(key))
                {
                    m_soundPlayEndAction.Remove(key);
                }
                m_soundPlayEndAction.Add(key, action);

                // Returns at once while the worker is busy; the new sound is then reached from the
                // completion handler.
                PlaySoundFromCollection();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Picks and starts the next sound. The busy check keeps RunWorkerAsync from being called
        /// on a running worker; when it returns early, the running sound's completion calls back
        /// here.
        /// </summary>
        private void PlaySoundFromCollection()
        {
            try
            {
                if (m_bwPlayingSound.IsBusy) return;
                if (m_playingSound != null)
                {
                    // A higher-level sound only takes over between plays: one added during a lower
                    // sound's play is started after that play ends.
                    if (IsExistHigherSound(m_playingSound))
                    {
                        // Jumps to the first entry of the highest non-empty level; for example,
                        // with a Normal sound current and a Middle one added, the Middle one is
                        // next.
                        m_playingSound = GetHigherSound();
                        // A higher sound that already has a count entry keeps it.
                        if (!m_soundPlayedCount.ContainsKey(m_playingSound.Key))
                        {
                            m_soundPlayedCount.Add(m_playingSound.Key, 0);
                        }
                        PlaySound(m_playingSound.FilePath);
                    }
                    else
                    {
                        // No higher level is waiting, so rotate within the current level; with a
                        // single sound in the level the same sound replays.
                        m_playingSound = GetNextSoundFromSameLevel();
                        if (!m_soundPlayedCount.ContainsKey(m_playingSound.Key))
                        {
                            m_soundPlayedCount.Add(m_playingSound.Key, 0);
                        }
                        PlaySound(m_playingSound.FilePath);
                    }
                }
                else
                {
                    // Nothing current: start from the first entry of the highest non-empty level,
                    // or do nothing if all four are empty.
                    m_playingSound = GetHigherSound();
                    if (m_playingSound != null)
                    {
                        if (!m_soundPlayedCount.ContainsKey(m_playingSound.Key))
                        {
                            m_soundPlayedCount.Add(m_playingSound.Key, 0);
                        }
                        PlaySound(m_playingSound.FilePath);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Advances m_playingSound to the entry after it in its level's enumeration order and
        /// returns it. With entries A, B, C and B current, the loop marks state on B and takes C;
        /// with C current, C is the last key and the count is 3, so it wraps to A. A lone entry, an
        /// empty level, or a key not found in its level leaves the current sound unchanged.
        /// </summary>
        private Sound GetNextSoundFromSameLevel()
        {
            try
            {
                // Set to 1 once the loop has passed the current key, so the entry that follows is
                // the one taken.
                var state=0;
                switch (m_playingSound.Level)
                {
                    case SoundLevel.HighLevel:
                        if (m_playingSound.Key == m_highesterListSounds.LastOrDefault().Key)
                        {
                            if (m_highesterListSounds.Count > 1)
                            {
                                m_playingSound = m_highesterListSounds.FirstOrDefault().Value;
                            }
                        }
                        else
                        {

                            foreach (var o in m_highesterListSounds)
                            {
                                if (state == 1)
                                {
                                    m_playingSound = o.Value;
                                    break;
                                }
                                if (o.Key == m_playingSound.Key)
                                {
                                    state = 1;
                                }
                            }
                        }
                        break;
                    case SoundLevel.MiddleLevel:
                            if (m_playingSound.Key == m_middleListSounds.LastOrDefault().Key)
                            {
                                if (m_middleListSounds.Count > 1)
                                {
                                    m_playingSound = m_middleListSounds.FirstOrDefault().Value;
                                }
                            }
                            else
                            {
                                foreach (var o in m_middleListSounds)
                                {
                                    if (state == 1)
                                    {
                                        m_playingSound = o.Value;
                                        break;
                                    }
                                    if (o.Key == m_playingSound.Key)
                                    {
                                        state = 1;
                                    }
                                }
                            }
                        break;
                    case SoundLevel.NormalLevel:
                        if (m_playingSound.Key == m_normalListSounds.LastOrDefault().Key)
                        {
                            if (m_normalListSounds.Count > 1)
                            {
                                m_playingSound = m_normalListSounds.FirstOrDefault().Value;
                            }
                        }
                        else
                        {
                            foreach (var o in m_normalListSounds)
                            {
                                if (state == 1)
                                {
                                    m_playingSound = o.Value;
                                    break;
                                }
                                if (o.Key == m_playingSound.Key)
                                {
                                    state = 1;
                                }
                            }
                        }
                        break;
                    case SoundLevel.LowLevel:
                        if (m_playingSound.Key == m_lowListSounds.LastOrDefault().Key)
                        {
                            if (m_lowListSounds.Count > 1)
                            {
                                m_playingSound = m_lowListSounds.FirstOrDefault().Value;
                            }
                        }
                        else
                        {
                            foreach (var o in m_lowListSounds)
                            {
                                if (state == 1)
                                {
                                    m_playingSound = o.Value;
                                    break;
                                }
                                if (o.Key == m_playingSound.Key)
                                {
                                    state = 1;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
            return m_playingSound;
        }
        /// <summary>
        /// Tells whether the highest non-empty level among High, Middle and Normal ranks above the
        /// given sound, using the enum's numeric order; Low is not checked since nothing ranks
        /// below it. Example: High empty and Middle non-empty gives true for a Normal sound and
        /// false for a Middle sound.
        /// </summary>
        private Boolean IsExistHigherSound(Sound sound)
        {
            if (m_highesterListSounds.Count > 0)
            {
                if (sound.Level < SoundLevel.HighLevel)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (m_middleListSounds.Count > 0)
            {
                if (sound.Level < SoundLevel.MiddleLevel)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (m_normalListSounds.Count > 0)
            {
                if (sound.Level < SoundLevel.NormalLevel)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// First entry of the highest non-empty level in that dictionary's enumeration order, or
        /// null when every level is empty.
        /// </summary>
        private Sound GetHigherSound()
        {
            Sound sound = null;
            try
            {
                if (m_highesterListSounds.Count > 0)
                {
                    var sounds=m_highesterListSounds.FirstOrDefault();
                    sound = sounds.Value;
                }
                else if (m_middleListSounds.Count > 0)
                {
                    var sounds=m_middleListSounds.FirstOrDefault();
                    sound = sounds.Value;
                }
                else if (m_normalListSounds.Count > 0)
                {
                    var sounds=m_normalListSounds.FirstOrDefault();
                    sound = sounds.Value;
                }
                else if (m_lowListSounds.Count > 0)
                {
                    var sounds=m_lowListSounds.FirstOrDefault();
                    sound = sounds.Value;
                }
            }
            catch (Exception)
            {

            }
            return sound;
        }


        /// <summary>
        /// Removes the sound only from the dictionary of its own level; its count and callback
        /// entries are removed by the caller.
        /// </summary>
        private void RemoveSoundFromCollection(Sound sound)
        {
            try
            {
                switch (sound.Level)
                {
                    case SoundLevel.HighLevel:
                        m_highesterListSounds.Remove(sound.Key);
                        break;
                    case SoundLevel.MiddleLevel:
                        m_middleListSounds.Remove(sound.Key);
                        break;
                    case SoundLevel.NormalLevel:
                        m_normalListSounds.Remove(sound.Key);
                        break;
                    case SoundLevel.LowLevel:
                        m_lowListSounds.Remove(sound.Key);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts playback on a worker thread; callers check IsBusy first because the worker
        /// accepts only one run at a time.
        /// </summary>
        private void PlaySound(string filePath)
        {
            m_bwPlayingSound.RunWorkerAsync(filePath);
        }
        /// <summary>
        /// Runs on a worker thread; exceptions from playback are swallowed here, so completion
        /// still runs and counts the attempt as a play.
        /// </summary>
        private void m_bwPlayingSound_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string filePath=e.Argument.ToString ();
                PlaySoundInThread(filePath);
                
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Bookkeeping after a play ends, then the next pick. The worker is no longer busy when
        /// this event is raised, so PlaySoundFromCollection can start the next run from here.
        /// </summary>
        private void m_bwPlayingSound_RunWorkerCompleted(object sender,RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (m_playingSound != null)
                {
                    // Counts the finished play against the entry added before the sound started; a
                    // missing file counts too, because PlaySoundInThread returns at once.
                    m_soundPlayedCount[m_playingSound.Key] = m_soundPlayedCount[m_playingSound.Key] + 1;
                    var invoke = m_soundPlayEndAction[m_playingSound.Key];
                    if (invoke != null)
                    {
                        // Example: PlayCount 3 gives 2 after the first play and 0 after the third.
                        var remainder = m_playingSound.PlayCount - m_soundPlayedCount[m_playingSound.Key];
                        // Taken before the finished sound is removed below, so a sound on its last
                        // play is still included in the level size.
                        var remainder1 = 0;
                        switch (m_playingSound.Level)
                        {
                            case SoundLevel.HighLevel:
                                remainder1 = m_highesterListSounds.Count;
                                break;
                            case SoundLevel.MiddleLevel:
                                remainder1 = m_middleListSounds.Count;
                                break;
                            case SoundLevel.NormalLevel:
                                remainder1 = m_normalListSounds.Count;
                                break;
                            case SoundLevel.LowLevel:
                                remainder1 = m_lowListSounds.Count;
                                break;
                            default:
                                remainder1 = 0;
                                break;
                        }
                        Object[] sounds = new Object[] { m_playingSound.Key, remainder, remainder1 };
                        invoke(sounds);
                    }
                    // Removes a sound exactly when its count reaches a positive PlayCount;
                    // clearing m_playingSound makes the next pick start from the top level rather
                    // than rotating.
                    if (m_playingSound.PlayCount > 0 && m_soundPlayedCount[m_playingSound.Key] == m_playingSound.PlayCount)
                    {
                        m_soundPlayEndAction.Remove(m_playingSound.Key);
                        m_soundPlayedCount.Remove(m_playingSound.Key);
                        RemoveSoundFromCollection(m_playingSound);
                        m_playingSound = null;
                    }
                }
                PlaySoundFromCollection();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Blocks the worker thread until the file has played; a path that does not exist is
        /// skipped, and the run still ends normally.
        /// </summary>
        private void PlaySoundInThread(string filePath)
        {
            if (!File.Exists(filePath)) return;
            SoundPlayer soundPlayer = new SoundPlayer(filePath);
            soundPlayer.PlaySync();
        }

        
    }


    /// <summary>
    /// Declared from lowest to highest so the numeric values rank priority; IsExistHigherSound
    /// compares levels with &lt;, so reordering the members changes which sounds are taken first.
    /// </summary>
    public enum SoundLevel
    {
        LowLevel,
        NormalLevel,
        MiddleLevel,
        HighLevel
    }
}
