/*
 * Interactive hex-grid test scene: it builds a board in Start, then each Update reads the keyboard
 * and mouse to move the hovered hex, pick a center hex, toggle obstacles and switch modes. It then
 * fills the shared path list from the active mode, using A* pathfinding, a precomputed Dijkstra
 * tree, a ring or a range. Repaint redraws the colors from that state. In RING mode it also traces
 * the ring's outer border with a LineRenderer. The Dijkstra tree is rooted at the center, so it is
 * recalculated whenever the center or any hex's passability changes.
 */
using Lean.Touch;
using System.Collections.Generic;
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Elrizo.Legends.Model.Game;
using Elrizo.Battlechest.Client.View;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Battlechest.Common.Game.Gameboard;
using Elrizo.Battlechest.Common.PathFinderUtil;

public class HexGridTestController : MonoBehaviour
{
    public enum Mode
    {
        PATHFINDING,
        DISTANCE,
        RING,
        SPIRAL,
        DIJKSTRAPATH,
        QUANTITY
    }
    
    public enum TapAction
    {
        Display,
        Obstacle,
        Center,
        DijkstraCalc,
        PaintObstacle,
        PaintClear,
        QUANTITY
    }

    HexBoard board;
    /// <summary>
    /// Null until a center is first chosen with Space or a tap in Center mode; most modes do
    /// nothing while it is null.
    /// </summary>
    public HexCoord? center;
    public HexCoord mouseOver;
    public Mode mode;
    public Text modeText;
    public Vector2 desiredSize;
    public Button changeModeButton;
    public Text tapActionText;
    public TapAction tapAction;
    Dijkstra<GameHexGridItemData> dijkstra;
    /// <summary>
    /// Last hex toggled during the current press, so that dragging over one hex across many frames
    /// flips it only once.
    /// </summary>
    HexGridItem<GameHexGridItemData> lastTileToPaintObstacle;
    /// <summary>
    /// Set during Update and read by Repaint in the same frame to decide whether the ring border
    /// line is drawn.
    /// </summary>
    bool paintRingEdges;
    private void Start()
    {
        this.dijkstra = new Dijkstra<GameHexGridItemData>(1000, PathfindingUtil.Inst.Distance);
        this.board = new HexBoard(desiredSize, Vector2.zero, SROptions.Current.DefaultContainer.GridTestWidth, SROptions.Current.DefaultContainer.GridTestHeight);
        HexBoardViewComponent.Instance.SetBoard(board);
        HexBoardViewComponent.Instance.SetBoard(this.board);
        HexBoardViewComponent.Instance.MakeItemsStatus(board.HexGrid.mapData.Select(item => item.data.view), true);
    }

