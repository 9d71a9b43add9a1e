/*
 * Defines an editor asset that stores one level as a serializable tree. The tree holds base
 * settings, a width and a parallax definition, then layers that contain sublayers, pieces and
 * subpieces, plus a hex board of walkable flags. Each piece records its content reference,
 * position, custom name and config, and subpieces also record a rotation. The nested classes are
 * plain data holders that Unity serializes field by field, and only the board types add copy
 * logic.
 */
using System.Collections.Generic;
using System.Linq;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.View.Paralax;
using UnityEngine;

[CreateAssetMenu(fileName = "Encounter", menuName = "LevelEditorSave")]
public class LevelEditorSave : ScriptableObject
{
    [System.Serializable]
    public class LevelInfoSave
    {
        public LevelBaseConfig baseConfig;
        public int width;
        public ParalaxPropDefinition paralaxConfig;
        public List<LevelLayerInfoSave> layers = new List<LevelLayerInfoSave>();
        public LevelBoardSave board = new LevelBoardSave();
    }

    [System.Serializable]
    public class LevelLayerCinematicSave
    {
        public string trigger;
        public string script;
    }

    [System.Serializable]
    public class LevelLayerInfoSave
    {
        public string name;
        public List<LevelSublayerInfoSave> sublayers = new List<LevelSublayerInfoSave>();
        public List<LevelLayerCinematicSave> cinematics = new List<LevelLayerCinematicSave>();
    }

    [System.Serializable]
    public class LevelSublayerInfoSave
    {
        public string name;
        
        public LevelPieceConfig config;


        public List<LevelPieceInfoSave> pieces = new List<LevelPieceInfoSave>();
    }

    [System.Serializable]
    public class LevelPieceInfoSave
    {
        public Object contentPiece;
        public LevelPieceConfig pieceConfig;
        public Vector2 position;
        public string pieceCustomName;
        public int pieceOrder;

        public List<LevelSubPieceInfoSave> subpieces = new List<LevelSubPieceInfoSave>();
    }

    [System.Serializable]
    public class LevelSubPieceInfoSave
    {
        public Object contentPiece;
        public LevelPieceConfig pieceConfig;
        public Vector2 position;
        public Vector3 rotation;
        public string pieceCustomName;
    }

    [System.Serializable]
    public class LevelBoardSave
    {
        public int hexWidth;
        public int hexHeight;

        public List<LevelBoardSaveItem> boardState = new List<LevelBoardSaveItem>();

        /// <summary>
        /// Builds a new list of new item objects, so adding, removing or editing items in the copy
        /// leaves this board unchanged.
        /// </summary>
        public LevelBoardSave Clone()
        {
            return new LevelBoardSave()
            {
                hexWidth = hexWidth, hexHeight = hexHeight,
                boardState = boardState.Select(item => item.Clone()).ToList()
            };
        }
    }

    [System.Serializable]
    public class LevelBoardSaveItem
    {
        public HexCoord coord;
        public bool walkable;

        /// <summary>
        /// coord and walkable are assigned directly into a new item object.
        /// </summary>
        public LevelBoardSaveItem Clone()
        {
            return new LevelBoardSaveItem() {coord = coord, walkable = walkable};
        }
    }

    /// <summary>
    /// Initialized so a freshly created asset already has an empty level with an empty layer list
    /// and board.
    /// </summary>
    public LevelInfoSave level = new LevelInfoSave();
}
