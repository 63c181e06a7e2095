/*
 * Holds an inspector-assigned array of car GameObjects and contains no logic.
 */
using UnityEngine;

public class EnviromentCarGenerator : MonoBehaviour {
	public GameObject[] car;
}
