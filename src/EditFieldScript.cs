/*
 * Switches a control between a read-only text panel and an edit panel. Awake finds the child
 * widgets and hides editing, onEditClicked and closeEdit swap the panels, and the Value setter
 * pushes text into both the label and the input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EditFieldScript : MonoBehaviour
{
	// 控件
    Transform editPanel;
    Transform showPanel;
    Button btnSave;
    Text displayText;
    InputField editfield;

    string _value = "";  // 文字内容
    /// <summary>
    /// Setting Value needs Awake to have run first, since the setter writes to the widgets found
    /// there.
    /// </summary>
    public string Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            displayText.text = _value;
            editfield.text = _value;
        }
    }

    void Awake()
    {
        editPanel = transform.FindChild("EditPanel");
        showPanel = transform.FindChild("ShowPanel");
        btnSave = editPanel.FindChild("Button").GetComponent<Button>();
        displayText = showPanel.GetComponentInChildren<Text>();
        editfield = editPanel.FindChild("InputField").GetComponent<InputField>();
        editPanel.gameObject.SetActive(false);
    }

    public void registerSave(UnityAction onSave)
    {
        // Clearing first keeps a single save callback on the button, so a second call replaces the
        // first.
        btnSave.onClick.RemoveAllListeners();

        btnSave.onClick.AddListener(onSave);

    }
	
    public void onEditClicked()
    {
        editPanel.gameObject.SetActive(true);
        showPanel.gameObject.SetActive(false);
    }

    public void closeEdit()
    {
        editPanel.gameObject.SetActive(false);
        showPanel.gameObject.SetActive(true);
    }

    public void onEditEnd()
    {
        // Only the stored text changes here; the label keeps its old text until Value is set.
        _value = editfield.text;
    }
}
