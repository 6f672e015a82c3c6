/*
 * Turns the light on outside the daytime hour range taken from the shared day controller, and
 * checks the current hour every 0.1 seconds.
 */
using UnityEngine;

public class LightSourceController : CachedMonoBehaviour 
{
    public Light LightSource;
    public byte MinDayHour = 6;
    public byte MaxDayHour = 22;
    DayController dayController;
    float nextVisibilityCheckTime;

    void Start()
    {
        dayController = DayController.S;
    }

    void Update()
    {
        if (Time.time >= nextVisibilityCheckTime)
        {
            byte curHour = dayController.CurrentHour;
            // Day covers MinDayHour up to but not including MaxDayHour. With the defaults 6 and
            // 22, hours 6 to 21 keep the light off and hour 22 turns it on.
            bool visible = (curHour >= MinDayHour && curHour < MaxDayHour);
            if (LightSource.enabled != !visible)
            {
                LightSource.enabled = !visible;
            }
            nextVisibilityCheckTime = Time.time + 0.100f;
        }
    }
}
