/*
 * Sets up the in-game options panel each time it opens. The music and sound-effect buttons show a
 * normal or disabled sprite that matches the saved audio options. The leave button and its three
 * captions reflect whether the current encounter can be abandoned and whether the hex target view
 * is rendering. The two press handlers flip an option, swap its sprite and pass the new state to
 * the audio controller.
 */
using UnityEngine;
using UnityEngine.UI;

using Image = UnityEngine.UI.Image;

using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.View.Hud;
using Elrizo.Legends.Utils;

public class IngameOptionsUI : MonoBehaviour {

    
    public Button leaveButton;
	public GameObject leaveButtonText;
	public GameObject leaveButNotYourTurnText;
	public GameObject leaveCantEscapeText;

	public Button           musicButton;
    public Button           soundFxButton;

    private Sprite          soundFXNormalSprite;
    private Sprite          soundFXDisabledSprite;
    private Sprite          musicNormalSprite;
    private Sprite          musicDisabledSprite;
    private bool            isInit;

    
    /// <summary>
    /// Runs once, before any sprite swap, because ChangeSprites overwrites Image.sprite and a later
    /// read would capture the swapped sprite as the normal one.
    /// </summary>
    private void Init()
    {
        soundFXNormalSprite     = soundFxButton.GetComponent<Image>().sprite;
        soundFXDisabledSprite   = soundFxButton.spriteState.disabledSprite;

        musicNormalSprite       = musicButton.GetComponent<Image>().sprite;
        musicDisabledSprite     = musicButton.spriteState.disabledSprite;
    }

    
    private void OnEnable()
    {
        if (!isInit)
        {
            Init();
            isInit = true;
        }

        
        var currentTargetInteractionHexView = FindObjectOfType<TargetInteractionViewHex>();


		
		ChangeSprites();

        var encounterManager = MetagameManager.instance.EncounterManager;

        if (encounterManager.CanAbandonCombat)
        {
			
			// Leaving is allowed only while the target view renders; otherwise the not-your-turn
			// caption replaces the leave caption. Exactly one of the three captions ends up active
			// in every branch.
			leaveButton.interactable = currentTargetInteractionHexView.rendering;

			leaveCantEscapeText.SetActive(false);

			if ( currentTargetInteractionHexView.rendering == true )
			{
				leaveButtonText.SetActive( true );
				leaveButNotYourTurnText.SetActive( false );
			}
			else
			{
				leaveButtonText.SetActive( false );
				leaveButNotYourTurnText.SetActive( true );
			}

		}
        else
		{
			leaveButton.interactable = false;
			leaveCantEscapeText.SetActive( true );
			leaveButtonText.SetActive( false );
			leaveButNotYourTurnText.SetActive( false );
		}
	}

    
    private void ChangeSprites()
    {
        var isSoundOn       = SROptions.Current.DefaultContainer.IsSoundFXOn;
        var isMusicOn       = SROptions.Current.DefaultContainer.IsMusicOn;

        soundFxButton.GetComponent<Image>().sprite = (isSoundOn) ? soundFXNormalSprite : soundFXDisabledSprite;

        musicButton.GetComponent<Image>().sprite   = (isMusicOn) ? musicNormalSprite : musicDisabledSprite;
    }

    
    public void OnPressMusic()
    {
        // The option is flipped first so that both the sprite and the audio controller read the
        // new value.
        SROptions.Current.DefaultContainer.IsMusicOn = !SROptions.Current.DefaultContainer.IsMusicOn;

        ChangeSprites();

        MonoSingleton<AudioController>.Instance.SetMusicStatus(SROptions.Current.DefaultContainer.IsMusicOn);
    }

    
    public void OnPressSoundFX()
    {
        SROptions.Current.DefaultContainer.IsSoundFXOn = !SROptions.Current.DefaultContainer.IsSoundFXOn;

        ChangeSprites();

        MonoSingleton<AudioController>.Instance.SetSoundFXStatus(SROptions.Current.DefaultContainer.IsSoundFXOn);
    }
}
