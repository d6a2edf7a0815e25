/*
 * Sets the target sprite's name to the cop or wanted name for the current mode; ModeDependantBase
 * calls Init before the handler for the mode.
 */
using UnityEngine;

public class SpriteBasedMode : ModeDependantBase 
{

	public string WantedSpriteName;
	public string CopSpriteName;

	public UISprite TargetSprite;

	protected override void Init()
	{
		if(TargetSprite==null)
			TargetSprite = GetComponent<UISprite>();
	}
	
	protected override void InCopMode()
	{
		TargetSprite.spriteName = CopSpriteName;
	}
	protected override void InWantedMode()
	{
		TargetSprite.spriteName = WantedSpriteName;
	}

}
