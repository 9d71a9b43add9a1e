using TMPro;
using UnityEngine;

/// <summary>
/// Shows the frame rate while enabled, averaged over the last half second so the number can be
/// read; the debug options switch it on and off.
/// </summary>
public class ProfilerFPSLabel : MonoBehaviour
{
    private const float SAMPLE_SECONDS = 0.5f;

    public TextMeshProUGUI _text;

    private int frames;
    private float elapsed;

    private void Update()
    {
        frames++;
        elapsed += Time.unscaledDeltaTime;
        if (elapsed >= SAMPLE_SECONDS)
        {
            _text.text = $"{Mathf.RoundToInt(frames / elapsed)} FPS";
            frames = 0;
            elapsed = 0;
        }
    }
}
