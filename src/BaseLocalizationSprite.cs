using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class BaseLocalizationSprite : MonoBehaviour {

    public virtual void Start()
    {
    }

    protected virtual void checkLocalizationSprite()
    {
        Sprite curSprite = (renderer as SpriteRenderer).sprite;
        if (curSprite == null)
            return;
        string assetName = Language.getLocalizationAssetName(curSprite.texture.name, Language.ResourceType.SPRITE);
        Sprite[] sprites = Resources.LoadAll<Sprite>(assetName);
        foreach (Sprite spr in sprites)
        {
            if (curSprite != null && spr.name == curSprite.name)
            {
                (renderer as SpriteRenderer).sprite = spr;
                break;
            }
        }
    }
}
