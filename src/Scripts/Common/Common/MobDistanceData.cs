/*
 * Pairs a respawnable object with its squared distance; Comparator orders ascending by that
 * distance so the nearest comes first, and equal distances compare as 0.
 */
using UnityEngine;

public struct MobDistanceData
{
    public RespawnableObject Controller;
    public float SquareDistance;
   
    public MobDistanceData(RespawnableObject Controller, float SquareDistance)
    {
        this.Controller = Controller;
        this.SquareDistance = SquareDistance;
    }

    public static int Comparator(MobDistanceData data, MobDistanceData anotherData)
    {
        if (data.SquareDistance < anotherData.SquareDistance)
            return -1;
        else if(data.SquareDistance > anotherData.SquareDistance)
            return 1;

        return 0;
    }
}
