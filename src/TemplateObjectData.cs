    /*
     * Describes a template's placed objects: position, parent, prefab by name and reference, prop
     * ids, spawn chance, flip, order and config. Child entries carry their own position, rotation,
     * spawn chance, flip and prefab.
     */
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public struct
        TemplateObjectData
    {
        public float xPos;
        public float yPos;
        public Transform parent;
        public string prefabName;
        public string propId;
        public string propSubtype;
        public float spawnChance;
        public bool flipX;
        public GameObject prefabReference;
        public int pieceOrder;
        public List<TemplateObjectDataChild> children;
        public LevelPieceConfig config;
    }

    [Serializable]
    public struct
        TemplateObjectDataChild
    {
        public Vector3 pos;
        public Vector3 rotation;
        public float spawnChance;
        public bool flipX;
        public GameObject prefabReference;
    }
