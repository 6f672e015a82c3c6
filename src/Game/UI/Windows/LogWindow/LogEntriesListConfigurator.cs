/// <summary>
/// Hands its log entry to the UILogItem control on each data update.
/// </summary>
public class LogEntriesListConfigurator : UIListItemConfigurator<UILogItem>
{
	public LogEntry Entry;
	
	public override void UpdateData(UILogItem control, bool bForced)
	{
		base.UpdateData(control, bForced);
		
		control.SetData(Entry);
	}
}
