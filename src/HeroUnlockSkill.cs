/*
 * Animates an unlocked skill icon flying to a hero portrait: the caller sets the sprite and a
 * target with SetFinalPosition, then calls MoveToPortrait to run the tween.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HeroUnlockSkill : MonoBehaviour
{
	public Transform skillIconContainer;
	public Image skillIcon;
	public Transform shakeScreenTransform;
	public UnityEvent shakeScreenEvent;
	private Vector2 finalPosition;

	public void SetSkillIcon(Sprite sprite)
	{
		skillIcon.sprite = sprite;
	}

	public void SetFinalPosition(Vector2 position)
	{
		finalPosition = position;
	}

	public void MoveToPortrait()
	{
		// Shrinks the icon to 0.4 while moving it to finalPosition over 0.275s, then pops it to
		// 0.5 and settles it back at 0.4 while shakeScreenTransform bumps to 1.01 and returns.
		DOTween.Sequence().Append(skillIconContainer.DOScale(0.4f, 0.275f)).Join(skillIconContainer.DOMove(finalPosition, 0.275f))
			.Append(skillIconContainer.DOScale(0.5f, 0.05f).OnComplete(delegate
			{
				skillIconContainer.DOScale(0.4f, 0.07f);
			}))
			.Join(shakeScreenTransform.DOScale(new Vector3(1.01f, 1.01f, 1f), 0.05f).OnComplete(delegate
			{
				shakeScreenTransform.DOScale(new Vector3(1f, 1f, 1f), 0.07f);
			}));
	}

	public void PlayUnlockSound()
	{
		MasterAudio.PlaySound("krl_sfx_mapGeneric_useItem");
	}
}
