/*
 * Plain holder pairing a 2D radar position with its RadarPoint.
 */
using UnityEngine;

public class RadarItem
{
  public Vector2 position;
  public RadarPoint point;

  public RadarItem() { }

  public RadarItem( Vector2 pos , RadarPoint point )
  {
    this.position = pos;
    this.point    =  point;
  }
}
