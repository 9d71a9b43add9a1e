/*
 * Tests effects on units. A left click attaches an effect and plays the chosen animation on every
 * unit that can play it. A right click sends every mega effect its finish event and stops every
 * normal effect. Both clicks first set the time scale from the Shift keys and pause the editor if
 * an Alt key is held.
 */
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

public class TestFXMegaOnUnits : MonoBehaviour
{

    public GameObject fxPrefab;
    public string unitAnimation;

    // Update is called once per frame
    public void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            CheckTimescale();

            foreach (var unit in FindObjectsOfType<UnitViewComponent>())
            {
                // A unit that can't play the animation gets neither the effect nor the animation.
                if (unit.masterAnimationController.CanPlayAnimation(unitAnimation))
                {
                    AttachEffect(unit);
                    unit.PlayAnimation(unitAnimation);
                }
            }
        }

        if (Input.GetMouseButtonUp(1))
        {
            CheckTimescale();

            var allFX = FindObjectsOfType<FXMegaComponent>();

            foreach (var fx in allFX)
            {
                // Each effect is sent its own finish event rather than being destroyed.
                fx.HandleEvent(fx.finishEvent);
            }

            var normalFX = FindObjectsOfType<FXComponent>();
            foreach (var fx in normalFX)
            {
                fx.StopFX();
            }
        }
    }

    static void CheckTimescale()
    {
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // Shift gives one-tenth speed; otherwise speed returns to normal, so every click sets
            // the scale anew.
            Time.timeScale = .1f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        
        if (Input.GetKey(KeyCode.AltGr) || Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            // Debug.Break pauses the editor after the current frame.
            Debug.Break();
        }
    }
    
    public void AttachEffect(UnitViewComponent unitView)
    {
        var fxInstance = Instantiate(this.fxPrefab);

        var fx = fxInstance.GetComponent<FXMegaComponent>();
        
        // if it is a fx mega
        if (fxInstance.GetComponent<FXMegaController>() == null)
        {
            unitView.AddFXMega(fx);
        }
        else // it is an impact fx mega
        {
            // With a controller, the whole instance goes to the FXManager singleton together with
            // the unit instead of through AddFXMega.
            MonoSingleton<FXManager>.Instance.AddFXMegaIndependentToUnit(fxInstance, unitView);
        }
    }

}
