/*
 * Pairs a requirement's display title with whether it is currently met.
 */
using UnityEngine;

public class AdventureRequirement
{
	public string Title = string.Empty;
	public bool IsMet;

	public AdventureRequirement()
	{
	}

	public AdventureRequirement(string title, bool bMet)
	{
		Title = title;
		IsMet = bMet;
	}
}
