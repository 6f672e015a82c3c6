/*
 * One labelled row of item stats for the UI, holding a current value, a value to compare against,
 * a wide-layout flag and transmutation data; both constructors set the flag to false and give it
 * fresh transmutation data.
 */
using UnityEngine;

public struct ItemCharacteristic
{
    // Fields
    public string Title;
    public string Value;
    public string OldValue;
    public bool IsWideValue; // Should value column expand along bottom padding?
    public TransmutationData TransData;

    // Constructor
    public ItemCharacteristic(string title, string value)
    {
        Title = title;
        Value = value;
        // With no old value given, OldValue is set to the new value, so both columns hold the same
        // text.
        OldValue = value;
        IsWideValue = false;
        TransData = new TransmutationData();
    }

    public ItemCharacteristic(string title, string value, string oldValue)
    {
        Title = title;
        Value = value;
        OldValue = oldValue;
        IsWideValue = false;
        TransData = new TransmutationData();
    }
}
