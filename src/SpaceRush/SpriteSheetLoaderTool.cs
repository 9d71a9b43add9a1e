/*
 * Builds a tk2d sprite collection at runtime from a packed texture and its line-based definition
 * text, both loaded from the "spritesheets" asset bundle under the same name. Load fetches the two
 * assets and hands the text to CreateFromTexturePacker. That method parses a header of sheet size
 * values, then one block of fields per sprite, each closed by a '~' line. Anchors come from the
 * optional SpriteAnchorDB, keyed by GetPrefix of the sprite name, or else default to the trimmed
 * sprite's centre. The parsed arrays go to SpriteCollectionGenerator.CreateFromTexture, and Load
 * marks the result so it is not saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elrizo.AssetBundles;
using tk2dRuntime;
using UnityEngine;

namespace SpaceRush
{
    public class SpriteSheetLoaderTool
    {
        public tk2dSpriteCollectionData Load(
            float pixelsPerMeter,
            string directory,
            string spritesheetName,
            SpriteAnchorDB anchorDB)
        {
            var resDef = tk2dSpriteCollectionSize.PixelsPerMeter(pixelsPerMeter);
            var assetSubPath = directory + spritesheetName;
            // Only the file-name part is used as the asset name, so the directory shows up only in
            // the error message.
            var assetName = Path.GetFileName(assetSubPath);
            var atlas = AssetBundleManager.LoadAsset<Texture2D>("spritesheets", assetName);
            var spritesheetDefinitions = AssetBundleManager.LoadAsset<TextAsset>("spritesheets", assetName);

            if (!spritesheetDefinitions)
            {
                throw new UnityException("Failed to get spritesheet definitions: " + assetSubPath);
            }

            var scd = CreateFromTexturePacker(resDef, spritesheetDefinitions.text, atlas, anchorDB);
            scd.name = "~SpriteSheet-" + assetName;

            // These flags keep the generated collection and every sprite material out of saved
            // scenes and builds.
            scd.gameObject.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
            foreach (var def in scd.spriteDefinitions)
            {
                def.material.hideFlags = HideFlags.DontSave;
            }

            return scd;
        }

        public tk2dSpriteCollectionData CreateFromTexturePacker(
            tk2dSpriteCollectionSize spriteCollectionSize,
            string texturePackerFileContents,
            Texture texture,
            SpriteAnchorDB anchorDB)
        {
            // Output
            var names = new List<string>();
            var regions = new List<Rect>();
            var trimRegions = new List<Rect>();
            var anchors = new List<Vector2>();
            var flips = new List<bool>();

            // Parse state: 0 while reading the sheet header, then 1 after the header's closing '~'
            // line, where it stays for the rest of the text.
            int header = 0;
            var data = texturePackerFileContents.Split(new char[] {'\n'});

            var flip = false;
            var overrideTrim = false;
            var name = "";
            // r and t hold the current sprite's region and trim and are not cleared after each
            // '~', so a block without an 's' line reuses the previous region.
            var r = new Rect();
            var t = new Rect();
            // Receives the header's w and h values and is passed to the generator unchanged.
            var trimXy = Vector2.zero;
            var defaultAnchor = Vector2.zero;
            var knownAnchor = Vector2.zero;

            for (int i = 0, n = data.Length; i < n; i++)
            {
                var line = data[i];
                if (line == null || line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                var dataChar = line[0];

                if (header == 0)
                {
                    // meta info - width & height
                    switch (dataChar)
                    {
                        case 'i':
                            // image info, skip
                            break;
                        case 'w':
                            // Substring(2) skips the one-letter key and the separator after it, so
                            // "w 1024" gives 1024.
                            trimXy.x = int.Parse(line.Substring(2));
                            break;
                        case 'h':
                            trimXy.y = int.Parse(line.Substring(2));
                            break;
                        case '~':
                            header++;
                            break;
                    }
                }
                else if (header == 1)
                {
                    switch (dataChar)
                    {
                        // continue and break have the same effect here, because nothing follows
                        // the switch inside the loop.
                        case 'p':
                            // unknown info, skip
                            continue;
                        case 'q':
                            // unknown info, skip
                            continue;
                        case 'n':
                            // image name
                            string imageName = line.Substring(2).Trim();
                            try {
                                name = Path.GetFileName(imageName);
                            } catch (ArgumentException e) {
                                // The reported position is i, the zero-based index into the split
                                // lines, which counts skipped and comment lines.
                                Debug.LogError(string.Format("Failed to process line {1} : {0}", imageName, i));
                                throw e;
                            }
                            break;
                        case 'r':
                            // is image rotated
                            flip = int.Parse(line.Substring(2)) == 1;
                            break;
                        case 's':
                            // compute x, y, w, h
                            var strs = line.Split();
                            r.Set(int.Parse(strs[1]), int.Parse(strs[2]), int.Parse(strs[3]), int.Parse(strs[4]));
                            break;
                        case 'o':
                            // compute trim
                            var strs2 = line.Split();
                            // Gives an explicit trim rectangle in the same x y w h order and stops
                            // the default below from replacing it.
                            t.Set(int.Parse(strs2[1]), int.Parse(strs2[2]), int.Parse(strs2[3]), int.Parse(strs2[4]));
                            overrideTrim = true;
                            break;
                        case '~':
                            // process to next sprite
                            names.Add(name);
                            flips.Add(flip);
                            regions.Add(r);
                            if (!overrideTrim)
                            {
                                // Without an 'o' line the trim covers the whole region at 0,0,
                                // with width and height swapped when rotated: a rotated 64x32
                                // region gives a 32x64 trim.
                                if (flip)
                                {
                                    t.Set(0f, 0f, r.height, r.width);
                                }
                                else
                                {
                                    t.Set(0f, 0f, r.width, r.height);
                                }
                            }

                            trimRegions.Add(t);

                            var spriteName = GetPrefix(name);
                            if (anchorDB != null && anchorDB.TryGetAnchor(spriteName, out knownAnchor))
                            {
                                // Database anchors are multiplied by pixelsPerMeter, so they are
                                // stored in meters and turned into pixels here.
                                defaultAnchor = knownAnchor * spriteCollectionSize.pixelsPerMeter;
                            }
                            else
                            {
                                // The fallback anchor is the trim centre truncated to whole
                                // pixels: a 33x20 trim gives (16, 10).
                                defaultAnchor.Set((int) (t.width / 2f), (int) (t.height / 2f));
                            }

                            anchors.Add(defaultAnchor);
                            // Reset
                            name = "";
                            overrideTrim = false;
                            flip = false;
                            break;
                    }
                }
            }

            return SpriteCollectionGenerator.CreateFromTexture(
                texture,
                spriteCollectionSize, // res def
                trimXy,
                names.ToArray(),
                regions.ToArray(),
                trimRegions.ToArray(),
                anchors.ToArray(),
                flips.ToArray()
            );
        }

        /// <summary>
        /// Strips a trailing four-digit frame number so all frames of one name map to one anchor
        /// key, keeping the underscore before the digits. "ship_0001" gives "ship_", and a name
        /// ending in "_layer", one digit and the frame suffix, such as "ship_layer2_0001", also
        /// gives "ship_". Any other name comes back unchanged.
        /// </summary>
        public string GetPrefix(string name)
        {
            // Length > 4 keeps index Length - 5 in range; the test then requires '_' followed by
            // four digits at the end.
            if (name.Length > 4 && name[name.Length - 5] == '_' && '0' <= name[name.Length - 4] &&
                name[name.Length - 4] <= '9' &&
                '0' <= name[name.Length - 3] && name[name.Length - 3] <= '9' && '0' <= name[name.Length - 2] &&
                name[name.Length - 2] <= '9' &&
                '0' <= name[name.Length - 1] && name[name.Length - 1] <= '9')
            {
                // Length > 11 keeps the six-character "_layer" read at Length - 12 in range; the
                // digit checked at Length - 6 sits between it and the frame suffix.
                if (name.Length > 11 && name.Substring(name.Length - 8 - 4, 6) == "_layer" &&
                    '0' <= name[name.Length - 2 - 4] &&
                    name[name.Length - 2 - 4] <= '9')
                {
                    return name.Substring(0, name.Length - 7 - 4);
                }

                return name.Substring(0, name.Length - 4);
            }

            return name;
        }
    }
}
