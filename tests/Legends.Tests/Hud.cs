/*
 * Two HUD components are checked by driving the engine's frame loop with Engine.RunFrames and then
 * reading positions and active flags back. Each test builds its own GameObjects and destroys them
 * in a finally block, so nothing stays behind for the next test.
 */
using UnityEngine;
using Xunit;

namespace Legends.Tests
{
    // The objects and the frame loop are process-wide.
    [Collection("Engine resources")]
    public class Hud
    {
        // A bouncing highlight starts from where the layout put it and bounces below that place.
        [Fact]
        public void HighlightBouncesFromItsOwnPlace()
        {
            var arrow = new GameObject("Arrow").AddComponent<RectTransform>();
            try
            {
                arrow.anchoredPosition = new Vector2(10f, 20f);
                arrow.gameObject.AddComponent<HighlightAnimationMovement>();
                // Adding the component must leave the position the layout set. That position is
                // the place the bounce starts from.
                Assert.Equal(new Vector2(10f, 20f), arrow.anchoredPosition);

                UnityEngine.Engine.RunFrames(5);
                Assert.Equal(10f, arrow.anchoredPosition.x);
                // After five frames, x is unchanged and y lies between 56 below the start and
                // 19.9. That means the arrow has moved downward from 20 and not upward.
                Assert.InRange(arrow.anchoredPosition.y, 20f - 56f, 19.9f);
            }
            finally
            {
                Object.DestroyImmediate(arrow.gameObject);
            }
        }

        // An effect started from the HUD's list of effects: its sparks fly to the target, and the
        // effect reports its end once they are there.
        [Fact]
        public void EffectStartedThroughTheHudsListFliesToItsTargetAndEnds()
        {
            var root = new GameObject("Effects");
            var sparks = new GameObject("Sparks").AddComponent<RectTransform>();
            var bag = new GameObject("Bag").AddComponent<RectTransform>();
            try
            {
                var linear = root.AddComponent<MoveParticleFXOnHudLinear>();
                linear.particleFXMiddle = sparks.gameObject;
                linear.targetPos = bag;
                bag.position = new Vector3(100f, 50f, 0f);
                var hudEffects = root.AddComponent<UIParticleSystemManager>();
                hudEffects.particleSystems.Add(linear);
                // The effect is read back from the list, so the rest of the test drives it only
                // through the list's element type.
                var effect = hudEffects.particleSystems[0];
                var ended = false;
                effect.onComplete = () => ended = true;

                effect.Init();
                Assert.True(sparks.gameObject.activeSelf);
                Assert.False(ended);
                // The loop runs at most 300 frames and stops on the first frame after onComplete
                // fires. An effect that never ends fails the assertion that follows instead of
                // hanging.
                for (var i = 0; i < 300 && !ended; i++)
                {
                    UnityEngine.Engine.RunFrames(1);
                }
                Assert.True(ended);
                Assert.False(sparks.gameObject.activeSelf);
                Assert.Equal(bag.position, sparks.position);
            }
            finally
            {
                // The sparks and bag objects have no parent here, so each is destroyed on its own.
                Object.DestroyImmediate(root);
                Object.DestroyImmediate(sparks.gameObject);
                Object.DestroyImmediate(bag.gameObject);
            }
        }
    }
}
