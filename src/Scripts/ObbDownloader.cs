/*
 * Empty component that declares only a parameterless constructor and has no behaviour.
 */
using UnityEngine;

public class ObbDownloader : MonoBehaviour {
	public ObbDownloader() {}
}
