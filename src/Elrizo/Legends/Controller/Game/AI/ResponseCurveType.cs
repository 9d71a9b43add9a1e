    /*
     * Names the response curve shapes: linear, quadratic, logistic, logit and sine.
     */
    namespace Elrizo.Legends.Controller.Game.AI
    {
        public enum ResponseCurveType
        {
            Linear,
            Quadratic,
            Logistic,
            Logit,
            Sin
        }
    }