    private void Update()
    {
        // Returning here also skips Repaint, so the board keeps last frame's colors while the GUI
        // holds the pointer.
        if (LeanTouch.GuiInUse)
        {
            return;
        }
        
        if (Input.GetKeyUp(KeyCode.Q))
        {
            // Reloading the active scene resets the board, obstacles and center to their start
            // state.
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        if (Input.GetKeyUp(KeyCode.Y)) 
        {
            mode = Mode.PATHFINDING;
        }

        if (Input.GetKeyUp(KeyCode.U)) 
        {
            mode = Mode.DISTANCE;
        }

        if (Input.GetKeyUp(KeyCode.I)) 
        {
            mode = Mode.RING;
        }

        if (Input.GetKeyUp(KeyCode.O)) 
        {
            mode = Mode.SPIRAL;
        }

        this.modeText.text = mode.ToString();
        this.tapActionText.text = tapAction.ToString();
        
        // The pointer is projected onto the z = 0 plane, where the board lies, before being mapped
        // to a hex.
        var mouseToXz = GetMousePositionOnXYPlane();
        Point point = (Point) mouseToXz;
        var hexItem = board.PointToHexItem(point);
        this.mouseOver = hexItem.coord;

        if (Input.GetKeyUp(KeyCode.Space) || (Input.GetMouseButtonUp(0) && this.tapAction == TapAction.Center))
        {
            this.center = this.mouseOver;
            // The Dijkstra tree is rebuilt from the new center, so later DIJKSTRAPATH queries give
            // paths back to this hex.
            this.dijkstra.Calculate(board.GetHexItem(this.center.Value));
        }

        // The path is rebuilt from scratch every frame, so it stays empty when no center is set or
        // the pointer is on the center.
        this.path.Clear();
        // This local shadows the center field and holds the board item, not the coordinate.
        var center = this.center.HasValue? board.GetHexItem(this.center.Value) : null;

        if (center != null)
        {
            if (Input.GetMouseButtonUp(0) && this.tapAction == TapAction.DijkstraCalc)
            {
                this.dijkstra.Calculate(center);
            }
            
            
            var distance = HexCoord.Distance(this.center.Value, mouseOver);
            this.paintRingEdges = false;

            switch (this.mode)
            {
                case Mode.PATHFINDING:
                    if (distance > 0)
                    {
                        this.path = PathFind(this.center.Value, mouseOver);
                    }
                    break;
                case Mode.DIJKSTRAPATH:
                    if (distance > 0)
                    {
                        // This reads the tree built at the last Calculate call, which is the most
                        // recent center or obstacle change.
                        this.path = this.dijkstra.GetPath(board.GetHexItem(this.mouseOver)).Select(item => item.coord).ToList();
                    }
                    break;
                case Mode.RING:
                    if (distance > 0)
                    {
                        this.paintRingEdges = true;
                        // Only hexes exactly `distance` steps away are kept, and impassable ones
                        // are dropped, so the yellow ring can have gaps.
                        this.path = board.HexGrid.GetHexsInRing(center, distance)
                            .Where(item => item.data.isPassable)
                            .Select(item => item.coord).ToList();
                    }
                    break;
                case Mode.DISTANCE:
                    if (distance > 0)
                    {
                        // The passability predicate goes to the range query, and the flattened
                        // result is filtered again, so only passable hexes are painted.
                        this.path = board.HexGrid.GetHexsInRange(center, distance, item => item.data.isPassable).Flatten().Where(item => item.data.isPassable).Select(item => item.coord).ToList();
                    }
                    break;
            }
        }

        // GetMouseButton is true on every frame the button is held, which lets a drag paint
        // obstacles across several hexes.
        if (Input.GetKeyUp(KeyCode.K) || (Input.GetMouseButton(0) && this.tapAction == TapAction.Obstacle))
        {
            if (lastTileToPaintObstacle != hexItem)
            {
                hexItem.data.isPassable = !hexItem.data.isPassable;
                this.lastTileToPaintObstacle = hexItem;
                // Toggling passability invalidates the Dijkstra tree, so it is rebuilt from the
                // current center.
                if (center != null) this.dijkstra.Calculate(center);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Clearing on release lets the next press toggle the same hex again.
            lastTileToPaintObstacle = null;
        }
        
        this.Repaint();


    }

    public void ChangeMode()
    {
        // Cycles through the modes and wraps with QUANTITY, for example DIJKSTRAPATH (4) + 1 = 5,
        // and 5 % 5 = 0 gives PATHFINDING.
        mode = (Mode)(((int) mode + 1) % (int)Mode.QUANTITY);
    }
    
    public void ChangeTapMode()
    {
        // Same wrap over six actions, so PaintClear (5) goes back to Display (0).
        tapAction = (TapAction)(((int) tapAction + 1) % (int)TapAction.QUANTITY);
    }

    /// <summary>
    /// Paints in layers, and later calls overwrite earlier colors on the same hex: white reset,
    /// gray obstacles, red center, green hover, then yellow path.
    /// </summary>
    public void Repaint()
    {
        // Unpaint
        HexBoardViewComponent.Instance.MakeItemsColor(board.HexGrid.mapData.Select(item => item.data.view), Color.white);
        
        // Paint Obs
        HexBoardViewComponent.Instance.MakeItemsColor(board.HexGrid.mapData.Where(item => !item.data.isPassable).Select(item => item.data.view), Color.gray);
        
        if (center.HasValue)
        {
            this.ChangeHexFromCoord(center.Value, Color.red);
        }
        this.ChangeHexFromCoord(mouseOver, Color.green);
        
        foreach (var coord in this.path)
        {
            this.ChangeHexFromCoord(coord, Color.yellow);
        }
        
        var positions = new List<Vector3>();
        // A hex's outer edges are collected for each ring coordinate, including impassable ones.
        // The corners are then chained into a polyline by repeatedly taking the nearest remaining
        // point.
        if (this.paintRingEdges)
        {
            var center = this.center.HasValue? board.GetHexItem(this.center.Value) : null;
            var distance = HexCoord.Distance(this.center.Value, mouseOver);
            
            var items = HexCoord.GetHexsInRing(center.coord, distance).ToList();
        
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                this.FindEdges(center.coord, item, positions);
            }

            var changedPositions = new List<Vector2>();
            // The chain starts from whichever corner was collected first.
            var firstPoint = (Vector2) positions.RemoveAsBagWithIndex(0);
            changedPositions.Add(firstPoint);
            while (positions.Count > 0)
            {
                int index = -1;
                var distanceToClosest = float.MaxValue;
                for (int i = 0; i < positions.Count; i++)
                {
                    var eval = positions[i];
                    var d = Vector2.Distance(firstPoint, eval);
                    if (d < distanceToClosest)
                    {
                        distanceToClosest = d;
                        index = i;
                    }
                }

                var point = positions.RemoveAsBagWithIndex(index);
                // Adjacent ring hexes share corners, so points within 0.03 of the current end are
                // treated as duplicates and discarded rather than appended.
                if (distanceToClosest > 0.03f)
                {
                    firstPoint = point;
                    changedPositions.Add(firstPoint);
                }
            }
            
            this.PaintEdges(changedPositions);
        }
        else
        {
            // Outside ring mode, an existing line is hidden by setting its point count to zero.
            var lineRenderer = this.gameObject.GetComponent<LineRenderer>();
            if (lineRenderer != null) lineRenderer.positionCount = 0;
        }
    }

    public Color c1 = Color.yellow;
    public Color c2 = Color.red;
    /// <summary>
    /// Creates the LineRenderer on first use. It colors the line from c1 at the start to c2 at the
    /// end and places the 2D points at z = 0.
    /// </summary>
    private void PaintEdges(List<Vector2> positions)
    {
        var lineRenderer = this.gameObject.GetComponent<LineRenderer>();

        if (lineRenderer == null)
        {
            lineRenderer = this.gameObject.AddComponent<LineRenderer>();
        }

        lineRenderer.material =
            new Material(Shader.Find("Particles/Additive"));
        lineRenderer.widthMultiplier = 0.2f;
        lineRenderer.positionCount = positions.Count;
        lineRenderer.widthMultiplier = 0.05f;
        var alpha = 1.0f;
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(c1, 0.0f), new GradientColorKey(c2, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
        );
        lineRenderer.colorGradient = gradient;

        for (int i = 0; i < positions.Count; i++)
        {
            var position = positions[i];
            lineRenderer.SetPosition(i, position);
        }
    }


    /// <summary>
    /// Appends the corners of the edges that face away from the center. For each neighbor farther
    /// out, it keeps that neighbor's corners lying closer to this hex's center than spacing / 1.2.
    /// On regular hexes the shared corners sit at about 0.58 of the spacing and the next ones at
    /// about 1.15, so only the two corners of the shared edge pass.
    /// </summary>
    private void FindEdges(HexCoord center, HexCoord coord, List<Vector3> positions)
    {
        var myDistance = HexCoord.Distance(center, coord);
        var neighbors = HexCoord.GetAllNeighbors(coord);
        for (int i = 0; i < neighbors.Count; i++)
        {
            var neighbor = neighbors[i];
            var distance = HexCoord.Distance(center, neighbor);
            if (distance > myDistance)
            {
                var sqrDistance = Vector2.Distance((Vector2) board.HexToCenter(coord), (Vector2) board.HexToCenter(neighbor));
                var corners = Layout.PolygonCorners(board.Layout, neighbor);
                for (int j = 0; j < corners.Count; j++)
                {
                    var p2 = corners[j];
                    if (Vector2.Distance((Vector2) board.HexToCenter(coord), (Vector2) p2) < sqrDistance / 1.2f)
                    {
                        positions.Add((Vector3) p2);
                    }
                }
            }
        }
    }

    public void ChangeHexFromCoord(HexCoord coord, Color color)
    {
        // Channel 0 of the hex view is the one every paint call in this class uses.
        board.HexGrid.CoordToMapDataItem(coord).data.view.SetColor(color, 0);
    }
    
    public List<HexCoord> path = new List<HexCoord>();
    /// <summary>
    /// Static planes shared by the projection helpers. XZ is horizontal through the origin, and XY
    /// faces along -z, matching the board's z = 0 plane.
    /// </summary>
    private static Plane XZPlane = new Plane(Vector3.up, Vector3.zero);
    private static Plane XYPlane = new Plane(Vector3.back, Vector3.zero);

    public List<HexCoord> PathFind(HexCoord source, HexCoord dest)
    {
        var res = PathFinder<GameHexGridItemData>.FindPath(this.board.GetHexItem(source), this.board.GetHexItem(dest),
            PathfindingUtil.Inst.Distance, PathfindingUtil.Inst.Estimate);

        // A null result means no route was found, and the caller gets an empty list so nothing is
        // highlighted.
        if (res == null)
        {
            return new List<HexCoord>();
        }
        
        return res.Select(item => item.coord).ToList();
    }
    
   

    public static Vector3 GetMousePositionOnXZPlane()
    {
        float enter;
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
        bool ret = XZPlane.Raycast(ray, out enter);
        if (ret)
        {
            var pair = ray.GetPoint(enter);
            // The y coordinate is zeroed to remove floating-point drift left by the ray
            // intersection.
            pair.y = 0;
            return pair;
        }
        // Raycast fails when the ray is parallel to or points away from the plane, and the origin
        // is then returned instead.
        return Vector3.zero;
    }
    
    public static Vector3 GetMousePositionOnXYPlane()
    {
        float enter;
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
        bool ret = XYPlane.Raycast(ray, out enter);
        if (ret)
        {
            var pair = ray.GetPoint(enter);
            pair.z = 0;
            return pair;
        }
        return Vector3.zero;
    }
    
    /// <summary>
    /// Same projection as GetMousePositionOnXYPlane, but for any screen position rather than the
    /// current mouse position.
    /// </summary>
    public static Vector3 GetPositionOnXYPlane(Vector2 position)
    {
        float enter;
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(position);
        bool ret = XYPlane.Raycast(ray, out enter);
        if (ret)
        {
            var pair = ray.GetPoint(enter);
            pair.z = 0;
            return pair;
        }
        return Vector3.zero;
    }
}
