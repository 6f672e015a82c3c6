/*
 * Draws one radar marker as a sprite icon, a text label or a loaded texture, chosen by SetData.
 * Each private setter fills in its widget and hides the other two, so only one shows at a time,
 * and Hide turns all three off. The texture loaded into DynamicTexture is unloaded when the object
 * is destroyed.
 */
using UnityEngine;

public class UIRadarObject : CachedMonoBehaviour
{
    public UITexture DynamicTexture;
    public UISprite Icon;
    public UILabel Label;

    public void Hide()
    {
        DynamicTexture.Visible = false;
        Icon.Visible = false;
        Label.Visible = false;
    }

    public void SetData(Types type, string data, Color color)
    {
        // A type outside these three cases leaves the marker unchanged.
        switch (type)
        {
            case Types.SPRITE:
                setIcon(data, color);
                break;

            case Types.TEXT:
                setText(data, color);
                break;

            case Types.TEXTURE:
                setTexture(data, color);
                break;
        }
    }

    private void setText(string text, Color color)
    {
        Label.text = text;
        Label.color = color;
        Label.Visible = true;
        DynamicTexture.Visible = false;
        Icon.Visible = false;
    }

    private void setIcon(string spriteName, Color color)
    {
        Icon.spriteName = spriteName;
        Icon.color = color;
        // The arrow sprite is drawn at 12×12 and every other sprite at 20×20.
        bool isArrow = spriteName == "YellowArrowIndicator";
        Icon.width = isArrow ? 12 : 20;
        Icon.height = isArrow ? 12 : 20;
        Icon.Visible = true;
        DynamicTexture.Visible = false;
        Label.Visible = false;
    }

    private void setTexture(string texturePath, Color color)
    {
        // The texture is loaded by path into the existing widget and tinted, and OnDestroy
        // releases it.
        UI.LoadDynamicTexture(DynamicTexture, texturePath);
        DynamicTexture.color = color;
        DynamicTexture.Visible = true;
        Icon.Visible = false;
        Label.Visible = false;
    }

    private void OnDestroy()
    {
        UITexturesManager.Unload(DynamicTexture);
    }

    public enum Types
    {
        SPRITE = 0,
        TEXT,
        TEXTURE
    }
}
