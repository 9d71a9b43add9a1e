/*
 * Shows a strip of unit portraits in initiative order and animates it as turns pass and units die.
 * AddPortrait creates a portrait for a unit. On fight start, CreateInitiativePositions builds the
 * slots: a centred lower row, a mirrored row above it, and extra slots trailing left when there
 * are more units. InitializeInitiativeBarIconPositions then fills the slots from the initiative
 * order, starting at the active unit. Slot 0 is the one treated as active and highlighted.
 * FightEndTurn rotates portraits left. A death removes a portrait and rebuilds the slots, and
 * Update moves portraits into them once tweens settle. Event handlers are bound in OnEnable and
 * unbound in OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Controller.Game;
using Elrizo.Legends.Controller.Game.Activities;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Utils;
using Elrizo.AssetBundles;
using Events = Elrizo.Legends.Events;

public class InitiativeBar : MonoBehaviour
{
	/// <summary>
	/// Filled in Start from the scene object named "Initiative", which is not necessarily this
	/// instance.
	/// </summary>
	public static InitiativeBar initiativeInst;
	private UnitController unitController;
	/// <summary>
	/// Slot list where index 0 holds the active unit's slot. Every slot's completePath refers to
	/// this same list. It is rebuilt by CreateInitiativePositions and cleared at fight end.
	/// </summary>
	public List<InitiativePosition> initiativePositions = new List<InitiativePosition>();
	/// <summary>
	/// Portraits in the order their units were added. CreateInitiativePositions reads portraits[0]
	/// for the slot size, so this list must hold an entry before slots are built for any unit.
	/// </summary>
	public List<PortraitInitiative> portraits = new List<PortraitInitiative>();
	public Vector3 punchValue = Vector3.zero;
	public int maxNumOfVisiblePortraits = 9;
	public bool tweening;
	public List<Portrait> toBeRemoved = new List<Portrait>();
	/// <summary>
	/// Set when the portrait in slot 0 is removed by a death. The removal has already moved the
	/// queue forward, so the next FightEndTurn skips its left shift.
	/// </summary>
	private bool activeUnitJustRemoved;
    private float timeToArrangeBar = 0.35f;
	private Unit previousActiveUnit;
    private float startTime;
	/// <summary>
	/// Together with startTime, this asks Update to move portraits into the rebuilt slots once no
	/// slot is tweening and timeToArrangeBar seconds have passed.
	/// </summary>
	private bool mustArrange;
    /// <summary>
    /// Set at fight end so that Update stops rearranging until the next fight starts.
    /// </summary>
    private bool endFightSignal;
    public RectTransform buttonRectTransform;
    private bool isFullVisible;
	private List<Image> childrenImages = new List<Image>();
    private RectTransform initiativeLockBar;
    private RectTransform initiativeBackgroundRail;
	private void Awake()
	{
		initiativeLockBar = transform.Find("InitiativeLockBar").GetComponent<RectTransform>();
		// Kept as the first sibling so it draws beneath every portrait; UnHighlightUnit restores
		// this order after reordering.
		initiativeLockBar.SetAsFirstSibling();
	}

	private void Start()
	{
		initiativeInst = GameObject.Find("Initiative").GetComponent<InitiativeBar>();
		unitController = FindObjectOfType<UnitController>();
		if (unitController == null)
		{
			// SelectUnit depends on this controller, so Start fails at once when it is absent.
			throw new Exception("Error: UnitController not found!.");
		}
	}

    /// <summary>
    /// Sets the Maximum amount of Visible Portraits within a Round,
    /// In the Initiative Bar
    /// </summary>
    /// <param name="newMax">New Max of Portraits</param>
	public void SetMaxNumOfVisiblePortraits (int newMax)
	{
		maxNumOfVisiblePortraits = newMax;
	}

    /// <summary>
    /// Adds a new Portrait to the Visible Initiative Bar
    /// </summary>
    /// <param name="unit">Unit that is the owner of the Portrait</param>
	public void AddPortrait(UnitViewComponent unit)
	{
		Transform newPortrait = null;
		newPortrait = Instantiate(AssetBundleManager
			.LoadAsset<GameObject>("scenario", "PortraitInitiative").transform);
		newPortrait.SetParent(transform);
		newPortrait.localScale = Vector3.one;
		// Parked far outside the visible area until a slot position is assigned.
		newPortrait.localPosition = new Vector2(7000, 7000);
		PortraitInitiative portraitInitiative = newPortrait.GetComponent<PortraitInitiative>();
		if (unit.GetUnit().unitGroup == UnitGroup.BadSide)
			portraitInitiative.SetInitiativeType(PortraitInitiativeType.Enemy);
		else if (unit.GetUnit().unitGroup == UnitGroup.GoodSide)
			portraitInitiative.SetInitiativeType(PortraitInitiativeType.Ally, unit.GetUnit());
		else if (unit.GetUnit().unitGroup == UnitGroup.TurnMaker)
			portraitInitiative.SetInitiativeType(PortraitInitiativeType.TurnMaker, unit.GetUnit());
		else
			portraitInitiative.SetInitiativeType(PortraitInitiativeType.Other);

		portraitInitiative.unit = unit;
		portraits.Add(portraitInitiative);
		// Mid-fight additions rebuild all slots at once without a tween. The new portrait is then
		// dropped 40 units and rises back with OutBack over 0.5 s.
		if (Stage.instance.isFighting)
		{
			newPortrait.gameObject.SetActive(false);
			ReCalculatePortraitPositions(false, false);
			newPortrait.gameObject.transform.localPosition -= new Vector3(0, 40, 0);
    		newPortrait.gameObject.SetActive(true);
			newPortrait.gameObject.transform.DOLocalMoveY(newPortrait.gameObject.transform.localPosition.y+40, 0.5f).SetEase(Ease.OutBack);
            CompleteInitiativeButtonVisibility();

		}
			
		// Index 1 puts it directly after the lock bar at index 0, so it draws behind later
		// siblings.
		newPortrait.GetComponent<RectTransform>().SetSiblingIndex(1);

		portraitInitiative.SetExoSkeletonPortrait(unit.GetComponentInChildren<ExoSkeletonData>().asset, unit.GetUnit());

		if (unit.GetUnit().unitGroup == UnitGroup.BadSide)
		{
			Transform portraitDataTransform = portraitInitiative.portraitData.transform;
			// Enemy portraits are mirrored horizontally by negating the x scale.
			portraitDataTransform.localScale = new Vector3(-portraitDataTransform.localScale.x, portraitDataTransform.localScale.y, 1f);
		}
	}
    /// <summary>
    /// Initializes the Initiative bar, When it's a new fight, triggered by the FightStarted event
    /// </summary>
    /// <param name="theEvent">Fight Started Event</param>
	private void FightStartedEventHandler(FightStartedEvent theEvent)
	{
        endFightSignal = false;
        // Stops tweens on the previous slots before they are replaced.
        foreach (var initiativePosition in initiativePositions)
            initiativePosition.ClearTween();

		InitializeInitiativeBarIconPositions();
		// Places every portrait at its slot without a tween or a path.
		for (int i = 0; i < initiativePositions.Count; i++)
			initiativePositions[i].SetPortraitPosition(false, false);
            
		HighlightActiveUnit();
        CompleteInitiativeButtonVisibility();
	}

    /// <summary>
    /// Always hides the button, which also collapses an expanded bar; it is called after each
    /// layout change.
    /// </summary>
    private void CompleteInitiativeButtonVisibility(){ShowHideCompleteInitiativeBarButton(false);}
    
    /// <summary>
    /// Performs end fight actions on initiative bar
    /// </summary>
    /// <param name="theEvent"></param>
	private void FightEndedEventHandler(FightEnded theEvent)
	{
		activeUnitJustRemoved = false;
        // tweening is recomputed from the slots in every Update, so this value lasts only until
        // the next frame.
        tweening = true;
        endFightSignal = true;
        // Only the slots are dropped; portraits stay in the list until Reset clears them.
        initiativePositions.Clear();
		activeUnitJustRemoved = false;
		previousActiveUnit = null;
		mustArrange = false;
        isFullVisible = false;
	}

	private void UnitStartedActivityHandler(UnitStartedActivity theEvent)
	{
        // Only a "Death" activity matters, and only when that unit's portrait occupies a slot.
        if (theEvent.activityId == "Death")
        {
            foreach (var initiativePosition in initiativePositions)
            if (initiativePosition.portrait != null && initiativePosition.portrait.unit.GetUnit() == theEvent.unit)
            {
                RemovePortrait(theEvent.unit.unitView);
                break;
            }
        }
	}

	public void FightEndTurn()
	{
		Unit prevActiveUnit = Stage.instance.initiative.PrevActiveUnit;
		bool activeUnitVisible = Stage.instance.initiative.HasVisibleInitaitive(prevActiveUnit);

		// There are three guards. The first is that the previous active unit has no visible
		// initiative. The second is that the same unit is active again, in which case slot 0
		// shakes instead of advancing. The third is that an earlier call already handled this
		// unit.
		if (!activeUnitVisible)
		{
			activeUnitJustRemoved = false;
			return;
		}
		if (Stage.instance.initiative.ActiveUnit == Stage.instance.initiative.PrevActiveUnit)
		{
			initiativePositions[0].portrait.transform.DOShakePosition(0.5f, 6f, 20);
			activeUnitJustRemoved = false;
			Debug.LogWarningFormat("Initiative bar received double end turn");
			return;
		}
		if (previousActiveUnit == prevActiveUnit)
		{
			activeUnitJustRemoved = false;
			Debug.LogWarningFormat("Initiative bar received double end turn");
			return;
		}

		initiativePositions[0].ResetPortraitPosition();
		// Remembered so that a repeated end-turn for the same unit is detected.
		previousActiveUnit = prevActiveUnit;
		// After a death in slot 0 the queue has already moved forward, so shifting again would
		// skip a unit.
		if (!activeUnitJustRemoved)
			ShiftLeftInitiativePositions();
		else
			activeUnitJustRemoved = false;
			
		HighlightActiveUnit();
	}

	/// <summary>
	/// Rotates portraits over the occupied prefix of slots. Each portrait moves one slot toward 0,
	/// and the first goes to the last occupied slot. For example, A,B,C,empty becomes B,C,A,empty,
	/// all tweened along the path. Returns the last move's sequence, or null when there are no
	/// slots.
	/// </summary>
	private Sequence ShiftLeftInitiativePositions()
	{
		if (initiativePositions.Count == 0)
			return null;

		PortraitInitiative first = initiativePositions[0].portrait;
		int lastPos = 1;
		for (; lastPos < initiativePositions.Count; lastPos++)
		{
			if (initiativePositions[lastPos].portrait == null)
				break;

			initiativePositions[lastPos - 1].portrait = initiativePositions[lastPos].portrait;
			initiativePositions[lastPos - 1].SetPortraitPosition(true, true);
		}

		initiativePositions[lastPos - 1].portrait = first;
		return initiativePositions[lastPos - 1].SetPortraitPosition(true, true);
	}

    /// <summary>
    /// Initializes the Entire Initiative Bar, Populates it with proper data
    /// </summary>
	private void InitializeInitiativeBarIconPositions()
	{
		// Units start at the active one, so the first unit lands in slot 0.
		List<Unit> units = Stage.instance.initiative.UnitsWithVisibleInitiativeFromActive().ToList();
		int unitsWithInitiativeCount = units.Count;
		int count = 0;
		CreateInitiativePositions(unitsWithInitiativeCount);

        if (initiativePositions.Count > 0 && initiativePositions[0].movedToLeft)
            initiativePositions[0].MoveToLeftPortraitPosition();

		// Fills slots in order until either the units or the slots run out; slots past the unit
		// count keep a null portrait. For example, 3 units get 6 slots, and only slots 0–2 are
		// filled.
		for (int unitsIdx = 0; count < unitsWithInitiativeCount && count < initiativePositions.Count; unitsIdx++)
		{
			PortraitInitiative portrait = GetUnitPortrait(units[unitsIdx]);
			initiativePositions[count].portrait = portrait;
			count++;
			if (unitsIdx + 1 >= unitsWithInitiativeCount)
				unitsIdx = -1;
		}
	}

    /// <summary>
    /// Creates Bar postions and stores them 
    /// </summary>
    /// <param name="unitsWithInitiativeCount"></param>
	private void CreateInitiativePositions(int unitsWithInitiativeCount)
	{
        foreach (var initiativePosition in initiativePositions)
            initiativePosition.ClearTween();

        initiativePositions.Clear();
        int desiredInitiativeAmount = unitsWithInitiativeCount;
		if (desiredInitiativeAmount == 0)
			return;

		// Slot spacing equals the size of the first portrait.
		float width = portraits[0].GetComponent<RectTransform>().sizeDelta.x;
		float height = portraits[0].GetComponent<RectTransform>().sizeDelta.y;
		float startX = 0;

		// The lower row has at most maxNumOfVisiblePortraits slots.
		desiredInitiativeAmount = Mathf.Clamp(desiredInitiativeAmount, 1, maxNumOfVisiblePortraits);

		// startX centres the lower row on x = 0. With width 100, 4 slots give startX 150 and x
		// values -150, -50, 50, 150. 3 slots give startX 100 and x values -100, 0, 100. All slots
		// sit at y 87.
		if (desiredInitiativeAmount % 2 == 0) 
			startX = (desiredInitiativeAmount / 2 - 1) * width + width / 2f;
		else
			startX = desiredInitiativeAmount / 2 * width;

		int i = 0;
		for (; i < desiredInitiativeAmount	&& i < unitsWithInitiativeCount; i++)
		{
			InitiativePosition newInitiativePosition = new InitiativePosition();
            newInitiativePosition.position = new Vector2(-startX, 87);
            initiativePositions.Add(newInitiativePosition);
            startX -= width;
		}

		// The ends of each row are marked as corners of the path.
		initiativePositions[i - 1].isCornerPosition = true;

        // Lote de InitiativePositions Superior

		for (int j = initiativePositions.Count - 1; j >= 0; j--)
		{
			InitiativePosition newInitiativePosition = new InitiativePosition();
			newInitiativePosition.position = initiativePositions[j].position + (Vector2.up * height) * 2;
			initiativePositions.Add(newInitiativePosition);
		}

		// Slot i is the first slot of the upper row.
		initiativePositions[i].isCornerPosition = true;

		int indexPosition = 0;
		for (; indexPosition < initiativePositions.Count; indexPosition++)
		{
            initiativePositions[indexPosition].indexPosition = indexPosition;
			initiativePositions[indexPosition].completePath = initiativePositions;
		}

		initiativePositions[0].isCornerPosition = true;

		// When units outnumber both rows, extra slots continue leftwards, one width apart from the
		// last slot. For example, a maximum of 3 with 8 units gives 6 row slots plus 2 extra
		// slots.
		for (int j = initiativePositions.Count; j < unitsWithInitiativeCount; j++)
		{
			InitiativePosition newInitiativePosition = new InitiativePosition();
			newInitiativePosition.position = initiativePositions[initiativePositions.Count - 1].position + (Vector2.left * width);
			newInitiativePosition.indexPosition = indexPosition;
			newInitiativePosition.completePath = initiativePositions;
			indexPosition++;
			initiativePositions.Add(newInitiativePosition);
		}
		initiativePositions[initiativePositions.Count - 1].isCornerPosition = true;

	}

	/// <summary>
	/// Matches by model unit. When no portrait matches, it logs and returns null, which leaves that
	/// slot empty.
	/// </summary>
	public PortraitInitiative GetUnitPortrait(Unit unit)
	{
		foreach (var portrait in portraits)
		{
			if (portrait.unit.GetUnit() == unit)
				return portrait;
		}
		Debug.Log("Unit whitout portrait found.");
		return null;
	}

    /// <summary>
    /// Removes a Unit Portrait From the initiative Bar, When Unit Died.
    /// </summary>
    /// <param name="unit"></param>
	private void RemovePortrait(UnitViewComponent unit)
	{

		PortraitInitiative portraitInitiative = portraits.FirstOrDefault(ptr => ptr.unit == unit);
		// Checked before removal so the next FightEndTurn knows slot 0 was emptied.
		bool isFirst = (initiativePositions[0].portrait == portraitInitiative);
		if (portraitInitiative != null)
		{
            portraitInitiative.gameObject.transform.DOKill();
			// The portrait drops 100 units over 0.4 s while its images fade from 0.2 s to 0.4 s,
			// the moment the object is destroyed.
			portraitInitiative.gameObject.transform.DOLocalMoveY(portraitInitiative.gameObject.transform.localPosition.y-100, 0.4f).SetEase(Ease.InBack);
			// The list is reused as a buffer, so it is cleared before each fill.
			childrenImages.Clear();
			portraitInitiative.GetComponentsInChildren<Image>(false,childrenImages);
			foreach (var img in childrenImages)
			{
				img.DOFade(0, 0.2f).SetDelay(0.2f);
			}
			Destroy(portraitInitiative.gameObject, 0.4f);
			if (isFirst)
				activeUnitJustRemoved = true;

			portraits.Remove(portraitInitiative);
			RemovePortraitFromInitiative(portraitInitiative);

            CompleteInitiativeButtonVisibility();
            

		}

	}

	private void RemovePortraitFromInitiative(Portrait portraitToRemove)
	{
		// Finds the slot holding the portrait; index ends equal to Count if it is absent. Each
		// later occupied portrait is tweened one slot forward and the last slot is dropped. All
		// slots are then rebuilt from the initiative order, and Update places portraits after the
		// delay.
		int index = 0;
		foreach (var initiativePosition in initiativePositions)
		{
			if (initiativePosition.portrait == portraitToRemove)
				break;
			else
				index++;
		}

		int count = initiativePositions.Count;

		for (int i = index; i < count - 1; i++)
		{
			if (initiativePositions[i + 1].portrait != null)
			{
				initiativePositions[i].portrait = initiativePositions[i + 1].portrait;
				initiativePositions[i].SetPortraitPosition(true, true);
			}
		}
			

		initiativePositions.RemoveAt(initiativePositions.Count - 1);
		mustArrange = true;
        startTime = Time.time;
        InitializeInitiativeBarIconPositions();
	}

    /// <summary>
    /// Calculates the Initiative Bar positions based on the Portrait array
    /// </summary>
    /// <param name="withTween">Use ease movement?</param>
    /// <param name="usePath">Use the "path" based movement</param>
	private void ReCalculatePortraitPositions(bool withTween, bool usePath)
	{
		// Rebuilds the slots before placing, so the positions match the current unit count.
		InitializeInitiativeBarIconPositions();
		for (int i = 0; i < initiativePositions.Count; i++)
			initiativePositions[i].SetPortraitPosition(withTween, usePath);
	}

	public void Reset()
	{
		portraits.Clear();
	}

	public void OnEnable()
	{
		Events.instance.AddListener<FightStartedEvent>(FightStartedEventHandler);
		Events.instance.AddListener<FightEnded>(FightEndedEventHandler);
		Events.instance.AddListener<UnitStartedActivity>(UnitStartedActivityHandler);
	}

	public void OnDisable()
	{
		Events.instance.RemoveListener<FightStartedEvent>(FightStartedEventHandler);
		Events.instance.RemoveListener<FightEnded>(FightEndedEventHandler);
		Events.instance.RemoveListener<UnitStartedActivity>(UnitStartedActivityHandler);
	}

	private void ShiftPortraitsData(bool shiftActive)
	{
		// Moves the first portrait to the end of the portraits list.
		PortraitInitiative ptr = portraits[0];
		portraits.RemoveAt(0);
		portraits.Add(ptr);
	}


	public void HighlightActiveUnit()
	{
		// Past this check, slot 0 must hold a portrait.
		if (initiativePositions.Count == 0)
			return;
		foreach (var pos in initiativePositions)
		{
			if (pos.portrait != null)
				UnHighlightUnit(pos.portrait);
		}

		initiativePositions[0].portrait.HighlightActiveUnitPortrait();
	}

	public void UnHighlightUnit(PortraitInitiative portrait)
	{
		portrait.UnHighlightPortrait();
		// Unhighlighted portraits go to the back, and then the lock bar is pushed behind them so
		// it stays lowest.
		portrait.GetComponent<RectTransform>().SetAsFirstSibling();
		initiativeLockBar.SetAsFirstSibling();
	}

	public void SelectUnit(UnitViewComponent unitView)
	{
		unitController.SelectUnit(unitView, false);
	}

	public void Highlight(List<Unit> targetedUnits, bool isSkillPositive)
	{
		// The active unit's portrait keeps the active look and slot 0 is reset, while the others
		// are unhighlighted. Each slot whose unit is targeted then gets the target look, flagged
		// when the slot's index equals the last portrait index. When targeting units and slot 1 is
		// hit, slot 0 moves aside to the left.
		for (int i = 0; i < portraits.Count; i++)
		{
			var portrait = portraits[i];
			if (portrait.unit.GetUnit() == Stage.instance.initiative.ActiveUnit)
			{
				portrait.GetComponent<PortraitInitiative>().HighlightActiveUnitPortrait();
				initiativePositions[0].ResetPortraitPosition();
			}
			else
			{
				portrait.GetComponent<PortraitInitiative>().UnHighlightPortrait();
			}
		}

		for (int i = 0; i < initiativePositions.Count; i++)
		{
			if (initiativePositions[i] != null && initiativePositions[i].portrait != null && targetedUnits.Contains(initiativePositions[i].portrait.unit.GetUnit()))
			{
				initiativePositions[i].portrait.HighlightTargetedUnitPortrait(isSkillPositive, InterfaceDataRepository.instance.targetsUnits, initiativePositions[i].indexPosition == (portraits.Count - 1));

				if (InterfaceDataRepository.instance.targetsUnits && i == 1)
					initiativePositions[0].MoveToLeftPortraitPosition();
			}
		}
	}



	private void Update()
	{
		tweening = InitiativeBarIsTweening();
        if (!endFightSignal)
		if (mustArrange && !tweening && Time.time-startTime>timeToArrangeBar)
		{
			mustArrange = false;
			for (int i = 0; i < initiativePositions.Count; i++)
				initiativePositions[i].SetPortraitPosition(true, false);
		}
	}

	private bool InitiativeBarIsTweening()
	{
		foreach (var pos in initiativePositions)
		{
			if (pos.isTweening)
				return true;
		}
		return false;
	}
    public void ShowHideCompleteInitiativeBar()
    {
        isFullVisible = !isFullVisible;
        // Toggles the anchored y between 0 and -85 over 0.4 s.
        transform.GetComponent<RectTransform>().DOAnchorPosY(isFullVisible ? -85 : 0, 0.4f).SetEase(Ease.OutBack);
    }

    public void ShowHideCompleteInitiativeBarButton(bool visible)
    {
        buttonRectTransform.DOAnchorPosY(visible ? -29 : 0, 0.8f).SetEase(Ease.OutSine);
        // Hiding the button also collapses an expanded bar, so the bar is never left expanded
        // while the button is hidden.
        if (!visible && isFullVisible)
            ShowHideCompleteInitiativeBar();
    }
}
