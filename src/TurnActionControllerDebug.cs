/*
 * Editor-only overlay that shows the turn action controller's time since the last action, in red
 * until the turn action finishes.
 */
using Elrizo.Legends.Model.Game;
using TMPro;
using UnityEngine;

public class TurnActionControllerDebug : MonoBehaviour
{
    public TextMeshProUGUI text;

    void Awake()
    {
        if(!Application.isEditor)
            gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        var tac = Stage.instance.turnActionController;
        text.text = tac.TimeSinceLastAction.ToString();
        text.color = tac.TurnActionFinished ? Color.black : Color.red;
    }
}
