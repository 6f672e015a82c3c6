/// <summary>
/// List item base: UpdateData records the bound control, and UIList looks items up by UniqueID.
/// </summary>
public abstract class UIListItemConfigurator<Control> where Control : UIControl
{
	public Control CachedControl { get; private set; }
	public object UniqueID;

	protected UIListItemConfigurator()
	{
	}

	public virtual void UpdateData(Control control, bool bForced)
	{
		CachedControl = control;
	}
}
