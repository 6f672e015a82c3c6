/*
 * Sits on a child of the horror and forwards DamageEvent animation calls to the parent
 * controller's OnDamageEvent, ignoring mod.
 */
using UnityEngine;

public class UnstoppableHorrorEvents : MonoBehaviour
{
    private UnstoppableHorrorController controller;

    private void Awake()
    {
        controller = this.transform.parent.GetComponent<UnstoppableHorrorController>();
    }

    public void DamageEvent(float mod)
    {
        if (controller != null)
        {
            controller.OnDamageEvent();
        }
    }
}
