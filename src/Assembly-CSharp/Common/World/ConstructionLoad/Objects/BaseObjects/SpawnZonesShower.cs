/*
 * Unity component that only stores four public day and time settings.
 */
using UnityEngine;

public class SpawnZonesShower : MonoBehaviour
{
    public int DayToShow;
    public int MaxPossibleDay = 2;
    public int TimeToShow = 23;
    public bool ShouldLimitDays = true;
}
