/*
 * Receives click events and hover changes, the flag giving the new hover state.
 */
using UnityEngine;

public interface IClickEventListener
{
	void OnClickEvent();
	void OnHoverEvent(bool a_bIsHovered);

}
