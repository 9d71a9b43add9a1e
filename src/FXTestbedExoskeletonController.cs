/*
 * Drives an exoskeleton animation rig in a test scene and maps its named animation events to
 * UnityEvents set in the inspector. Awake finds the data and animator among the children, loads
 * the assigned data asset and subscribes to animator events. Each event is then matched against
 * the handler list.
 */
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class FXTestbedExoskeletonController : MonoBehaviour {
  [System.NonSerialized] public ExoSkeletonData exoskeletonData;
  [System.NonSerialized] public ExoSkeletonAnimator exoskeletonAnimator;
  public ExoSkeletonDataAsset exoskeletonDataAsset;
  public List<AnimationEventHandler> eventHandlers;

  public void Awake() {
    exoskeletonData = gameObject.GetComponentInChildren<ExoSkeletonData>();
    exoskeletonAnimator = gameObject.GetComponentInChildren<ExoSkeletonAnimator>();
    exoskeletonData.UpdateAsset(exoskeletonDataAsset);
    exoskeletonAnimator.animationEvent += ExoskeletonAnimatorOnAnimationEvent;
  }

  [System.Serializable]
  public class AnimationEventHandler {
    public string animation;
    public string eventId;
    public UnityEvent unityEvent;
  }

  private void ExoskeletonAnimatorOnAnimationEvent(string eventId) {
    // A handler bound to both the current animation and the event id wins. Otherwise the first
    // handler with that id fires whatever the animation, and if none matches, nothing fires.
    var eventHandler = eventHandlers.FirstOrDefault(eventHandler => eventHandler.animation == exoskeletonAnimator.AnimationName && eventHandler.eventId == eventId);
    if (eventHandler == null) eventHandler = eventHandlers.FirstOrDefault(eventHandler => eventHandler.eventId == eventId);
    eventHandler?.unityEvent.Invoke();
  }

  public void PlayAnimation(string animation) {
    // PlayAnimation and PlayAnimationLooped differ only in the boolean passed to Play.
    exoskeletonAnimator.Play(animation, false);
  }
  
  public void PlayAnimationLooped(string animation) {
    exoskeletonAnimator.Play(animation, true);
  }

  public void DrawMenu() { }
}
