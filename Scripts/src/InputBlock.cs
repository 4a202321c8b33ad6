/*
 * Switches whether the attached Image intercepts pointer raycasts; passing true makes it catch
 * input.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputBlock : zfMonoBehaviourSingleton<InputBlock>
{
	public void Block(bool block)
	{
		base.GetComponent<Image>().raycastTarget = block;
	}
}
