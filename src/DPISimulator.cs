/*
 * Exposes the screen's DPI, as reported by Screen.dpi, through one static property.
 */
using UnityEngine;

public static class DPISimulator {
	public static float DPI {
		get { return Screen.dpi; }
	}
}
