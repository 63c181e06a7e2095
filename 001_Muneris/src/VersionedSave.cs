/*
 * Pairs a save data string with its integer version number.
 */
using UnityEngine;

public class VersionedSave{
	
	public int version;
	public string data;
	
}
