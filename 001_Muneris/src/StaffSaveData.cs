/*
 * Saved state for one staff member: level, duty flags and state, remaining work time, and work and
 * rest finish times.
 */
using System;

public class StaffSaveData{
    public string staffID;
    public int currentLv;
    public DateTime workFinishTime;
    public DateTime restFinishTime;
    public int workRemainingTime;
    public StaffDutyState staffDutyState;
    public bool isOnDuty;
    public bool isFirstTimeOnDuty;
}
