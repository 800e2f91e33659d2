/*
 * Scrolls one text line at a time across its parent, cycling through ZDDataManager.rollInfos.
 * Update starts a new line only after the previous tween has finished; the rolling flag, cleared
 * in the tween's completion, prevents overlap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatchInfoScrollScript : MonoBehaviour
{

    bool rolling;
    List<string> content = new List<string>();
    int index;

    void Update()
    {
        if (!rolling)
        {
            updateInfo();
        }
    }

    private void updateInfo()
    {
        // When the shared flag is raised, the local copy is rebuilt and playback restarts at the
        // first item; clearing the flag here means one reader consumes it.
        if (ZDDataManager.rollRefreshed)
        {
            ZDDataManager.rollRefreshed = false;
            index = 0;
            this.content.Clear();
            foreach (string info in ZDDataManager.rollInfos.Values)
            {
                this.content.Add(info);
            }
        }

        if (this.content.Count > 0)
        {
            rolling = true;
            Text txt = this.GetComponent<Text>();
            if (index >= this.content.Count)
            {
                index = 0;
            }
            txt.text = this.content[index];
            txt.rectTransform.offsetMin = txt.rectTransform.offsetMax = new Vector2(0, 0);
            // Width is taken as 50 units per character; the tween then moves left by the parent
            // width plus this width over 10 seconds.
            txt.rectTransform.sizeDelta = new Vector2(txt.text.Length * 50, 60);

            LeanTween.moveLocalX(txt.gameObject, -(txt.rectTransform.parent as RectTransform).rect.width - txt.rectTransform.sizeDelta.x, 10).setOnComplete(() =>
            {
                rolling = false; 
            });
            index++;
        }
    }
}
