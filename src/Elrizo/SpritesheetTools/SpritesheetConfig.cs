/*
 * ScriptableObject asset holding spritesheet packing settings, with checks that the template file
 * and each variant's output directory exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elrizo.SpritesheetTools
{
    [CreateAssetMenu(fileName = "SpritesheetConfig", menuName = "Elrizo/Spritesheet/SpritesheetConfig")]
    public class SpritesheetConfig : ScriptableObject
    {
        public enum Format
        {
            TK2D,
            UNITY
        }

        public string outputPath;

        public string texturePackerTemplate;

        public bool packPerFolder;

        public List<string> variants;

        public Format format;

        public bool ValidateTemplatePath(string path)
        {
            return File.Exists(texturePackerTemplate);
        }

        public bool ValidateOutputPath(string path)
        {
            try
            {
                // outputPath is a format string: {1} gets the variant, and {0} and {2} become
                // empty, so Sheets{0}/{1}{2} with variant hd checks Sheets/hd. An empty variants
                // list passes; a bad format string is logged and fails.
                foreach (string variant in variants)
                    if (!Directory.Exists(string.Format(outputPath, "", variant, "")))
                        return false;

                return true;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }
    }
}
