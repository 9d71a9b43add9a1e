using System.Collections.Generic;
using UnityEngine;

namespace SpaceRush
{
    /// <summary>
    /// Builds the tk2d sprite collections named in spritesheetNames from the "spritesheets"
    /// bundle when the scene starts, so scene scripts fill the list in Awake. The collections are
    /// destroyed with the loader.
    /// </summary>
    public class SpriteSheetLoader : MonoBehaviour
    {
        public float pixelsPerMeter = 100f;
        public string directory = "";
        public SpriteAnchorDB anchorDB;
        public List<string> spritesheetNames = new List<string>();

        private readonly List<tk2dSpriteCollectionData> spritesheets = new List<tk2dSpriteCollectionData>();

        void Start()
        {
            var tool = new SpriteSheetLoaderTool();
            foreach (var spritesheetName in spritesheetNames)
            {
                spritesheets.Add(tool.Load(pixelsPerMeter, directory, spritesheetName, anchorDB));
            }
        }

        void OnDestroy()
        {
            foreach (var spritesheet in spritesheets)
            {
                if (spritesheet != null)
                {
                    Destroy(spritesheet.gameObject);
                }
            }
            spritesheets.Clear();
        }
    }
}
