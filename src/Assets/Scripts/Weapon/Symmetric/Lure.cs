/*
 * An empty component marking the lure; its members come from CachedMonoBehaviour.
 */
using UnityEngine;

public class Lure : CachedMonoBehaviour
{
}
