/*
 * Holds one float per grid cell and combines such arrays element by element to score cells. Add,
 * Multiply, Invert and Normalize change this map in place and return it so calls can be chained.
 * Clone, AsAbs, Binary and WithFunc return a new map and leave this one unchanged. Set and Clear
 * overwrite every cell, and Filter collects the indices whose values pass a test.
 */
using UnityEngine;

namespace Elrizo.Legends.HexaGrid.Common.InfluenceMaps
{
    public class InfluenceMap
    {
        /// <summary>
        /// Indexed by cell index. The combining methods loop over this array's length, so any map
        /// passed in needs at least as many values.
        /// </summary>
        public float[] values;
        public InfluenceMap(int size)
        {
            values = new float[size];
        }

        public void Clear()
        {
            System.Array.Clear(values, 0, values.Length);
        }

        public InfluenceMap Add(InfluenceMap map, float factor = 1f)
        {
            // Adds factor times the other map's value to each cell; for example, 2 plus 3 with
            // factor 0.5 gives 3.5.
            for (int i = 0; i < values.Length; ++i)
            {
                var val1    = values[i];
                var val2    = map.values[i] * factor;
                var result  = val1 + val2;
                
                values[i] = result;
            }

            return this;
        }

        public InfluenceMap Multiply(InfluenceMap map, float factor = 1f)
        {
            // Each cell is multiplied by the other map's value times factor, so a zero in the
            // other map clears that cell.
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] *= map.values[i] * factor;
            }
            return this;
        }

        public InfluenceMap Invert()
        {
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] *= -1;
            }
            return this;
        }

        /// <summary>
        /// Finds the smallest and largest values in a first pass, then passes each value to
        /// GeneralLerp with min..max as the source range and 0..1 as the target; for {2, 4, 6} the
        /// source range is 2..6.
        /// </summary>
        public InfluenceMap Normalize()
        {
            float minValue = float.MaxValue;
            float maxValue = float.MinValue;
            for (int i = 0; i < values.Length; ++i)
            {
                var value = values[i];
                minValue = Mathf.Min(minValue, value);
                maxValue = Mathf.Max(maxValue, value);
            }

            for (int i = 0; i < values.Length; ++i)
            {
                var value   = values[i];
                values[i]   = Legends.Utils.Util.GeneralLerp(minValue, maxValue, 0, 1, value);
            }

            return this;
        }

        public InfluenceMap Clone()
        {
            InfluenceMap nm = new InfluenceMap(values.Length);
            System.Array.Copy(values, nm.values, values.Length);

            return nm;
        }

        public InfluenceMap AsAbs()
        {
            InfluenceMap imap = Clone();

            for (int i = 0; i < imap.values.Length; ++i)
            {
                var val         = imap.values[i];
                imap.values[i]  = Mathf.Abs(val);
            }

            return imap;
        }

        /// <summary>
        /// Returns a new map with 1 where the value is above zero and 0 everywhere else, zero and
        /// negatives included; this map's values are left as they were.
        /// </summary>
        public InfluenceMap Binary()
        {
            WithFunc((i, f) => f > 0 ? 1 : 0);

            InfluenceMap imap = Clone();

            for (int i = 0; i < imap.values.Length; ++i)
            {
                var val = imap.values[i];

                // < 0.01f is ambigous.
                if (imap.values[i] > 0.0f)
                {
                    imap.values[i] = 1.0f;
                }
                else
                {
                    imap.values[i] = 0.0f;
                }
            }

            return imap;
        }

        /// <summary>
        /// Applies func to the index and value of each cell of a clone, so the caller's map keeps
        /// its values.
        /// </summary>
        public InfluenceMap WithFunc(System.Func<int, float, float> func)
        {
            InfluenceMap imap = Clone();
            for (int i = 0; i < imap.values.Length; ++i)
            {
                var val         = imap.values[i];
                var newVal      = func(i, val);
                imap.values[i]  = newVal;
            }

            return imap;
        }

        public void     Set(float value)
        {
            for(int i = 0; i < values.Length; ++i)
            {
                values[i] = value;
            }
        }

        /// <summary>
        /// Appends to indices without clearing it, so indices from earlier calls stay in the list.
        /// </summary>
        public void     Filter(System.Collections.Generic.List<int> indices, System.Func<int, float, bool> filter)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                if (filter(i, values[i]))
                    indices.Add(i);
            }
        }
    }
}
