/*
 * Counts references to textures loaded from Resources onto UITexture widgets, and releases a
 * texture with Resources.UnloadAsset only when its count reaches zero. Load fetches the texture,
 * falling back to the substitute path, releases the widget's previous texture when it differs, and
 * then adds a reference. Unload clears the widget's texture and drops one reference.
 */
using UnityEngine;
using System.Collections.Generic;

// A manager for UITexture global textures. As long as a new file texture loaded at texture1.
// it decrements reference counter on texture2 automatically executing Unload(texture2).

public static class UITexturesManager {
    /// <summary>
    /// Holds the reference count for each texture; an entry is removed when its count reaches zero.
    /// </summary>
    private static Dictionary<Texture, int> texturesMap = new Dictionary<Texture, int>();

    public static Texture Load(UITexture uiTexture, string pathName, string substitutePathName = null) {
        Texture texture = Resources.Load<Texture>(pathName);

        if (texture == null && substitutePathName != null) {
            texture = Resources.Load<Texture>(substitutePathName);
        }

        // The same texture is already on this widget and already tracked, so it returns without
        // adding a second reference.
        if (texture != null && texture == uiTexture.mainTexture && texturesMap.ContainsKey(texture)) {
            return texture;
        }

        // A different result, including null, first releases the widget's old texture.
        if (texture != uiTexture.mainTexture) {
            Unload(uiTexture);
        }

        // The widget is hidden when nothing could be loaded from either path.
        uiTexture.Visible = texture != null;

        if (texture != null) {
            uiTexture.mainTexture = texture;
            addReference(texture);
        }

        return texture;
    }

    public static void Unload(UITexture uiTexture) {
        if (uiTexture ==  null) {
            return;
        }

        Texture texture = uiTexture.mainTexture;

        uiTexture.mainTexture = null;
        
        removeReference(texture);
    }

    private static void addReference(Texture texture) {
        if (texture != null) {
            if (texturesMap.ContainsKey(texture)) {
                texturesMap[texture]++;
            } else {
                texturesMap.Add(texture, 1);
            }
        }
    }

    private static void removeReference(Texture texture) {
        if (texture != null) {
            int cnt = 0;

            if (texturesMap.TryGetValue(texture, out cnt)) {
                // For example, a count of 2 becomes 1 and is stored; a count of 1 becomes 0, so
                // the entry is removed and the asset unloaded.
                cnt--;

                if (cnt > 0) {
                    texturesMap[texture] = cnt;
                } else {
                    texturesMap.Remove(texture);
                    Resources.UnloadAsset(texture);
                }
            } else {
                Debug.LogWarning("Failed to remove texture " + texture + " reference, because it was not loaded by UITexturesManager!");
            }
        }
    }
}
