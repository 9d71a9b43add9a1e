/*
 * Shows a text label that removes itself after playing. The text goes through localization when
 * set. PlayAnimation delays the start, plays the clip, and schedules EndOfAnimation for the clip
 * length. PlayTween instead pops the scale, shrinks it after 0.5 s, and then ends. Ending notifies
 * the manager for this unit and destroys the object.
 */
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class LabelPopUp : MonoBehaviour
{

	private string textValue;
	public TextMeshProUGUI textMeshProUGUI;

	private UnitViewComponent unitView;

	private float duration;
	private float delay;
	private Animator animator;
	public PopupManager manager;
	public string TextValue
	{
		set
		{
			textValue = value;
			if (textMeshProUGUI != null)
				LocalizationComponent.SetFinalText(textMeshProUGUI, textValue, false);
		}
		get
		{
			return textValue;
		}
	}

	public void SetPopUpManager(PopupManager manager, UnitViewComponent unitView)
	{
		this.unitView = unitView;
		this.manager = manager;
	}

	private void Awake()
	{
		animator = GetComponentInChildren<Animator>();
	}

	public void PlayAnimation(float delay)
	{
		// A provisional length that StartOfAnimation overwrites whenever an animator exists.
		duration = animator.GetCurrentAnimatorStateInfo(0).length;
		this.delay = delay;

		// Invoke takes the method name as a string, so renaming StartOfAnimation breaks this call
		// without a compile error.
		Invoke("StartOfAnimation", delay);

	}

	public void PlayTween()
	{
		transform.localScale = Vector3.one * 0.9f;
		transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutElastic).OnComplete(() =>
		{
			transform.DOScale(Vector3.one * 0.9f, 0.3f).SetDelay(0.5f).SetEase(Ease.InElastic).OnComplete(() =>
			{
				EndOfAnimation();
				return;
			});
		});
	}
	private void StartOfAnimation()
	{
		if (animator != null)
		{
			animator.Play("LabelPopUpPopClip");
			// Updating by zero time makes the state info below report the newly played clip rather
			// than the previous state.
			animator.Update(0f);
			duration = animator.GetCurrentAnimatorStateInfo(0).length;
		}

		// With a delay, the manager drops this popup after that delay and again at the end; with
		// none, only at the end.
		if (delay > 0)
			Invoke("RemovePopUpDelay", delay);

		Invoke("EndOfAnimation", duration);
	}

	private void RemovePopUpDelay()
	{
		if (manager != null)
		{
			manager.RemovePopUp(unitView);
		}
	}

	private void EndOfAnimation()
	{
		if (manager != null)
		{
			manager.RemovePopUp(unitView);
		}
		Destroy(gameObject);
	}

}
