using UnityEngine;


/// <summary>
/// Define a UI tranmutation characteristic.
/// </summary>
public class UITransmutationCharacteristic : UIControl
{	
	/// <summary>
	/// Positive and Negative double as FirstProgressLayer phase indices 0 and 1.
	/// </summary>
	private enum ProgressChangeType
	{
		Positive = 0,
		Negative,
		NoChange,
	}
    
	public UILabel NameLabel = null;							// Specifies the name label.
	public UILabel ValueLabel = null;							// Specifies the value label.
	public UILabel OldValueLabel = null;						// Specifies the old value label.
	public UILabel ProgressLabel = null;						// Specifies the progress label.
	public UISprite SeparatorIcon = null;						// Specifies the separator icon.
	public UISprite ProgressBackground = null;					// Specifies the progress background sprite.
	public UISprite FirstProgressLayer = null;					// Specifies the first progress layer sprite.
	public UISprite SecondProgressLayer = null;					// Specifies the second progress layer sprite.
	

	private bool AreSpritesVisible
	{
		set
		{
			SeparatorIcon.Visible = value;
			ProgressBackground.Visible = value;
			FirstProgressLayer.Visible = value;
			SecondProgressLayer.Visible = value;
		}
	}
	

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		NameLabel.text = string.Empty;
		ValueLabel.text = string.Empty;
		OldValueLabel.text = string.Empty;
		ProgressLabel.text = string.Empty;
		
		AreSpritesVisible = false;
	}
	
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetData(ItemCharacteristic data)
	{
		// Format the name.
		string name = data.Title + " (" + Locale.Instance.Get("UI/Characteristics/Level") + " " + (data.TransData.CurLevel + 1);
		// The level is shown one-based with a direction mark. Example: CurLevel 2 and NextLevel 3
		// give "Title (Level 3+)".
		if(data.TransData.NextLevel > data.TransData.CurLevel)
		{
			name += "+";
		}
		else if(data.TransData.NextLevel < data.TransData.CurLevel)
		{
			name += "-";
		}
		name += ")";
		
		NameLabel.text = name;
		
		ValueLabel.text = data.Value;
		OldValueLabel.text = data.OldValue;
		
		// This must precede the NoChange branch, which hides the first layer again after every
		// sprite is shown.
		AreSpritesVisible = true;
		
		ProgressChangeType progressType = ProgressChangeType.NoChange;
		if(data.TransData.Next > data.TransData.Current)
		{
			progressType = ProgressChangeType.Positive;
		}
		else if(data.TransData.Next < data.TransData.Current)
		{
			progressType = ProgressChangeType.Negative;
		}
		
		if(progressType == ProgressChangeType.NoChange)
		{
			FirstProgressLayer.Visible = false;
		}
		else
		{
			FirstProgressLayer.Phase = (int)progressType;
			// For a gain, the first layer reaches Next and the second reaches Current, so the gain
			// band shows beyond Current. For a loss, the layers swap. Example: Current 0.4 and
			// Next 0.6 give fills of 0.6 and 0.4.
			FirstProgressLayer.fillAmount = ((int)progressType == 0 ? data.TransData.Next : data.TransData.Current);
		}
		
		SecondProgressLayer.fillAmount = progressType != ProgressChangeType.Negative ? data.TransData.Current : data.TransData.Next;
		
		// Format the progress.
		int currentProgressPercent = Mathf.RoundToInt(data.TransData.Current * 100.0f);
		// Example: Current 0.4 and Next 0.6 give "40%" followed by "+ 20%" in the first layer's
		// colour, written as NGUI colour markup with full alpha.
		int nextProgressPercent = Mathf.RoundToInt(data.TransData.Next * 100.0f);
		string progress = currentProgressPercent + "%";
		Color color;
		switch(progressType)
		{
		case ProgressChangeType.Positive:
			color = FirstProgressLayer.color;
			color.a = 1.0f;
			progress += "[" + NGUIText.EncodeColor(color) + "] + " + (nextProgressPercent - currentProgressPercent) + "%[-]";
			break;
			
		case ProgressChangeType.Negative:
			color = FirstProgressLayer.color;
			color.a = 1.0f;
			progress += "[" + NGUIText.EncodeColor(color) + "] - " + (currentProgressPercent - nextProgressPercent) + "%[-]";
			break;
		}
				
		ProgressLabel.text = progress;
	}
	

	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
	}
	
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
	}
}
