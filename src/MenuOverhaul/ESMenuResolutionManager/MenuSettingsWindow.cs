/*
 * Embedded settings window: after base Start, disables the child UIAnchor; IsEmbedded returns
 * true.
 */
using System;
using UnityEngine;

public class MenuSettingsWindow : SettingsWindow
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
