/*
 * Shows a reward challenge's rewards as animated icons and marks them as given. Show casts the
 * challenge to RewardChallengeProxy, empties the holder, and creates one RewardViewComponent per
 * result description. Each icon grows from 70% to full scale with an elastic ease, on a staggered
 * delay, and plays a sound when its tween starts. ResultsGiven then tells each shown view its
 * reward was given and refreshes the inventory panel.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Inventory;
using Elrizo.Legends.View.Map.Screens.Rewards;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogRewardChallengeCheatViewComponent : MonoBehaviour
    {
        [SerializeField] RewardViewComponent rewardViewPrefab;
        [SerializeField] RectTransform holder;
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        List<RewardViewComponent> rewardviews = new List<RewardViewComponent>();
        public void Show(Challenge dialogChallenge)
        {
            gameObject.SetActive(true);

            // The query is lazy, so the descriptions are only read while the loop below runs.
            var results = from result in (dialogChallenge as RewardChallengeProxy).results select result.Description;

            // Destroy is deferred to the end of the frame, so old icons disappear after the new
            // ones are added.
            holder.GetChildren().ToList().ForEach(rectTransform => Destroy(rectTransform.gameObject));

            rewardviews.Clear();


            var index = 0;
            foreach (var r in results)
            {
                RewardViewComponent rw = Instantiate(rewardViewPrefab, holder);
                rw.SetReward(r);
                rw.gameObject.SetActive(true);
                rw.gameObject.transform.localScale *= .7f;
                // The delay grows with position, 0.135 s times (index + 1). That gives 0.135 s,
                // 0.27 s and 0.405 s for the first three icons, and each one scales to
                // Vector3.one.
                rw.gameObject.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic).SetDelay(.135f * (index+1)).OnStart(()=>
                    MasterAudio.PlaySound("krl_sfx_mapGeneric_rewardIcon"));
                rewardviews.Add(rw);
                index++;
            }
        }

        /// <summary>
        /// Acts only on views created by the latest Show.
        /// </summary>
        public void ResultsGiven()
        {
            foreach (var r in rewardviews)
            {
                r.RewardGiven();
            }
            UIInventoryPanel.Instance.Refresh(new UIInventoryRefreshRequest());
        }
    }
}
