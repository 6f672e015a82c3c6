/*
 * Holds a player's control impairments: forced crouching, inverted direction and disabled sprint,
 * all cleared together by Reset.
 */
using UnityEngine;

public class PlayerControlDisfunctionData
{
    private bool bForcedCrouchMode;
    
    public PlayerControlDisfunctionData ()
    {
       
    }

    public bool ForcedCrouchMode
    {
        get
        {
            return this.bForcedCrouchMode;
        }
        set
        {
            // Acts only on a real change, so leaving forced crouch tells FPSPlayer.Instance to
            // stand up once, while repeating the same value does nothing.
            if (this.bForcedCrouchMode != value)
            {
                this.bForcedCrouchMode = value;
                if (!this.bForcedCrouchMode)
                {
                    FPSPlayer.Instance.StandUp = true;
                }
            }
        }
    }
    
    public bool InvertDirection = false; 
    public bool DisableSprint = false;
 
    public void Reset()
    {
        DisableSprint = false;
        // Goes through the property, so clearing an active forced crouch also makes the player
        // stand up.
        ForcedCrouchMode = false;
        InvertDirection = false;
    }
    

}
