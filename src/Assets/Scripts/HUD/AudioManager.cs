using UnityEngine;

/** Sound part of the HUD's object, which the HUD keeps a reference to. */
public class AudioManager : MonoBehaviour
{
}
