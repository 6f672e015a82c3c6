/*
 * While the player's object is inside, this trigger multiplies the player's radiation modifier by
 * RadiationMod and raises morale each frame. Exit, disable or destroy divides the modifier back,
 * and isActive makes each shelter undo only what it applied. A static count across all shelters
 * reports whether the player is inside any of them.
 */
using UnityEngine;

public class RadiationShelter : MonoBehaviour
{
	public float RadiationMod = 0.5f;
	public float MoralePerSecond = 1f;
	private bool isActive;
	/// <summary>
	/// Overlapping shelters each count once, and their factors compound: 0.5 twice gives 0.25.
	/// </summary>
	private static int enterredTriggersCount;

    public static bool IsPlayerInsideShelter()
    {
        return enterredTriggersCount > 0;
    }

	public void OnTriggerEnter( Collider col ) {
		if ( !isActive && col.gameObject == FPSPlayer.Instance.CachedGameObject ) {
			GameClient.player.PlayerData.RadiationModificator *= RadiationMod;
			isActive = true;
		    ++enterredTriggersCount;
		}
	}

	public void OnTriggerExit(Collider col){
		if (isActive && col.gameObject==FPSPlayer.Instance.CachedGameObject){
			GameClient.player.PlayerData.RadiationModificator /=RadiationMod;
			isActive = false;
		    --enterredTriggersCount;
        }
	}

	public void OnDisable ()
	{
        if (isActive)
        {
		    isActive = false;
            --enterredTriggersCount;
			GameClient.player.PlayerData.RadiationModificator /= RadiationMod;
        }
	}

	public void Update ()
	{
		if (isActive)
		{
			var pd = GameClient.player.PlayerData;
			if ((Useful.GetCurrentMapType()== MapTypes.PRIMARY) || !GameSettings.S.STORY2IsMoraleHidden)
			{
				pd.ChangeMorale(MoralePerSecond*Time.deltaTime, DeathReason.UNKNOWN);
            }
		}
	}

    public void OnDestroy()
    {
        OnDisable();
    }
}
