using UnityEngine.Serialization;

namespace Utils
{
    /// <summary>
    /// Small struct to range values
    /// </summary>
    [System.Serializable]
    public struct ValueRange
    {
        public float min;
        public float max;

        public ValueRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Get's a value within the range specified
        /// </summary>
        public float RandomWithin()
        {
            // The float Range includes both ends, so min 2 and max 5 give values from 2 to 5.
            return min + UnityEngine.Random.Range(0, max - min);
        }
    }
}
