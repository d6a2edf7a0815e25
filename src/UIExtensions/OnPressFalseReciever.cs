/*
 * Runs every EventDelegate in onPressFalse, in list order, when NGUI reports a press ending on
 * this object (OnPress false); presses starting are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UIExtensions
{
    public class OnPressFalseReciever : MonoBehaviour 
	{
		public List<EventDelegate> onPressFalse = new List<EventDelegate>();

        private void OnPress(bool isDown)
        {
            if (!isDown)
            {
                for (int i = 0; i < onPressFalse.Count; i++)
                {
                    onPressFalse[i].Execute();
                }
            }
        }
    }
}
