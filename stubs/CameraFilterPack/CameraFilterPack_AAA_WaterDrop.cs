// Stands in for CameraFilterPack: the water drops image effect of a camera, which keeps its values and draws nothing.
using UnityEngine;

public class CameraFilterPack_AAA_WaterDrop : MonoBehaviour
{
	public float Distortion;
}
