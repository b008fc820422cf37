using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tappable component: a tap (a pointer click on its object) calls OnClickEvent, which
/// subclasses extend.
/// </summary>
public class TouchableBehavior : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData) {
		OnClickEvent();
	}

	public virtual void OnClickEvent() {
	}
}
