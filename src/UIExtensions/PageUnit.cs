/*
 * Tells its DraggablePanel to snap to a page when a press on this object ends, or when
 * OnChildrennUnPressed is called.
 */
using UnityEngine;

namespace UIExtensions
{
    public class PageUnit : MonoBehaviour
    {
        public DraggablePanel draggable;

        void Start()
        {
            // Falls back to the nearest parent DraggablePanel.
            if (draggable == null)
            {
                draggable = GetComponentInParent<DraggablePanel>();
            }
        }

        void OnPress(bool isDown)
        {
            if (!isDown)
            {
                draggable.Arrange();
            }
        }

        public void OnChildrennUnPressed()
        {
            draggable.Arrange();
        }
    } 
}
