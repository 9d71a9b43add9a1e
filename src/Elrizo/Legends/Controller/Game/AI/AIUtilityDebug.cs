    /*
     * Holds one AI consideration's debug record: its name and type, input and output, response
     * curve, min, max and raw values, and optional extra data.
     */
    using UnityEngine;

    namespace Elrizo.Legends.Controller.Game.AI
    {
        public struct
            AIUtilityDebugConsideration
        {
            public string name;
            public string type;

            public float input;
            public float output;

            public ResponseCurve responseCurve;

            public float min;
            public float max;
            public float raw;
            public object extraDebug;
        }
    }
