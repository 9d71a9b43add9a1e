/*
 * LevelPiece.SetContent finds this component on new content and calls LoadModel with the piece
 * object; the method body is empty, so the call changes nothing.
 */
using Elrizo.Legends.View.Game.Order;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

[ExecuteInEditMode]
public class SpawnUnitPiece : MonoBehaviour
{
    private GameObject viewInstance;

    public void LoadModel(GameObject levelPieceGO)
    {
    }
}
