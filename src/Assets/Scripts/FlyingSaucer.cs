/*
 * Flies an object horizontally toward roughly the centre of the map and destroys it once it leaves
 * the map bounds. A static counter tracks how many exist: Awake increments it and OnDestroy
 * decrements it.
 */
using UnityEngine;

public class FlyingSaucer : CachedMonoBehaviour
{
    public static int AllSaucersAmount = 0;

    public float Speed;
    public float MaxErrorAngle = 30f;
    private Vector3 Direction;
    private Bounds MapBounds;

    public void Awake()
    {
        AllSaucersAmount++;
    }

	public void Start ()
    {
        if (GridStreaming.S != null)
        {
            MapBounds = GridStreaming.S.bounds;
        }
        else
        {
            Vector3 mapMax = Grid.grid.max;
            Vector3 mapMin = Grid.grid.min;

            // Bounds takes a centre and a size. For example, min (0,0,0) and max (100,20,100) give
            // centre (50,10,50) and size (100,20,100).
            MapBounds = new Bounds((mapMax + mapMin) / 2f, mapMax - mapMin);
        }

        Direction = MapBounds.center - CachedTransform.position;
        Direction.y = 0f;
        // Turns the heading about the vertical axis by a random angle within ±MaxErrorAngle, so
        // saucers do not all cross the exact centre.
        Direction = Quaternion.AngleAxis(Random.Range(-MaxErrorAngle, MaxErrorAngle), Vector3.up) * Direction;
        Direction.Normalize();
	}
	
	public void Update ()
    {
        CachedTransform.position += Direction * Time.deltaTime * Speed;
        if (!MapBounds.Contains(CachedTransform.position))
        {
            Destroy(gameObject);
            return;
        }
	}

    public void OnDestroy()
    {
        AllSaucersAmount--;
    }
}
