/*
 * Sets the UILocalize key for the current mode and relocalizes; ModeDependantBase runs Init and
 * then the handler for the mode.
 */
using UnityEngine;

public class LocalizeBasedOnMode : ModeDependantBase
{

	public string WantedKey;
	public string CopKey;

	public UILocalize TargetLocalize;

	protected override void Init()
	{
		// Uses a UILocalize on the same object when none is assigned.
		if(TargetLocalize==null)
			TargetLocalize = GetComponent<UILocalize>();
	}

	protected override void InCopMode()
	{
		TargetLocalize.key = CopKey;
		TargetLocalize.OnLocalize();
	}
	protected override void InWantedMode()
	{
		TargetLocalize.key = WantedKey;
		TargetLocalize.OnLocalize();
	}

}
