/*
 * Lets a UI object be dragged with the pointer. The offset between object and pointer is recorded
 * when the drag begins and kept while dragging, so the object doesn't jump to the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragableWindow : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    public Vector3 offset;

    public void OnBeginDrag(PointerEventData eventData)
    {
        offset = transform.position - (Vector3)eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = (Vector3)eventData.position + offset;
    }

    

}
