using System.Collections.Generic;
using Elrizo.Legends.View.Map;
using Elrizo.Legends.Touch;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Routes gamepad, remote and keyboard events on this one selectable onto the map nodes, shown as
/// selected by their arrow buttons.
/// </summary>
public class UIMapNavProxy : MonoBehaviour, ISubmitHandler, IMoveHandler, ISelectHandler
{
    // components
    private MapLogicComponentNew gameLogic;

    // state variables
    private MapNodeDataComponent lastSelectedNode = null;
    /// <summary>
    /// Set from OnSelect and applied in Update only once the map logic is waiting for input, so a
    /// selection never lands mid-transition.
    /// </summary>
    private MapNodeDataComponent pendingSelectNode = null;
    private bool pendingDeselectNodes = false;

    // focus mode state
    private bool focusModeActive = false;

    // if we are on Apple TV, we want to get mouse over events anyway
    Vector3 lastMouseWorldPos;
    Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
        gameLogic = GameObject.FindObjectOfType<MapLogicComponentNew>();
        focusModeActive = AppleTVFocusModeUtils.useFocusModeNavigation;
        InitFocusMode(focusModeActive);
    }

    void Update()
    {
        if (gameLogic.IsWaitingForInput)
        {
            // Deselect runs before select, so a pending node survives a pending clear set in the
            // same frame.
            if (pendingSelectNode != null || pendingDeselectNodes)
            {
                Debug.Log($"!!!!! UIMapNavProxy.Update selecting pending node: {pendingSelectNode}");

				if (pendingDeselectNodes)
				{
                    DeselectAllMapNodes();
                }

				if (pendingSelectNode)
				{
					SelectMapNode(pendingSelectNode);
				}

				pendingSelectNode = null;
				pendingDeselectNodes = false;
			}
		}

        // Pointer hover only drives selection when this returns true; the pointer must move more
        // than epsilon since the last frame.
        if (AppleTVFocusModeUtils.ForceFocusModeOnOver())
        {
			Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);

			Vector3 mouseMove = mouseWorldPos - lastMouseWorldPos;
			float mouseMoveDist = mouseMove.magnitude;

			if (mouseMoveDist > Mathf.Epsilon)
			{
				var navNodes = GetMapNavNodes();

				for (int i=0; i<navNodes.Count; i++)
				{
					MapNodeDataComponent node = navNodes[i];
					BoundsTouchEvaluator touchEvaluator = node.slot.GetComponent<BoundsTouchEvaluator>();

					if (touchEvaluator.EvaluateTouch(mouseWorldPos))
					{
						SelectMapNode(node);
					}
					else if (node == lastSelectedNode && !AppleTVFocusModeUtils.useFocusModeNavigation)
					{
						SelectMapNode(null);
					}
				}

				lastMouseWorldPos = mouseWorldPos;
			}
		}
    }

	public void InitFocusMode(bool active)
	{
        if (!active)
        {
            Selectable thisSelectable = GetComponent<Selectable>();
            thisSelectable.interactable = false;
            return;
        }

		Selectable selectable = GetComponent<Selectable>();
		selectable.interactable = true;

        // Clears leftover arrows on the next input-ready frame instead of immediately.
        pendingDeselectNodes = true;
	}

    /// <summary>
    /// Retrieve the list of neighbouring nodes and the current node itself - if those are selectable 
    /// </summary>
    private List<MapNodeDataComponent> GetMapNavNodes()
    {
        var result = new List<MapNodeDataComponent>();

        foreach (var neighborNode in gameLogic.currentNeighbours)
        {
            if (gameLogic.CanClickNode(neighborNode))
            {
                result.Add(neighborNode);
            }
        }

        // The current node counts as navigable only while its reenter button is showing, and it is
        // always appended after the neighbours.
        if (gameLogic.currentNode.slot.reenterButton.activeSelf)
        {
            result.Add(gameLogic.currentNode);
        }

        return result;
    }

    /// <summary>
    /// Retrieve the currently selected map node (it should be just one node that is active at any given moment)
    /// </summary>
    private MapNodeDataComponent GetMapSelectedNode()
    {
        var navNodes = GetMapNavNodes();

        foreach (var node in navNodes)
        {
            if (node.slot.arrowButton.activeSelf)
            {
                return node;
            }
        }

        return null;
    }

    /// <summary>
    /// Set all map nodes "unselected" - hide their selection arrow
    /// </summary>
    private void DeselectAllMapNodes()
    {
        var navNodes = GetMapNavNodes();

        foreach (var node in navNodes)
	    {
            node.slot.arrowButton.SetActive(false);
        }
    }

    /// <summary>
    /// Select a given map node (show its selection arrow)
    /// </summary>
    /// <param name="node"></param>
    private void SelectMapNode(MapNodeDataComponent node)
	{
        // Does nothing when the node's arrow is already showing, so repeated hovers and submits
        // replay no sound; null clears all arrows.
        if (node == null || !node.slot.arrowButton.activeSelf)
        {
			DeselectAllMapNodes();

			if (node != null)
			{
				var mapNavNodes = GetMapNavNodes();
				// A node outside the navigable list is still remembered and plays the sound, but
				// gets no arrow.
				if (mapNavNodes.Contains(node))
				{
					node.slot.arrowButton.SetActive(true);
				}

				lastSelectedNode = node;

				AppleTVFocusModeUtils.PlaySelectedSound(gameObject);
			}
		}
    }

    /// <summary>
    /// Retrieve a node from a list that is the node that is the closest to being in a specified direction from a specified node 
    /// </summary>
    /// <param name="nodes"></param>
    /// <param name="dir"></param>
    /// <param name="initial"></param>
    private MapNodeDataComponent GetMapBestNodeTowardsDir(List<MapNodeDataComponent> nodes, Vector2 dir, MapNodeDataComponent initial)
    {
		var currentNodePos = initial.transform.position;
		var bestNode = initial;
		// Returns the initial node when no candidate lies strictly ahead, which callers read as
		// "no move possible".
		float bestscore = Mathf.NegativeInfinity;

		foreach (var node in nodes)
		{
			if (node == initial)
				continue;

			Vector2 nodeToCurrent = node.transform.position - currentNodePos;
			float angle = Vector2.Dot(dir, nodeToCurrent);

			if (angle <= 0f)
				continue;

			// Dot over squared distance favours near, well-aligned nodes: a node 2 units straight
			// ahead scores 2/4 = 0.5, one 4 units ahead scores 4/16 = 0.25.
			float score = angle / nodeToCurrent.sqrMagnitude;

			if (score > bestscore)
			{
				bestscore = score;
				bestNode = node;
			}
		}

        return bestNode;
    }

    /// <summary>
    /// Submit (A key) handling
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSubmit(BaseEventData eventData)
    {
		Debug.Log($"!!!!! UIMapNavProxy.OnSubmit event:{eventData}");

		var selectedNode = GetMapSelectedNode();
		if (selectedNode != null)
		{
            // Reenter takes precedence when both actions would apply to the selected node.
            if (selectedNode.slot.reenterButton.activeSelf)
            {
                selectedNode.slot.OnClickReenter();
            }
            else
            {
                selectedNode.slot.OnClick();
			}

			// Node was already selected, so this only has an effect if the click hid its arrow.
			SelectMapNode(selectedNode);
		}
	}

    /// <summary>
    /// Select (current selected object changed) handling
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSelect(BaseEventData eventData)
	{
        var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		Debug.Log($"!!!!! UIMapNavProxy.OnSelect event:{eventData} sel:{currentSelectedGameObject?.name}");

		// A move handled by OnMove marks the event used; acting here again would select twice.
		if (eventData.used)
		{
			Debug.Log($"!!!!! UIMapNavProxy.OnSelect: event was used by MapProxyOnMove already, bailing out");
			return;
		}

		var navNodes = GetMapNavNodes();

		if (navNodes.Count == 0)
		{
			return;
		}

        // Cold selection with no direction restores the last node when still reachable, else the
        // first node.
        if (eventData.GetType() != typeof(AxisEventData))
        {
            // no axis - "cold" selecting 
            if (lastSelectedNode != null && navNodes.Contains(lastSelectedNode))
            {
                // restore to the previously selected node
                pendingSelectNode = lastSelectedNode;

				Debug.Log($"UIMapNavProxy.OnSelect: no axis - selecting lastSelectedNode:{lastSelectedNode}");
			}
            else
            {
                Debug.Log($"UIMapNavProxy.OnSelect: no axis - selecting the first navNode");

				// select the first nav noe
                pendingSelectNode = navNodes[0];

			}

            return;
        }

        if (eventData.GetType() == typeof(AxisEventData))
		{
			AxisEventData axisEventData = (AxisEventData)eventData;

			// Cannot be reached, since an empty list already returned above.
			if (navNodes.Count < 1)
			{
				Debug.Log($"UIMapNavProxy.OnSelect: no nodes, calling base.OnMove to keep going");
				currentSelectedGameObject.GetComponent<Selectable>().OnMove(axisEventData); // exit the current list
				return;
			}

			Vector2 dir = axisEventData.moveVector.normalized;

			// the user just pressed Up/Down/Left/Right - which means
			// we want to select the node that is the most suitable in that direction
			Vector2 direction = -dir;
			var selectedNode = GetMapBestNodeTowardsDir(navNodes, direction, navNodes[0]);

            Debug.Log($"UIMapNavProxy.OnSelect: selecting the best node:{selectedNode} in the direction:{dir}");
            pendingSelectNode = selectedNode;
		}
	}

	/// <summary>
	/// Move (Left/Right/Up/Down keys) handling
	/// </summary>
	/// <param name="eventData"></param>
	public void OnMove(AxisEventData eventData) 
    {
        var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		Debug.Log($"!!!!! UIMapNavProxy.OnMove event:{eventData} sel:{currentSelectedGameObject?.name}");

		Vector2 dir = eventData.moveVector.normalized;
        List<MapNodeDataComponent> navNodes = GetMapNavNodes();
        MapNodeDataComponent selectedNode = GetMapSelectedNode();

		if (navNodes.Count < 1)
        {
            DeselectAllMapNodes();
            return;
        }

        if (selectedNode == null)
        {
            // no nav component selected, select first one
            SelectMapNode(navNodes[0]);
            eventData.Use();
			// Keeps focus on this proxy so the event system does not leave the map.
			eventData.selectedObject = gameObject; // stay in the current selectable object
            return;
        }

        // we have a selected nav node
        MapNodeDataComponent bestNode = GetMapBestNodeTowardsDir(navNodes, dir, selectedNode);

        if (bestNode != selectedNode)
        {
            SelectMapNode(bestNode);
            eventData.Use();
			eventData.selectedObject = gameObject; // stay in the current selectable object
            return;
        }

        // No better node in that direction: the arrows are cleared and the event is left unused,
        // so navigation can pass on to other selectables.
        DeselectAllMapNodes();
    }
}
