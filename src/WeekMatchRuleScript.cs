/*
 * Shows the week-match rules as a sprite loaded by ResourcesManager, and sizes the scroll content
 * to that sprite's texture so the whole image can scroll. hide closes the current popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeekMatchRuleScript : MonoBehaviour {
    void Start() {
        ResourcesManager.Instance.LoadSpriteFromResource("i18n", "i18n", "zh/Sprite/weekMatch/rule", onSpriteLoaded);
    }

    void onSpriteLoaded(Sprite sprite) {
        Image image = transform.Find("Scroll/Content").GetComponent<Image>();
        image.sprite = sprite;
        (image.transform as RectTransform).sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
    }

    public void show() {

    }

    public void hide() {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent();
    }
}
