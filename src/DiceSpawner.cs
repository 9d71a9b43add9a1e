/*
 * Spawns and throws dice as children of this singleton, waits for them to stop, and then turns
 * each die's up face into a result. SpawnAndThrowDices clears old dice and spawns one die per
 * entry of the challenge. It then starts CheckThrowState, which calls GetAndShowDicesValue when
 * every die rests or maxThrowTime passes. That method writes success back into the challenge by
 * index and invokes onThrowFinished. It then colours outlines, shows the dialog response buttons
 * and plays a success or failure sound. The dices list and the challenge's diceResults must stay
 * in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.Dialogs;
using UnityEngine;

public class DiceSpawner : MonoSingleton<DiceSpawner>
{
    public GameObject diceTemplate;
    public int diceNum = 1;
    public float forceMagnitude;
    private List<GameObject> dices = new List<GameObject>();
    public float maxThrowTime = 10f;
    public Action onThrowFinished;
    private List<int> diceResults = new List<int>();
    public GameObject panelResults;

    private float startTime;
    
    public DiceChallenge diceChallenge;
    // Start is called before the first frame update
    void Start()
    {
        // The template stays inactive. Only its clones are shown and thrown.
        diceTemplate.SetActive(false);
    }

    /// <summary>
    /// Throws dice without calling Setup, so their faces keep whatever values the template holds.
    /// Each die starts within one unit of the spawner and gets a random rotation and spin, and each
    /// is pushed along world forward.
    /// </summary>
    public void SpawnDices(int diceCount)
    {
        startTime = Time.time;
        dices.Clear();
        for (int i = 0; i < diceCount; i++)
        {
            var newDice = Instantiate(diceTemplate,transform.position + UnityEngine.Random.insideUnitSphere,UnityEngine.Random.rotationUniform, this.transform);
            newDice.gameObject.name = "Dice0" + (i + 1).ToString();
            newDice.gameObject.SetActive(true);
            newDice.GetComponent<Rigidbody>().angularVelocity = UnityEngine.Random.rotationUniform.eulerAngles;
            newDice.GetComponent<Rigidbody>().AddForce(Vector3.forward * forceMagnitude);
            dices.Add(newDice);
        }
    }

    public void SpawnAndThrowDices(DiceChallenge diceChallenge, Action onCallback)
    {
        StartCoroutine(InternalSpawnAndThrow(diceChallenge, onCallback));
    }

    private IEnumerator InternalSpawnAndThrow(DiceChallenge diceChallenge, Action onCallback)
    {
        ClearDicesFromBillboard();
        // Destroy takes effect at the end of the frame, so the old dice are gone before the new
        // ones appear.
        yield return new WaitForSeconds(0.35f);
        onThrowFinished = onCallback;
        this.diceChallenge = diceChallenge;
        dices.Clear();
        for (int i = 0; i < this.diceChallenge.diceResults.Count; i++)
        {
            var newDice = Instantiate(diceTemplate,transform.position + UnityEngine.Random.insideUnitSphere,UnityEngine.Random.rotationUniform, this.transform);
            newDice.gameObject.name = "Dice0" + (i + 1).ToString();
            newDice.gameObject.SetActive(true);
            var angularVelocity = UnityEngine.Random.rotationUniform;
            newDice.GetComponent<Rigidbody>().angularVelocity = angularVelocity.eulerAngles;
            newDice.GetComponent<Rigidbody>().rotation = UnityEngine.Random.rotationUniform;
            newDice.GetComponent<Rigidbody>().AddForce(this.transform.forward * forceMagnitude);

            var currentDiceChallenge = this.diceChallenge;
            // Die i is set up from diceResults[i]. GetAndShowDicesValue relies on this index match
            // when it writes results back.
            newDice.GetComponent<DiceController>().Setup(currentDiceChallenge.diceResults[i]);
            dices.Add(newDice);
        }
            
        StartCoroutine(CheckThrowState());
    }

    /// <summary>
    /// Polls once per frame and stops when all dice rest or maxThrowTime seconds pass, for example
    /// 10. The values are read either way, even if a die is still moving.
    /// </summary>
    public IEnumerator CheckThrowState()
    {
        startTime = Time.time;
        var elapsedTime = Time.time - startTime;
        while (elapsedTime < maxThrowTime && !ThrowFinished())
        {
            yield return null;
            elapsedTime = Time.time - startTime;
        }
        GetAndShowDicesValue();
    }

    /// <summary>
    /// Dice that are null are skipped when their up-face indices are collected.
    /// </summary>
    public void GetAndShowDicesValue()
    {
        diceResults.Clear();
        foreach (var oDice in dices)
        {
            if (oDice != null)
            {
                var diceController = oDice.GetComponent<DiceController>();
                diceResults.Add(diceController.GetDiceValue());
            }
            
        }

        // onThrowFinished is not cleared here, so a later call, such as the cheat click in
        // DiceController, runs this whole block again.
        if (onThrowFinished != null)
        {
            for (int i = 0; i < dices.Count; i++)
            {
                // Converts the up-face index into success through that die's faceValues.
                var result = dices[i].GetComponent<DiceController>().faceValues[diceResults[i]];
                this.diceChallenge.diceResults[i].success = result;
            }
            
            onThrowFinished();
            for (int i = 0; i < dices.Count; i++)
            {
                var diceController = dices[i].GetComponent<DiceController>();
                var color = new Color(255 / 255f, 245 / 255f, 45 / 255f, 1f);

                // Dice use RGB 255,245,45 by default. They switch to 236,67,255 when doomed, when
                // a Doom die succeeded, or when any other kind failed.
                if (this.diceChallenge.diceResults[i].doomed || 
                    (this.diceChallenge.diceResults[i].success && this.diceChallenge.diceResults[i].kind == DiceChallenge.DiceResult.DiceKind.Doom) ||
                    (!this.diceChallenge.diceResults[i].success && this.diceChallenge.diceResults[i].kind != DiceChallenge.DiceResult.DiceKind.Doom))
                {
                    color = new Color(236 / 255f, 67 / 255f, 255 / 255f, 1f);
                }
                
                // Each die gets its own material copy, so changing its colour does not affect the
                // other dice.
                var newMaterial = new Material(diceController.outlinesRenderer[0].material);
                newMaterial.color = color;
                // The outline shows only for doomed dice and for successful dice that are not of
                // the Doom kind.
                var activeOutline = this.diceChallenge.diceResults[i].doomed ||
                                    (!this.diceChallenge.diceResults[i].doomed &&
                                     this.diceChallenge.diceResults[i].kind != DiceChallenge.DiceResult.DiceKind.Doom &&
                                     this.diceChallenge.diceResults[i].success);

                diceController.SetOutlineRenderer(newMaterial, activeOutline);

            }
            MonoSingleton<DialogViewManager>.Instance.responses.ForEach(button => button.gameObject.SetActive(true));

            // The sound depends on the challenge's overall Result string, not on the individual
            // dice.
            if (this.diceChallenge.Result == "success")
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound("krl_sfx_mapGeneric_success");
            }
            else
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound("krl_sfx_mapGeneric_failure");
            }
        }
        
    }

    /// <summary>
    /// True only when every non-null die is both flat and sleeping. It is also true with no dice,
    /// so an empty throw ends at once.
    /// </summary>
    private bool ThrowFinished()
    {
        foreach (var oDice in dices)
        {
            if (oDice != null)
            {
                var diceController = oDice.GetComponent<DiceController>();
                if (!diceController.IsSettleDown() || !diceController.body.IsSleeping())
                {
                    return false;
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Debug helper: it destroys active child bodies, leaving inactive ones such as a hidden
    /// template, and throws 1 to 8 random dice.
    /// </summary>
    [ContextMenu("SpawnDice")]
    public void SpawnDice()
    {
        foreach (var oDice in GetComponentsInChildren<Rigidbody>())
        {
            if (oDice.gameObject.activeSelf)
                GameObject.Destroy(oDice.gameObject);
        }
        SpawnDices(UnityEngine.Random.Range(1, 9));
    }

    public void ClearDicesFromBillboard()
    {
        foreach (var oDice in GetComponentsInChildren<Rigidbody>())
        {
            if (oDice.gameObject.activeSelf)
                GameObject.Destroy(oDice.gameObject);
        }
    }
    
}
