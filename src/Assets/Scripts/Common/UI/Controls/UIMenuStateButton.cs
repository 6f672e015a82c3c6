using UnityEngine;

public class UIMenuStateButton : UICheckButton
{
	/// <summary>
	/// SUB_LABEL names the OverlayLabelIndex label slot.
	/// </summary>
	public enum LabelsEnum { SUB_LABEL = OverlayLabelIndex }

	public UIGameMenu.States	State;
	// ustawienie jako -1 oznacza ze item nie ma przypisanej nazwy panelu
	// >= 0 id itemu z którym jest zwiazany
	public int					LinkedID = -1;
}
