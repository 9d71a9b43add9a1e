/*
 * Maps an input value to a utility score through one of several curve shapes. Each shape is tuned
 * by four parameters m, k, b and c, taken in that order from the constructor's array.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Elrizo.Legends.Controller.Game.AI 
{
    public enum ResponseCurveType
    {
        Linear,
        Quadratic,
        Logistic,
        Logit,
        Sin
    };

    public class ResponseCurve
    {
        public ResponseCurveType type;
        private float[] parameters;

        private float m;
        private float k;
        private float b;
        private float c;
        
        public ResponseCurve(ResponseCurveType type, float[] parameters)
        {
            this.type = type;
            this.parameters = parameters;
            // Any other array length leaves m, k, b and c at 0. The array is kept, but only these
            // four fields are read afterwards.
            if (this.parameters.Length == 4)
            {
                m = this.parameters[0];
                k = this.parameters[1];
                b = this.parameters[2];
                c = this.parameters[3];
            }
        }

        public float Eval(float x)
        {
            switch (type)
            {
                case ResponseCurveType.Linear:
                case ResponseCurveType.Quadratic:
                    // Linear and Quadratic share one formula and differ only through k. Example:
                    // m=2, k=1, b=0.5, c=0 at x=0.25 gives 2*0.25+0.5 = 1.0.
                    return m * Mathf.Pow(x-c, k) + b;
                case ResponseCurveType.Logistic:
                    return b + k * (1 / (1 + Mathf.Pow(2718f * m, -1 * x + c) ) );
                case ResponseCurveType.Logit:
                    return (Mathf.Log(x/(1-x), k) + 10 * b) / (10 / m);
                case ResponseCurveType.Sin:
                    // Example: m=1, k=1, b=0, c=0 at x=0.25 gives sin(π/2)*0.5+0.5 = 1.0. Here k
                    // sets the peak-to-peak height and b shifts the midline away from 0.5.
                    return Mathf.Sin((x - c) * m * 2 * Mathf.PI) * (k / 2) + (b + 0.5f);
            }

            return 0;
        }

        public override string ToString()
        {
            // Pipe-separated type followed by the four parameters, e.g. Linear|2|1|0.5|0.
            return $"{type}|{m}|{k}|{b}|{c}";
        }
    }
    
}
