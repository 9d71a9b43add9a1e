/*
 * Test driver for a bucketed lifebar. It holds base life, a positive or negative offset and the
 * current value, and Refresh turns them into three buckets (base, gained, lost) for
 * LifebarTestsController. The buttons change one value and then call Refresh.
 */
using System.Linq;
using UnityEngine;

public class LifebarTestControllerGamy : MonoBehaviour
{
    public int baseLife;
    public int offsetLife;
    public int currentLife;
    public LifebarTestsController controller;

    public void Refresh(bool animate = true)
    {
        var baseBucket = this.baseLife;
        var gainedBucket = 0;
        var lostBucket = 0;

        // For example, base 10 with offset +2 gives [10,2,0], and offset -3 gives [7,0,3], so the
        // lost part is cut from the base.
        if (this.offsetLife > 0)
        {
            gainedBucket = this.offsetLife;
        }
        else
        {
            lostBucket = -this.offsetLife;
            baseBucket -= lostBucket;
        }

        var life = this.baseLife + this.offsetLife;
        // Current life is raised to at least 0 and then capped at base + offset.
        this.currentLife = System.Math.Min(life, System.Math.Max(0, this.currentLife));
        this.controller.buckets = new int[]{ baseBucket, gainedBucket, lostBucket};
        this.controller.current = this.currentLife;
        this.controller.Refresh();
    }

    public void Damage1()
    {
        this.currentLife--;
        this.Refresh();
    }
    
    public void DamageRandom()
    {
        // The integer Range excludes its upper bound, so this removes 1 or 2.
        this.currentLife -= UnityEngine.Random.Range(1, 3);
        this.Refresh();
    }
    
    public void Heal1()
    {
        this.currentLife++;
        this.Refresh();
    }
    
    public void HealRandom()
    {
        this.currentLife += UnityEngine.Random.Range(1, 3);
        this.Refresh();
    }
    
    public void GainLife()
    {
        this.offsetLife += 2;
        this.currentLife += 2;
        this.Refresh();
    }
    
    public void LoseLife()
    {
        // Current life is not lowered here, and the clamp in Refresh pulls it down when it exceeds
        // the new maximum.
        this.offsetLife -= 2;
        this.Refresh();
    }
}
