/*
 * Snaps a paged scroll view to one page and marks that page's indicator icon. Arrange predicts
 * where the drag momentum will carry the pages and picks the page nearest to the stored base
 * point. It centers that page with a CenterOnScrollView, colors the icons by the page's sibling
 * index and reports it through OnSeenObj. SetUpIcons builds one icon per PageUnit and must run
 * before Arrange for any icon to be colored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace UIExtensions
{
    public class DraggablePanel : MonoBehaviour
    {
        public Grid.Type type;
        public Grid PageIconsGrid;
        public GameObject Icon;
        public Color SelectedColor;
        public Color UnselectedColor;

        /// <summary>
        /// World position taken at Awake, the point a page is snapped toward.
        /// </summary>
        Vector3 BasePos;
        UIScrollView view;
        [HideInInspector]
        public Action<GameObject> OnSeenObj = obj => { return; };

        private List<UISprite> icons = new List<UISprite>();

        void Awake()
        {
            BasePos = transform.position;
            view = GetComponent<UIScrollView>();
        }

        public void Arrange()
        {
            Transform nearestPage = null;
            float nearestDistance = float.PositiveInfinity;
            // Inactive pages count too, because of the true argument.
            var pages = GetComponentsInChildren<PageUnit>(true).Select(unit => unit.transform).ToList();
            float point = BasePos.x;

            if (type == Grid.Type.Vertical)
            {
                point = BasePos.y;
            }

            // Shifts the target point against the distance the current momentum still carries the
            // pages along the panel's axis (GetMomentumDist), to the page that will come to rest.
            point -= GetMomentumDist(type == Grid.Type.Horizontal ? view.currentMomentum.x : view.currentMomentum.y, view.momentumAmount);


            for (int i = 0; i < pages.Count; i++)
            {
                var page = pages[i];

                float dist;

                if (type == Grid.Type.Horizontal)
                {
                    dist = Mathf.Abs(page.position.x - point);
                }
                else
                {
                    dist = Mathf.Abs(page.position.y - point);
                }

                // The strict comparison keeps the first of several equally near pages.
                if (dist < nearestDistance)
                {
                    nearestDistance = dist;
                    nearestPage = page;
                }
            }
            if (nearestPage != null)
            {

                // Adds a fresh CenterOnScrollView on every call.
                nearestPage.gameObject.AddComponent<CenterOnScrollView>().SetToCenter();
                // The sibling index picks the icon, so pages should be siblings in the same order
                // as the icons.
                UpdateIcons(nearestPage.GetSiblingIndex());
                OnSeenObj(nearestPage.gameObject);
            }
        }

        public void Arrange(Transform toShow)
        {
            toShow.gameObject.AddComponent<CenterOnScrollView>().SetToCenter();
            UpdateIcons(toShow.GetSiblingIndex());
            OnSeenObj(toShow.gameObject);
        }

        public void SetUpIcons()
        {
            PageIconsGrid.transform.ClearChildren();
            icons.Clear();


            var pages = GetComponentsInChildren<PageUnit>(true).Select(unit => unit.transform).ToList();

            for (int i = 0; i < pages.Count; i++)
            {
                GameObject icon = Instantiate(Icon);

                icon.transform.SetParent(PageIconsGrid.transform);

                icon.transform.localScale = Vector3.one;

                icons.Add(icon.GetComponent<UISprite>());
            }

            PageIconsGrid.Reposition();
        }

        /// <summary>
        /// Gives the stopping distance under constant deceleration, momentum squared over twice the
        /// damping, with the sign of the momentum. For example, momentum -4 with damping 2 gives
        /// 16/4 = 4, returned as -4.
        /// </summary>
        float GetMomentumDist(float momentum, float damping)
        {
            float sign = Mathf.Sign(momentum);

            float dist = (momentum * momentum) / (2 * damping);

            return dist * sign;
        }

        void UpdateIcons(int index)
        {
            // If SetUpIcons has not run, there are no icons and nothing is colored.
            if (icons == null || icons.Count < 1)
                return;

            // An index outside the list leaves every icon unselected.
            for (int i = 0; i < icons.Count; i++)
            {
                if (i == index)
                {
                    icons[i].color = SelectedColor;
                }
                else
                {
                    icons[i].color = UnselectedColor;
                }
            }
        }

    }

}
