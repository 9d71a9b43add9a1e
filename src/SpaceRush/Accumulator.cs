/*
 * Tracks a float level from zero up to total, and keeps any amount pushed past total as a remnant
 * that Reset carries over. Increase and Decrease clamp the level, IsFull and IsEmpty test it, and
 * GetAlpha and GetPercentage report it as a fraction of total.
 */
using System;
using UnityEngine;

namespace SpaceRush
{
    [Serializable]
    public class Accumulator
    {
        public float total;
        public float current;

        private float remnant;

        public void Increase(float value)
        {
            // When the level is already full, the added value is dropped and remnant keeps its
            // earlier value.
            if (current >= total)
            {
                current = total;
                return;
            }

            current += value;
            if (current > total)
            {
                // Example: with total 10 and current 8, Increase(5) leaves current at 10 and
                // remnant at 3, and a later Reset starts from 3.
                remnant = current - total;
                current = total;
            }
        }

        public void Decrease(float value)
        {
            current -= value;
            if (current > 0f)
            {
                return;
            }

            current = 0;
            remnant = 0;
        }

        public bool IsFull()
        {
            return current >= total;
        }

        public bool IsEmpty()
        {
            // Empty means back at the level Reset restores from remnant; a zero total never counts
            // as empty.
            return total > 0 && current == remnant;
        }

        public void Reset()
        {
            current = Math.Min(remnant, total);
        }

        public void Reset(float value)
        {
            current = value;
        }

        public void Fill()
        {
            current = total;
        }

        public void Deplete()
        {
            current = 0f;
        }

        public float GetAlpha()
        {
            if (total > 0f)
            {
                return current / total;
            }

            // A zero or negative total reports as full, so GetPercentage gives 100.
            return 1f;
        }

        public int GetPercentage()
        {
            return Mathf.RoundToInt(GetAlpha() * 100);
        }
    }
}
