/*
 * Fills one leaderboard row with rank, name and score. All three texts take the player colour when
 * the row is the player's own, and the non-player colour otherwise. The background banner appears
 * only for the player's row. Any text field left unassigned is skipped.
 */
using TMPro;
using UnityEngine;

public class UIArenaLeaderboardsDataRow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Ranking;
    [SerializeField] private TextMeshProUGUI PlayerName;
    [SerializeField] private TextMeshProUGUI Score;
    [SerializeField] private GameObject BackgroundBanner;
    [SerializeField] private Color PlayerColorText;
    [SerializeField] private Color NonPlayerColorText;

    public void SetData(bool isPlayer, int ranking, string playerName, int score)
    {
        BackgroundBanner?.SetActive(isPlayer);
        
        if (Ranking != null)
        {
            Ranking.SetText(ranking.ToString());
            Ranking.color = isPlayer ? PlayerColorText : NonPlayerColorText;
        }
        
        if (PlayerName != null)
        {
            PlayerName.SetText(playerName);
            PlayerName.color = isPlayer ? PlayerColorText : NonPlayerColorText;
        }
        
        if (Score != null)
        {
            Score.SetText(score.ToString());
            Score.color = isPlayer ? PlayerColorText : NonPlayerColorText;
        }
    }
}
