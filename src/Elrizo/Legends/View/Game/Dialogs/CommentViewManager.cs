/*
 * Spawns short-lived comment balloons over a character found by cinematic id. OnAwake clones the
 * prefab once into a hidden template under the comment container. Each ShowComment call clones
 * that template again, shows the text with the character's DialogViewConfig, and schedules that
 * clone's destruction. ShowComment relies on OnAwake having built the template.
 */
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.CinematicIds;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class CommentViewManager : MonoSingleton<CommentViewManager>
    {
        [SerializeField] DialogBalloonComponent commentBalloonPrefab;
        protected DialogBalloonComponent commentBallon;
        public Transform commentContainer;

        protected override void OnAwake()
        {
            base.OnAwake();
            if (commentBalloonPrefab != null)
            {
                commentBallon = Instantiate(commentBalloonPrefab, commentContainer).GetComponent<DialogBalloonComponent>();
                commentBallon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// unit picks the balloon style through its cinematic tags; when it is null the template's
        /// own look is kept.
        /// </summary>
        public void ShowComment(string cinematicId, string commentString, float time, Model.Game.Units.Unit unit = null)
        {
            var viewConfig = CinematicIdsManagerComponent.Instance.Find(cinematicId).GetComponent<DialogViewConfig>();
            // Clones the hidden template rather than the prefab, so the template stays inactive
            // and can be cloned again.
            var comment = Instantiate(commentBallon, commentContainer).GetComponent<DialogBalloonComponent>();
            comment.gameObject.SetActive(true);
            comment.Show(viewConfig, commentString, true, unit);
            // time is in seconds, and each comment removes itself independently of any others on
            // screen.
            Destroy(comment.gameObject, time);
        }
    }


}
