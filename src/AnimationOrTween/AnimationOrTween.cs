/*
 * Enumerations for UI trigger events, playback direction and enable/disable conditions; Direction
 * and DisableCondition share signs, with -1 for reverse, 0 neutral and 1 forward.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
	public enum Direction
	{
		Reverse = -1,
		Toggle  = 0,
		Forward = 1,
	}
	
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable        = 0,
		DisableAfterForward = 1,
	}	
	public enum EnableCondition
	{
		DoNothing      = 0,
		EnableThenPlay = 1,
	}
}
