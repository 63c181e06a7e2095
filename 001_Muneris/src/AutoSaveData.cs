/*
 * Holds one DateTime, NextAutoSaveTime, for timing the next automatic save.
 */
using System;
public class AutoSaveData
{
	public DateTime NextAutoSaveTime;
}
