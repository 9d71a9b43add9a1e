/*
 * Keeps a set of Unity ProfilerRecorder counters for memory and draw calls. For each counter it
 * tracks the highest value ever seen and a highest value that can be reset. Instance creates a
 * persistent host object on first use. Init registers the recorders once, Update samples their
 * last values each frame, and OnDisable disposes them.
 */
using System;
using System.Collections.Generic;
using Unity.Profiling;
using UnityEngine;

namespace Elrizo.Legends.Performance
{
    public class ProfilerInfoWatcher : MonoBehaviour
    {
        public class ProfilerInfo
        {
            public string id;
            public ProfilerRecorder profilerRecorder;
            /// <summary>
            /// Both maxima start at long.MinValue so the first sample always replaces them. The max
            /// is never reset, while localMax is cleared by ClearLocalMax.
            /// </summary>
            public long max = long.MinValue;
            public long localMax = long.MinValue;
            public long dividerToPrint;
            public string unit;
            
            /// <summary>
            /// A divider other than 1 gives a float quotient; for example 3145728 over 0x100000
            /// prints "3 MB". A divider of 1 prints the raw integer, and the unit is added only
            /// when set.
            /// </summary>
            public string FormatValue(long value) {
                string print = null;
                if (dividerToPrint != 1)
                {
                    print = ((float) value / dividerToPrint).ToString();
                }
                else
                {
                    print = value.ToString();
                }

                if (unit != null)
                {
                    print = print + " " + unit;
                }
                
                return print;
            }
        } 
        
        [NonSerialized] public List<ProfilerInfo> profilers = new List<ProfilerInfo>();

        private ProfilerInfo _totalReservedMemoryRecorder;
        private ProfilerInfo _gcReservedMemoryRecorder;
        private ProfilerInfo _textureMemoryRecorder;
        private ProfilerInfo _videoMemoryRecorder;
        private ProfilerInfo _soundMemory;
        private ProfilerInfo _drawCalls;

        void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            // Init is reached from both OnEnable and the Instance getter. The count check makes
            // the second call return without registering the recorders twice.
            if (profilers.Count > 0) return;
            
            _totalReservedMemoryRecorder = StartNew(new ProfilerInfo()
            {
                id = "Memory", profilerRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Memory,
                    "Total Reserved Memory"), dividerToPrint = 0x100000, unit = "MB"
            });
            _gcReservedMemoryRecorder = StartNew(new ProfilerInfo()
            {
                id = "GCMemory", profilerRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Memory,
                    "GC Reserved Memory"), dividerToPrint = 0x100000, unit = "MB"
            });
            // The texture memory counter is only started in debug builds, so
            // _textureMemoryRecorder stays null in other builds.
            if (Debug.isDebugBuild)
            {
                _textureMemoryRecorder = StartNew(new ProfilerInfo()
                {
                    id = "TexMemory",
                    profilerRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Memory, "Texture Memory"),
                    dividerToPrint = 0x100000, unit = "MB"
                });
            }
            
            _videoMemoryRecorder = StartNew(new ProfilerInfo()
            {
                id = "VideoMemory",
                profilerRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Memory, "Video Used Memory"),
                dividerToPrint = 0x000001, unit = "MB"
            });
            _soundMemory = StartNew(new ProfilerInfo()
            {
                id = "SoundMemory",
                profilerRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Memory, "Audio Used Memory"),
                dividerToPrint = 0x100000, unit = "MB"
            });
            _drawCalls = StartNew(new ProfilerInfo()
            {
                id = "DrawCalls", profilerRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Render, "Draw Calls Count"),
                dividerToPrint = 0x000001
            });
        }

        private ProfilerInfo StartNew(ProfilerInfo profilerInfo)
        {
            profilers.Add(profilerInfo);
            return profilerInfo;
        }

        void OnDisable()
        {
            foreach (var profiler in profilers)
            {
                profiler.profilerRecorder.Dispose();
            }
        }

        void Update()
        {
            foreach (var info in profilers)
            {
                var value = info.profilerRecorder.LastValue;
                // Reads only the recorder's last value, so a peak counts only if it is the value
                // when Update samples.
                info.max = Math.Max(info.max, value);
                info.localMax = Math.Max(info.localMax, value);
            }
        }

        static ProfilerInfoWatcher _instance;

        public static ProfilerInfoWatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The host object persists across scene loads, and AddComponent runs OnEnable,
                    // and with it Init, before the explicit Init below.
                    GameObject gameObject = new GameObject("ProfilerInfoWatcher");
                    _instance = gameObject.AddComponent<ProfilerInfoWatcher>();
                    DontDestroyOnLoad(gameObject);
                    _instance.Init();
                }
                return _instance;
            }
        }

        public void ClearLocalMax()
        {
            foreach (var profiler in profilers)
            {
                profiler.localMax = long.MinValue;
            }
        }
    }
}
