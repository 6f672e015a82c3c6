/*
 * A component on the shared parent of grouped check buttons that remembers which of them is
 * checked. UICheckButton attaches it through GetOrCreate and drops it through Remove.
 */
using UnityEngine;

public class CheckButtonsGroup : MonoBehaviour
{
    public UICheckButton CurrentCheckedButton { get; set; }

    public static void GetOrCreate(UICheckButton button)
    {
        // Needs a parent transform; an existing group there is reused, so all siblings share one
        // instance.
        Transform parent = button.transform.parent;
        button.ButtonsGroup = parent.GetComponent<CheckButtonsGroup>();
        if (button.ButtonsGroup != null)
        {
            return;
        }

        button.ButtonsGroup = parent.gameObject.AddComponent<CheckButtonsGroup>();
    }

    public static void Remove(UICheckButton button)
    {
        CheckButtonsGroup group = button.ButtonsGroup;
        // The reference is cleared before the scan so this button no longer counts; the group is
        // destroyed only when no child check button still points to it.
        button.ButtonsGroup = null;

        if (group == null)
        {
            return;
        }

        Transform groupTransform = group.transform;
        int childCount = groupTransform.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            Transform child = groupTransform.GetChild(i);

            UICheckButton checkButton = child.GetComponent<UICheckButton>();
            if (checkButton != null && checkButton.ButtonsGroup == group)
            {
                return;
            }
        }

        Destroy(group);
    }
}
