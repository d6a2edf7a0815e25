/*
 * Base for career items. GetItemType identifies the item, DoTasks applies its effect and reports
 * success, and Amount counts the charges left.
 */
using UnityEngine;

public abstract class CareerItemBase : MonoBehaviour{

	public abstract ItemUI.Type GetItemType();

	public abstract bool DoTasks();

	public int Amount;

	public string IconSpriteName = string.Empty;

}
