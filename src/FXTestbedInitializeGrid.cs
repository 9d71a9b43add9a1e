/*
 * Sets up the level hex view for the test scene. It combines the testbed's board with the
 * background's board metadata, shows the hexes in place and moves the view onto an unselectable
 * layer.
 */
using Elrizo.Legends.Utils;
using TheLevel;
using UnityEngine;
using _LevelEditorStuff.Code;

public class FXTestbedInitializeGrid : MonoBehaviour {
  public void Execute() {
    var board = FXTestbedController.Instance.Board();
    var bkgDef = FindObjectOfType<EncounterBkgDefinition>();
    var boardMetadata = LevelBoardMetadata.Load(bkgDef.boardMetadata);
    LevelHexView.Instance.SetBoard(board, boardMetadata);
    LevelHexView.Instance.ChangeVisibility(LevelHexView.LevelHexVisibility.InPlace);
    LevelHexView.Instance.gameObject.MoveToLayer("UnselectableLevelEditor");
  }
}
