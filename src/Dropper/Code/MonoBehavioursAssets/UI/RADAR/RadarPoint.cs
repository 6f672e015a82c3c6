// What a radar item marks
public enum RadarPoint
{
  Player = 0,
  EvacZone,
  Tasks,
  Enemy,
  Pickup
}
