/*
 * Brings this object to the centre of its enclosing scroll area. A UICenterOnChild in a parent is
 * used when one exists, and only while it is enabled. Otherwise a clipped parent panel is sprung,
 * with strength 6, toward an offset that places the object at the panel origin.
 */
using UnityEngine;

public class CenterOnScrollView : MonoBehaviour 
{
	public CenterOnScrollView()
	{
	}

	public void SetToCenter()
	{
		UICenterOnChild centerOnChild = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if(centerOnChild != null)
		{
			if(centerOnChild.enabled)
			{
				centerOnChild.CenterOn(transform);
			}
		}
		else if(panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
			UIScrollView scrollView = panel.GetComponent<UIScrollView>();
			// Negating the object's position in panel space gives the panel offset that moves the
			// object to the origin.
			Vector3 offset = -panel.cachedTransform.InverseTransformPoint(transform.position);

			// On an axis the scroll view cannot move, the panel keeps its current position.
			if(!scrollView.canMoveHorizontally)
			{
				offset.x = panel.cachedTransform.localPosition.x;
			}
			if(!scrollView.canMoveVertically)
			{
				offset.y = panel.cachedTransform.localPosition.y;
			}

			SpringPanel.Begin(panel.cachedGameObject, offset, 6f);
		}


	}
}
