/*
 * On Awake, hides every candidate and the fallback object. Then, with the given probability, it
 * activates one uniformly chosen candidate; otherwise it shows the fallback if one is set.
 */
using System.Linq;
using UnityEngine;
using Random = System.Random;

namespace DefaultNamespace
{
    public class RandomGOActivatorWithProbability : MonoBehaviour
    {
        public GameObject[] candidates;
        public GameObject showByDefault;
        
        public float probability = 0.5f;

        public void Awake()
        {
            InactiveAllCandidates();
            if (showByDefault != null)
            {
                showByDefault.SetActive(false);
            }
            var roll = UnityEngine.Random.Range(0f, 1f) <= probability;
            if (roll)
            {
                // The int overload excludes its upper bound, so with three candidates the index is
                // 0, 1 or 2.
                int index = UnityEngine.Random.Range(0,candidates.Count());
                candidates[index].SetActive(true);
            }
            else
            {
                if (showByDefault != null)
                {
                    showByDefault.SetActive(true);
                }
            }
        }

        public void InactiveAllCandidates()
        {
            foreach (var candidate in candidates)
            {
                candidate.SetActive(false);    
            }
        }
    }
}
