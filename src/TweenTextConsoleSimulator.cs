/*
 * Fades a TextMeshPro label in with DOTween and lets callers skip running tweens to their end.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TweenTextConsoleSimulator : MonoBehaviour
{
    private TextMeshProUGUI m_TextComponent;

    private bool            hasTextChanged;

    public  float           durationPerCharacter;

    void Awake()
    {
        m_TextComponent = gameObject.GetComponent<TextMeshProUGUI>();
    }

    public void Init()
    {
        // Running tweens are finished first, then textInfo is refreshed so characterCount matches
        // the current text.
        m_TextComponent.DOKill(true);
        m_TextComponent.ForceMeshUpdate();
        m_TextComponent.maxVisibleCharacters = m_TextComponent.textInfo.characterCount;
        
        m_TextComponent.alpha = 0;
        m_TextComponent.DOFade(1,0.5f);
    }
    
    
    public bool ShowAlltext()
    {
        if (m_TextComponent.maxVisibleCharacters == m_TextComponent.textInfo.characterCount)
            return true;
        // Jumps tweens to their end without callbacks; both paths return true.
        m_TextComponent.DOComplete(false);

        return true;
    }
}
