using Elrizo.Legends.View.Game.Units;
using UnityEngine;

/// <summary>
/// Chooses which comic answer balloon is shown; the default is No.
/// </summary>
public class AnswerBaloonComic : MonoBehaviour
{
    public enum AnswerBaloonType { Yes, YesBut, No };

    public AnswerBaloonType type = AnswerBaloonType.No;

    // Start is called before the first frame update
    void Start()
    {
    }
}
