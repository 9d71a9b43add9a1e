/*
 * Holds bucket sizes and the current value and passes them to the split lifebar; MaxValue is the
 * sum of all buckets.
 */
using System.Linq;
using UnityEngine;

public class LifebarTestsController : MonoBehaviour
{
    public PointLifebarSplitController lifebar;
    public int[] buckets;
    public int current;

    public int MaxValue
    {
        get
        {
            return this.buckets.Sum();
        }
    }
    
    public void Refresh(bool animate = true)
    {
        this.lifebar.Refresh(this.current, this.buckets, true);
    }
}
