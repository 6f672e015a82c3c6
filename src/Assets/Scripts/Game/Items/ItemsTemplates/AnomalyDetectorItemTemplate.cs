/// <summary>
/// Adds nothing beyond the shared overrides applied in GenerateItem.
/// </summary>
public class AnomalyDetectorItemTemplate : ItemTemplate
{
    public AnomalyDetectorItemTemplate ()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        
    }
}
