/*
 * Shows a dice challenge's panel and lets the user throw dice for it. Show must run first to store
 * the challenge. The reroll button is visible only when the ChallengeCheats option is on.
 * ProcessResult recomputes the result in the callback passed to SpawnAndThrowDices.
 */
using Elrizo.Legends.Model.Metagame.Dialogs.Challenges;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Game.Dialogs
{
    public class DialogDiceChallengeCheatViewComponent : MonoBehaviour
    {
        DiceChallenge diceChallenge;
        [SerializeField] GameObject rerollButton;
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(Challenge challenge)
        {
            // A direct cast, so any challenge that is not a DiceChallenge throws
            // InvalidCastException here.
            diceChallenge = (DiceChallenge) challenge;
            gameObject.SetActive(true);

            rerollButton.SetActive(SROptions.Current.DefaultContainer.ChallengeCheats);
        }

        public void ProcessResult()
        {
            DiceSpawner.Instance.SpawnAndThrowDices(diceChallenge,
                delegate
                {
                    diceChallenge.Calc();
                });
        }
    }
}
