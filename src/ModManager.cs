/*
 * Provides mod support through one persistent component that OnGameStart creates, setting the
 * debug, splash and AI takeover switches from a key=value file under the user's Documents folder.
 * Debug mode prepends Unity log messages to an on-screen box capped at 5000 characters. PlaySound
 * caches one ModdedSound per unit and sound type and queues it with false; Update then starts
 * queued sounds on a random source and drops entries whose playing state stops matching.
 */
using Elrizo.Legends.Services.Persistence;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// M O D    M A N A G E R
/// </summary>
public class ModManager : MonoBehaviour
{
    public static ModManager instance;

    public static bool isDebugMode;

    public static Dictionary<string, string> modProperties;


    public static bool skipSplashScreen;

    /// <summary>
    /// Prepends each message so the newest sits on top; cutting to the first 5000 characters drops
    /// the oldest text.
    /// </summary>
    public void Log(string logString, string stackTrace, LogType type)
    {
        output = logString;
        stack = stackTrace;
        myLog = output + "\n" + myLog;
        if (myLog.Length > 5000)
        {
            myLog = myLog.Substring(0, 5000);
        }
    }

    static string myLog = "";
    string output;
    string stack;
    void OnGUI()
    {
        if (isDebugMode)
        {
            // TextArea returns the possibly edited text, so edits persist until the next log
            // message.
            myLog = GUI.TextArea(new Rect(10, 10, Screen.width - 128, 128), myLog);
        }
    }

    private ModManager()
    {

    }

    public static void OnGameStart()
    {
        if (instance == null)
        {
            GameObject gameObject = new GameObject();
            gameObject.AddComponent<ModManager>();
            instance = gameObject.GetComponent<ModManager>();
        }
        // A player without the file has no mod properties.
        modProperties = LoadProperties(Path.Combine(GetModFolderPath(), "ModManager", "properties.txt"));
        // When the file has any entry, all three keys must exist and parse as true or false, or
        // this throws.
        if (modProperties != null && modProperties.Count > 0)
        {
            isDebugMode = bool.Parse(modProperties["debug_mode"]);
            skipSplashScreen = bool.Parse(modProperties["skip_splash_screen"]);
            Elrizo.Legends.Model.Game.Stage.TakeOverAICheat = bool.Parse(modProperties["take_over_ai"]);
        }
        DontDestroyOnLoad(instance.gameObject);
        if (isDebugMode)
        {
            Application.logMessageReceived += instance.Log;
        }
    }

    /// <summary>
    /// File.WriteAllText creates no folders, so the Debug folder must already exist.
    /// </summary>
    public static void SaveTextToDebugFolder(string fileName, string text)
    {
        if (isDebugMode)
        {
            File.WriteAllText(Path.Combine(GetModFolderPath(), "Debug", fileName + ".txt"), text);
        }
    }

