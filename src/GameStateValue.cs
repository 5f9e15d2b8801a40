/*
 * Per-object menu and game state values; RequestEquipment reads the menu state.
 */
using UnityEngine;

public class GameStateValue : MonoBehaviour {
	public GameManager.MenuStates menuState;
	public GameManager.GameStates gameState;
}
