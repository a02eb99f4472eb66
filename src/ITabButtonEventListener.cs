/*
 * Receives notice when a tab button becomes selected or deselected.
 */
using UnityEngine;



public interface ITabButtonEventListener
{
	void OnTabButtonSelectedEvent();
	void OnTabButtonDeselectedEvent();
}
