    /*
     * Pairs a name with the transforms of its initiative info rows.
     */
    using System.Collections.Generic;
    using UnityEngine;

    public struct
        InitiativeInfoData
    {
        public string name;
        public List<Transform> rowsInfo;
    }
