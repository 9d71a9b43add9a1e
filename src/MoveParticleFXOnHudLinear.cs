/*
 * Chains three effect phases. The start effect plays at the origin for middleStart seconds. The
 * middle effect then moves from the origin to the target over middleDuration with InSine. Finally,
 * the end effect plays at the target, and then onComplete fires. Each missing effect skips
 * straight to the next phase.
 */
using UnityEngine;
using DG.Tweening;
public class MoveParticleFXOnHudLinear : MoveParticleFXOnHud{

    public float middleStart = 1f;
    public float middleDuration = 1f;

    /// <summary>
    /// These members override the base methods, so calls made through a MoveParticleFXOnHud
    /// reference run them too.
    /// </summary>
    public override void Init(){
        // Init only begins the chain.
        PlayStart();
    }

    public override void PlayStart()
    {

        if (particleFXStart != null) {
            var start = particleFXStart;
            start.SetActive(true);

            if (originPos != null)
                start.transform.position = originPos.transform.position;

            start.GetComponent<ParticleSystem>().Play();

            // An empty sequence with a prepended interval acts as a timer that runs the callback
            // after middleStart seconds.
            Sequence s = DOTween.Sequence();

            s.PrependInterval(middleStart);

            s.OnComplete(() => {
              start.GetComponent<ParticleSystem>().Stop();
              start.SetActive(false);
              PlayMovement();
            });

        }
        else
            PlayMovement();

    }

    public override void PlayMovement()
    {
        if (particleFXMiddle != null) {
            var middle = particleFXMiddle;
            middle.SetActive(true);
            if (originPos != null)
                middle.transform.position = originPos.transform.position;

            // targetPos is required here, because the middle effect is moved to its world
            // position.
            middle.GetComponent<RectTransform>().DOMove(targetPos.transform.position, middleDuration).SetEase(Ease.InSine).OnComplete(() => {
              middle.SetActive(false);
              PlayEnd();
            });

        }
        else
            PlayEnd();

    }

    public override void PlayEnd()
    {

      if (particleFXEnd != null)
      {
          var end = particleFXEnd;

          end.SetActive(true);
          // The end effect is placed at the target, which must be set.
          end.transform.position = targetPos.transform.position;

          Sequence s = DOTween.Sequence();
          // The end effect stays active for its particle system's main duration, after which
          // onComplete fires; without an end effect onComplete is called at once.
          s.PrependInterval(end.GetComponent<ParticleSystem>().main.duration);

          s.OnComplete(() => {
            end.SetActive(false);
            if (onComplete != null)
                onComplete();
          });
      }
      else if (onComplete != null)
          onComplete();

    }

}
