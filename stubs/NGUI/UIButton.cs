// Stands in for NGUI: UIButton, of which the game uses only the index of a button's label.
public class UIButton : UIWidgetContainer
{
	public enum LabelsTypes { COMMON }
}
