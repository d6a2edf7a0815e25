/*
 * Lays out its child widgets in one row or column, sized by each child's whole bounds and
 * separated by Spacing. The layout starts from an anchor edge or is centered on the grid.
 * Reposition places the children at once. RepositionSmooth computes the same layout, then animates
 * each child there from its old position, using coroutines run on one shared, lazily created
 * CoroutineAgent object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UIExtensions
{
    public class Grid : MonoBehaviour
    {
        public Type type;

        public Anchor anchor;

        public bool RepositionOnStart = true;

        public bool IgnoreTimeScale = true;

        public float Spacing = 10;

        /// <summary>
        /// Filled by UpdateWidgets, which each reposition calls first.
        /// </summary>
        private List<UIWidget> widgets = new List<UIWidget>();



        static CoroutineAgent coroutineAgent;
        protected static CoroutineAgent CoroutineAgent
        {
            get
            {
                // Unity's null check also catches a destroyed agent, so a new one is created after
                // the old one is gone.
                if (!coroutineAgent)
                {
                    var go = new GameObject("CoroutineAgent");
                    coroutineAgent = go.AddComponent<CoroutineAgent>();
                }
                return coroutineAgent;
            }
        }

        void Start()
        {
            if (RepositionOnStart)
            {
                Reposition();
            }
        }
        public void Reposition()
        {
            UpdateWidgets();
            RepositionWithoutUpdate();
        }
        public void RepositionSmooth(float LerpTime = 3)
        {
            StopAllCoroutines();

            UpdateWidgets();

            // Old positions are saved before the instant layout overwrites them.
            var oldPositions = new Vector3[widgets.Count];
            for (int i = 0; i < widgets.Count; i++)
            {
                oldPositions[i] = widgets[i].transform.localPosition;
            }

            RepositionWithoutUpdate();
            for (int i = 0; i < widgets.Count; i++)
            {
                // The target is read from the new layout before the child is put back at its old
                // spot.
                CoroutineAgent.StartCoroutine(AnimatePos(LerpTime, oldPositions[i], widgets[i].transform.localPosition, widgets[i].transform));
                widgets[i].transform.localPosition = oldPositions[i];
            }
        }


        void RepositionWithoutUpdate()
        {
            if (type == Type.Horizontal)
            {
                var width = GetWidth();
                // cur is the leading edge: Center starts at -width/2, Min at 0 and Max at -width.
                // With widths 100 and 50 and Spacing 10, width is 160; when centered, the first
                // child goes at -30 and the second at 55.
                var cur = -(width / 2);

                if (anchor == Anchor.Min)
                    cur = 0;
                else if (anchor == Anchor.Max)
                    cur = -width;

                for (int i = 0; i < widgets.Count; i++)
                {
                    // Child i is paired with widgets[i], and the two match only when every child
                    // has a UIWidget.
                    var child = transform.GetChild(i);
                    var widget = widgets[i];
                    // The step uses the bounds including its children, as GetWidth does.
                    var bounds = widget.GetWholeBounds(transform);
                    child.localPosition = new Vector3(cur + bounds.extents.x, 0, 0);

                    cur += bounds.size.x + Spacing;
                }
            }

            else if (type == Type.Vertical)
            {
                // Walks along y the same way, so the first child gets the lowest y.
                var height = GetHeight();
                Debug.Log(height);
                var cur = -(height / 2);

                if (anchor == Anchor.Min)
                    cur = 0;
                else if (anchor == Anchor.Max)
                    cur = -height;

                for (int i = 0; i < widgets.Count; i++)
                {
                    var child = transform.GetChild(i);
                    var widget = widgets[i];
                    var bounds = widget.GetWholeBounds(transform);
                    child.localPosition = new Vector3(0, cur + bounds.extents.y, 0);


                    cur += bounds.size.y + Spacing;
                }
            }
        }

        float GetWidth()
        {
            float x = 0;
            for (int i = 0; i < widgets.Count; i++)
            {
                var bounds = widgets[i].GetWholeBounds(transform);
                x += bounds.size.x;
            }

            // Spacing goes only between neighbours, so n widgets add n-1 gaps.
            x += (widgets.Count - 1) * Spacing;

            return x;
        }

        float GetHeight()
        {
            float y = 0;
            for (int i = 0; i < widgets.Count; i++)
            {
                var bounds = widgets[i].GetWholeBounds(transform);
                y += bounds.size.y;
            }

            y += (widgets.Count - 1) * Spacing;

            return y;
        }

        void UpdateWidgets()
        {
            widgets.Clear();
            int count = transform.childCount;
            for (int i = 0; i < count; i++)
            {
                var child = transform.GetChild(i);
                var widget = child.GetComponent<UIWidget>();
                // Children without a UIWidget are skipped.
                if (widget)
                {
                    widgets.Add(widget);
                }
            }
        }

        IEnumerator AnimatePos(float LerpTime, Vector3 from, Vector3 to, Transform targetTransform)
        {
            float t = 0;

            // t advances by frame time divided by LerpTime, so LerpTime is in seconds. With
            // IgnoreTimeScale, unscaled time is used, and the animation keeps moving while time
            // scale is 0.
            while (t < 1)
            {
                // A destroyed target ends the animation early.
                if (!targetTransform)
                    break;

                targetTransform.localPosition = Vector3.Lerp(from, to, t);

                if (IgnoreTimeScale) t += Time.unscaledDeltaTime / LerpTime;

                else t += Time.deltaTime / LerpTime;

                yield return null;
            }

            // Sets the exact end point, since the last lerp step used a t below 1.
            if (targetTransform)
            {
                targetTransform.localPosition = to;
            }
        }





        public enum Type
        {
            Horizontal,
            Vertical
        }

        public enum Anchor
        {
            Min,
            Center,
            Max
        }

    }

}
