/*
 * Closes the internet alert and restarts Initialization's ten-second countdown before it can
 * reappear.
 */
using UnityEngine;

public class IntenetAlertCloseBtn : GeneralCloseBtn {
	public Initialization initialization;

	protected override void closeAction () {
		initialization.resetInternetConnectionAlertTime();
	}
}
