/*
 * Plays ExoSkeleton animations chosen from groups of names and fires UnityEvents when they finish.
 * Start can play the first group and subscribes to the animator's finish event. StartAnim picks a
 * name from group i. When an animation finishes, the first group listing its name invokes its
 * events before the shared animationFinishedEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Elrizo.Legends.View.Utils
{
	public class ExoAutoPlayAnimator : MonoBehaviour
	{
		public ExoSkeletonAnimator exoAnimator;
		public bool                autoStart;
		public List<AnimatorDef>   animationDefs;
		public List<UnityEvent>    animationFinishedEvents;

		public void Start ()
		{
			if ( exoAnimator != null )
			{
				if ( autoStart )
				{
					StartAnim( 0 );
				}


				exoAnimator.animationFinishedEvent += ExoAnimatorOnAnimationFinishedEvent;
			}
		}

		private void ExoAnimatorOnAnimationFinishedEvent ( string animationname, int animationid )
		{
			// When several groups contain the same name, only the first group's events fire; a
			// name found in no group still triggers the shared events.
			var playingAnimationDef = animationDefs.FirstOrDefault( def => def.animations.Contains( animationname ) );

			if ( playingAnimationDef != null )
			{
				foreach ( var e in playingAnimationDef.animationFinishedEvents )
				{
					e.Invoke();
				}
			}

			foreach ( var e in animationFinishedEvents )
			{
				e.Invoke();
			}
		}

		public void StartAnim ( int i )
		{
			var targetDef = animationDefs[ i ];
			var targetAnim = targetDef.animations.Random();
			// The start value is drawn between 0 and 1 when randomStart is set, and is 0
			// otherwise.
			float targetStart = targetDef.randomStart ? UnityEngine.Random.Range( 0,1f ) : 0;
			exoAnimator.Play( targetAnim, targetDef.loop, targetStart );
		}

		public void PlaySound ( string name )
		{
			MasterAudio.PlaySound( name );
		}

		[Serializable]
		public class AnimatorDef
		{
			public List<string>     animations;
			public bool             randomStart;
			public bool             loop;
			public List<UnityEvent> animationFinishedEvents;
		}
	}
}
