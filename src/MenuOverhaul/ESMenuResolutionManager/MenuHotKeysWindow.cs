/*
 * Embedded hot-keys window: after base Start, disables the child UIAnchor; IsEmbedded returns
 * true.
 */
using System;
using UnityEngine;

public class MenuHotKeysWindow : HotKeysWindow
{
	protected override void Start()
	{
		base.Start();
		
		UIAnchor parentAnchor = GetComponentInChildren<UIAnchor>();
		
		if (parentAnchor != null)
		{
			parentAnchor.enabled = false;
		}
	}
	
	public override Boolean IsEmbedded()
	{
		return true;
	}
}
