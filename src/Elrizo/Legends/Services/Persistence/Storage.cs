using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;

namespace Elrizo.Legends.Services.Persistence {
    //Provides an interface to persist strings across game runs
    //macOS and Windows: It serializes strings to file.
    //iOS and tvOS: It uses NSUserDefaults
    public class Storage {
        internal const string LibName = "kuserdefaults-mac";

        #if UNITY_TVOS
        [DllImport ("libkuserdefaults", EntryPoint = "nsud_has_string")]
        #else
        [DllImport ("kuserdefaults-mac", EntryPoint = "nsud_has_string")]
        #endif
        static extern bool nsud_has_string(string key);

        #if UNITY_TVOS
        [DllImport ("libkuserdefaults", EntryPoint = "nsud_set_string")]
        #else
        [DllImport ("kuserdefaults-mac", EntryPoint = "nsud_set_string")]
        #endif
        static extern bool nsud_set_string(string key, string value, bool compress);

        #if UNITY_TVOS
        [DllImport ("libkuserdefaults", EntryPoint = "nsud_get_string")]
        #else
        [DllImport ("kuserdefaults-mac", EntryPoint = "nsud_get_string")]
        #endif
        static extern string nsud_get_string(string key);

        #if UNITY_TVOS
        [DllImport ("libkuserdefaults", EntryPoint = "nsud_remove_string")]
        #else
        [DllImport ("kuserdefaults-mac", EntryPoint = "nsud_remove_string")]
        #endif
        static extern void nsud_remove_string(string key);

        static Dictionary<int, string> slotsCache;
        static string settingsCache;
        static RuntimePlatform platform;

        static string KEY_SETTINGS = "settings";
        static string KEY_SLOT_PREFIX = "slot_";

        static bool DISABLE_CACHE = false;
        static Storage() {
            InvalidateCache();
            platform = Application.platform;
        }

        public static void InvalidateCache() {
            slotsCache = new Dictionary<int, string>();
            settingsCache = null;
        }

        public static string GetFsPath(string name) {
            return Application.persistentDataPath + "/" + name + "_steam.json";
        }

        static bool tvOS() { return platform == RuntimePlatform.tvOS; }
        static bool iOS() { return platform == RuntimePlatform.IPhonePlayer; }
        static bool macOS() { return platform == RuntimePlatform.OSXPlayer; }

        static bool HasImpl(string name) {
            try {
                if(tvOS() || iOS()) {
                    return nsud_has_string(name);
                } else {
                    return System.IO.File.Exists(GetFsPath(name));
                }
            } catch(Exception e) {
                Debug.Log("Error looking for " + name + ":" + e);
                return false;
            }
        }
        static string LoadImpl(string name) {
            try {
                if (tvOS() || iOS()) {
                    return (nsud_has_string(name) ? nsud_get_string(name) : null);
                }
                else {
                    return (System.IO.File.Exists(GetFsPath(name)) ? System.IO.File.ReadAllText(GetFsPath(name)) : null);
                }
            } catch(Exception e) {
                Debug.Log("Error loading " + name + ":" + e);
                return null;
            }
        }
        static bool SaveImpl(string name, string value) {
            try {
                if(value == null || value == "")
                    return false;
                if(tvOS() || iOS()) {
                    nsud_set_string(name, value, true);
                } else {     
                    System.IO.File.WriteAllText(GetFsPath(name), value);
                }
                return true;
            } catch(Exception e) {
                Debug.Log("Error writing " + name + ":" + e);
                return false;
            }
        }
        static bool DeleteImpl(string name) {
            try {
                if(tvOS() || iOS()) {
                    nsud_remove_string(name);
                }else {
                    System.IO.File.Delete(GetFsPath(name));
                }
                return true;
            } catch(Exception e) {
                Debug.Log("Error deleting " + name + ":" + e);
                return false;
            }
        }

        public static string LoadSettings(bool invalidateCache = false) {
            if (!DISABLE_CACHE && !invalidateCache && settingsCache != null) {
                return settingsCache;
            }

            // No cache, do down to the impl level
            settingsCache = LoadImpl(KEY_SETTINGS);

            // Return the result
            return settingsCache;
        }

        public static bool SaveSettings(string value) {
            settingsCache = value;
            return SaveImpl(KEY_SETTINGS, value);
        }

        public static string LoadSlot(int idx, bool invalidateCache = false) {
            if (!DISABLE_CACHE && !invalidateCache && slotsCache.ContainsKey(idx)) {
                return slotsCache[idx];
            }

            // No cache, do down to the impl level
            string str = LoadImpl(KEY_SLOT_PREFIX + String.Format("{0}", idx));

            // Cache the result if exists
            if (str == null) {
                slotsCache.Remove(idx);
            }
            else {
                slotsCache[idx] = str;
            }

            // Return the result
            return str;
        }

        public static bool SaveSlot(int idx, string value) {
            // Update cache
            if (value == null) {
                slotsCache.Remove(idx);
            } else {
                slotsCache[idx] = value;
            }

            return SaveImpl(KEY_SLOT_PREFIX + String.Format("{0}", idx), value);
        }

        public static bool DeleteSlot(int idx) {
            // Update cache
            slotsCache.Remove(idx);

            return DeleteImpl(KEY_SLOT_PREFIX + String.Format("{0}", idx));
        }

        public static bool HasSlot(int idx, bool ignoreCache = false) {
            if (!DISABLE_CACHE && !ignoreCache && slotsCache.ContainsKey(idx)) {
                return true;
            }

            return HasImpl(KEY_SLOT_PREFIX + String.Format("{0}", idx));
        }

        public static bool SaveSlotRaw(int idx, string suffix, string value) {
            if (tvOS()) {
                Debug.Log("SaveSlotRaw is silently ignored for tvOS. Skipping");
                return true;
            }
            return SaveImpl(KEY_SLOT_PREFIX + String.Format("{0}_", idx) + suffix, value);
        }

        public static string LoadSlotRaw(int idx, string suffix) {
            return LoadImpl(KEY_SLOT_PREFIX + String.Format("{0}_", idx) + suffix);
        }
    }
}
