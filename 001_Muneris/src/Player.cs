/*
 * Wraps one PlayerData instance and holds no other state or behaviour.
 */
using UnityEngine;

public class Player {
	
	public PlayerData playerData;
	
}
