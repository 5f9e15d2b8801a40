/*
 * Declares an empty component that adds no fields or behaviour when attached.
 */
using UnityEngine;

public class UpdateLeaderboardGui : MonoBehaviour {
	
}
