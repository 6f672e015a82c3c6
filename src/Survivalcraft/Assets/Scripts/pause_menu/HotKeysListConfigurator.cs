/// <summary>
/// Copies its HotKeyData into the UIHotKey control each time the list updates that control.
/// </summary>
public class HotKeysListConfigurator : UIListItemConfigurator<UIHotKey>
{
	public HotKeyData Data;
	
	public override void UpdateData(UIHotKey control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.Data = Data;
	}
}
