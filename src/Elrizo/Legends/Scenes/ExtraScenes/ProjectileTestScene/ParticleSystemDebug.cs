/*
 * Keeps a per-frame snapshot of the particle systems under this object so their positions,
 * particle counts and renderer bounds can be inspected and ordered by depth. Awake gathers the
 * child systems through LoadPS, LateUpdate refreshes each snapshot after the frame's updates, and
 * the sorting properties read those snapshots.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Elrizo.Legends.Scenes.ExtraScenes.ProjectileTestScene
{
    public class   ParticleSystemDebug      : MonoBehaviour
    {
        [System.Serializable]
        public class Data
        {
            public ParticleSystem ps;
            public ParticleSystemRenderer psr;
            public Vector3 localPos;
            public Vector3 pos;
            public Bounds bounds;
            public int particles;
        }

        public  List<Data>  datas;
        /// <summary>
        /// Each of these properties builds and sorts a fresh list, ascending by a z value, every
        /// time it is read, and leaves datas in its original order.
        /// </summary>
        public List<Data> datasByZ => this.datas.OrderBy(datas => datas.pos.z).ToList();
        public List<Data> datasByBounds => this.datas.OrderBy(datas => datas.bounds.center.z).ToList();
        public List<ParticleSystem> psByLocal => this.datas.OrderBy(datas => datas.localPos.z).Select(data => data.ps).ToList();
        public List<ParticleSystem> psByPos => this.datas.OrderBy(datas => datas.pos.z).Select(data => data.ps).ToList();
        public List<ParticleSystem> psByBounds => this.datas.OrderBy(datas => datas.bounds.center.z).Select(data => data.ps).ToList();

        private void Awake()
        {
            LoadPS(GetComponentsInChildren<ParticleSystem>().ToList());
        }
        public void LoadPS(List<ParticleSystem>   pslist)
        {
            // Clears first, so calling LoadPS again replaces the tracked systems rather than
            // adding to them.
            this.datas.Clear();
            foreach (var ps in pslist)
            {
                var data = new Data { ps = ps, psr = ps.GetComponent<ParticleSystemRenderer>() };
                this.datas.Add(data);
            }
        }
        public void  LateUpdate()
        {
            foreach (var data in this.datas)
            {
                data.localPos   = data.ps.transform.localPosition;
                data.pos        = data.ps.transform.position;
                data.particles  = data.ps.particleCount;
                data.bounds     = data.psr.bounds;
            }
        }
        StringBuilder stringBuilder = new StringBuilder();

    }
}
