/*
 * Declares an empty component with no fields, callbacks or behaviour of its own.
 */
using UnityEngine;

public class ShadowsReceiver : MonoBehaviour {


}