    public static string GetModFolderPath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Games", "LOKR");
    }

    /// <summary>
    /// Returns null for a missing file; 'a = b=c' yields key 'a' and value 'b=c', lines without '='
    /// are skipped, and a repeated key keeps its last value.
    /// </summary>
    private static Dictionary<string, string> LoadProperties(string filePath)
    {
        Dictionary<string, string> properties = new Dictionary<string, string>();

        if (!File.Exists(filePath))
        {
            return null;
        }

        foreach (var line in File.ReadAllLines(filePath))
        {
            var trimmedLine = line.Trim();

            // Ignore empty lines and lines starting with #
            if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith("#"))
                continue;

            var parts = trimmedLine.Split(new[] { '=' }, 2); // Split at first '=' only

            if (parts.Length == 2)
            {
                properties[parts[0].Trim()] = parts[1].Trim();
            }
        }

        return properties;
    }

    public class ModdedSound
    {
        public bool isPlaying;
        public List<AudioSource> sources;

        public ModdedSound(string soundType, string unitId)
        {
            sources = new List<AudioSource>();
            GameObject gameObject = new GameObject("ModSound");
            DontDestroyOnLoad(gameObject);
            // EnumerateFiles yields full paths, so soundType is matched against the whole path;
            // each match gets its own AudioSource.
            foreach (string file in Directory.EnumerateFiles(Path.Combine(GetModFolderPath(), "Sounds", unitId)))
            {
                if (file.Contains(soundType))
                {
                    AudioSource audio = gameObject.AddComponent<AudioSource>();
                    sources.Add(audio);
                    Debug.Log(file);
                    // Path.Combine returns the last argument when it is absolute, so this reads
                    // the enumerated file itself.
                    byte[] bytes = File.ReadAllBytes(Path.Combine(GetModFolderPath(), "Sounds", unitId, file));
                    audio.clip = OpenWavParser.ByteArrayToAudioClip(bytes, "", false);
                    audio.volume = UserSettings.Get("ElrizoUserSoundFXVolumeEditorPref", 1f);
                }
            }
        }

        /// <summary>
        /// Integer Random.Range excludes the maximum: with 3 sources it picks 0, 1 or 2; volume is
        /// reread so setting changes apply.
        /// </summary>
        public void Play()
        {
            int index = UnityEngine.Random.Range(0, sources.Count);
            sources[index].volume = UserSettings.Get("ElrizoUserSoundFXVolumeEditorPref", 1f);
            sources[index].Play();
            isPlaying = true;
        }

        public bool IsSourcePlaying()
        {
            int numPlaying = 0;
            foreach(AudioSource source in sources)
            {
                if (source.isPlaying)
                {
                    numPlaying++;
                }
            }
            return numPlaying > 0;
        }

        public void StopAll()
        {
            foreach (AudioSource source in sources)
            {
                source.Stop();
            }
            isPlaying = false;
        }
    }

    /// <summary>
    /// Caches sounds by unitId+soundType; in playingSounds false means queued and true means
    /// started.
    /// </summary>
    Dictionary<string, ModdedSound> sounds = new Dictionary<string, ModdedSound>();
    Dictionary<ModdedSound, bool> playingSounds = new Dictionary<ModdedSound, bool>();
    public static string GetPortraitsPath()
    {
        return Path.Combine(GetModFolderPath(), "Portraits");
    }
    /// <summary>
    /// For unitId 'u1' and soundType 'hit' this ends in Sounds/u1/u1_hit.wav.
    /// </summary>
    public static string GetSoundPath(string soundType, string unitId)
    {
        return Path.Combine(GetModFolderPath(), "Sounds", unitId, unitId + "_" + soundType + ".wav");
    }

    /// <summary>
    /// Queuing a sound that is still audible sets false, which Update sees as a mismatch and
    /// removes without restarting.
    /// </summary>
    public void PlaySound(string soundType, string unitId)
    {
        if (!sounds.ContainsKey(unitId + soundType))
        {
            ModdedSound sound = new ModdedSound(soundType, unitId);
            sounds.Add(unitId + soundType, sound);
        }
        ModdedSound sound2 = sounds[unitId + soundType];
        if (!playingSounds.ContainsKey(sound2))
        {
            playingSounds.Add(sound2, false);
        }
        playingSounds[sound2] = false;
    }

    private void Update()
    {
        // Iterates a copy because the loop removes and reassigns entries.
        foreach(var kvp in new Dictionary<ModdedSound, bool>(playingSounds))
        {
            ModdedSound key = kvp.Key;
            bool value = kvp.Value;

            // A started sound gone silent, or a queued one still audible, is dropped; a queued
            // silent one with a clear flag is replayed.
            if(key.IsSourcePlaying() != value)
            {
                playingSounds.Remove(key);
                key.isPlaying = false;
            } else if (!key.isPlaying)
            {
                key.StopAll();
                key.Play();
                playingSounds[key] = true;
            }
        }
    }
}
