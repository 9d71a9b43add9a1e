/*
 * Turns a UI answer string into the dialog manager's answer type and marks the dialog as answered;
 * the manager comes from its singleton in Start.
 */
using Elrizo.Legends.Utils;
using UnityEngine;

public class ModalDialogInput : MonoBehaviour
{
    private InteractiveDialogManager dialogManager;

    // Start is called before the first frame update
    void Start()
    {
        dialogManager = MonoSingleton<InteractiveDialogManager>.Instance;
    }


    public void SetDialogResponse(string answer)
    {
        dialogManager.dialogState = InteractiveDialogManager.DialogStateType.HasResponse;

        // Only exact, case-sensitive "Yes" and "YesBut" match; any other string records No.
        if (answer == "Yes")
        {
            dialogManager.answerType = AnswerBaloonComic.AnswerBaloonType.Yes;
        }
        else if (answer == "YesBut")
        {
            dialogManager.answerType = AnswerBaloonComic.AnswerBaloonType.YesBut;
        }
        else
        {
            dialogManager.answerType = AnswerBaloonComic.AnswerBaloonType.No;
        }
    }
}
