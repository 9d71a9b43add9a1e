/*
 * Singleton holding the state of an interactive dialog and the player's last answer.
 * SetDialogResponse sets the state to HasResponse and maps the answer text to an answer type.
 */
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Utils;
using UnityEngine;

public class InteractiveDialogManager : MonoSingleton<InteractiveDialogManager>
{
    public DialogStateType dialogState = DialogStateType.WaitForDialogClose;

    public AnswerBaloonComic.AnswerBaloonType answerType = AnswerBaloonComic.AnswerBaloonType.No;
    public DialogLine lastDialogLineUsed;

    void Start()
    {

    }

    public void SetDialogResponse(string answer)
    {
        dialogState = DialogStateType.HasResponse;

        // The match is exact and case-sensitive: "Yes" gives Yes and "YesBut" gives YesBut. Any
        // other text, null included, counts as No.
        if (answer == "Yes")
        {
            answerType = AnswerBaloonComic.AnswerBaloonType.Yes;
        }
        else if (answer == "YesBut")
        {
            answerType = AnswerBaloonComic.AnswerBaloonType.YesBut;
        }
        else
        {
            answerType = AnswerBaloonComic.AnswerBaloonType.No;
        }
    }

    public enum DialogStateType
    {
        WaitForDialogClose,
        HasResponse,
        ShowNextLine,
        Exit
    }
}
