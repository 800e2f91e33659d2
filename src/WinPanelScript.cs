/*
 * Drives the victory popup: it reveals the earned stars, records the level score, restores life
 * and reports the win. Awake hides all three star lights so that show can reveal only the ones
 * earned. Start wires the close, retry and next buttons, and each plays a sound and runs its
 * ControlPanel action only after the popup finishes hiding. show schedules the star animation one
 * second later and then calls init. init reads the game score into the score field that the upload
 * or week-match report sends afterwards, so init must come first.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinPanelScript : MonoBehaviour {

    private int score;

    void Awake()
    {
        (transform.Find("StarLight/star1light")).gameObject.SetActive(false);
        (transform.Find("StarLight/star2light")).gameObject.SetActive(false);
        (transform.Find("StarLight/star3light")).gameObject.SetActive(false);
      
    }
    
    void Start () {
        transform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
           
            
            HnAudioPlayer.instance.playCloseWindow();
            var popPanel = GameObject.Find("PopupPanel");

            popPanel.GetComponent<PopUpPanelScript>().hideCurrent(() =>
            {
                GameObject controlPanel = GameObject.Find("ControlPanel");
                controlPanel.GetComponent<ControlPanelScript>().BackToMain();

            });
        });

        transform.Find("retry").GetComponent<Button>().onClick.AddListener(() =>
        {
            
            HnAudioPlayer.instance.playSoundBtnClick();
            var popPanel = GameObject.Find("PopupPanel");

            popPanel.GetComponent<PopUpPanelScript>().hideCurrent(() =>
            {
                GameObject controlPanel = GameObject.Find("ControlPanel");
                controlPanel.GetComponent<ControlPanelScript>().RetryLevel();
            });
        });

        transform.Find("next").GetComponent<Button>().onClick.AddListener(()=>
        {

            HnAudioPlayer.instance.playSoundBtnClick();
            var popPanel = GameObject.Find("PopupPanel");

            popPanel.GetComponent<PopUpPanelScript>().hideCurrent(() =>
            {
                // LastWin runs before Next, and both run inside the hide callback, so the next
                // level starts only after the popup is gone.
                MainScript.instance.LastWin();
				GameObject controlPanel = GameObject.Find("ControlPanel");
				controlPanel.GetComponent<ControlPanelScript>().Next();

            });
        });





    }

    /// <summary>
    /// star sets how many lights appear. The checks are not exclusive, so star 3 animates all
    /// three, passing 0, 0.3 and 0.6 as the last argument for the first, second and third star.
    /// Values above 3 act as 3, and 0 shows none.
    /// </summary>
    public void show(int star=0)
    {
        HnAudioPlayer.instance.playWin();

        LeanTween.delayedCall(1f, () =>
        {
            var uiCanvas = GameObject.Find("UICanvas");
            if (star >= 3)
            {
                var src = uiCanvas.transform.FindChild("ScorePanel/StarBar/Star2").position;
                RectTransform starTrans = transform.Find("StarLight/star3light") as RectTransform;
                var dest = starTrans.position;
                JMFUtils.gm.animScript.doScoreStarAnim(src, dest, () =>
                {
                    starTrans.gameObject.SetActive(true);
                    LeanTween.scale(starTrans, Vector3.one, 0.6f).setEase(LeanTweenType.easeOutBack);
                }, 0.6f);

            }


            if (star >= 2)
            {
                var src = uiCanvas.transform.FindChild("ScorePanel/StarBar/Star1").position;
                RectTransform starTrans = transform.Find("StarLight/star2light") as RectTransform;
                var dest = starTrans.position;
                JMFUtils.gm.animScript.doScoreStarAnim(src, dest, () =>
                {
                    starTrans.gameObject.SetActive(true);
                    LeanTween.scale(starTrans, Vector3.one, 0.6f).setEase(LeanTweenType.easeOutBack);
                }, 0.3f);
               

            }
            if (star >= 1)
            {
                var src = uiCanvas.transform.FindChild("ScorePanel/StarBar/Star0").position;
                RectTransform starTrans = transform.Find("StarLight/star1light") as RectTransform;
                var dest = starTrans.position;
                JMFUtils.gm.animScript.doScoreStarAnim(src, dest, () =>
                {
                    // Only the first light is shrunk to half size before growing; the other two
                    // tween from their current scale.
                    starTrans.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    starTrans.gameObject.SetActive(true);
                    LeanTween.scale(starTrans, Vector3.one, 0.6f).setEase(LeanTweenType.easeOutBack);
                }, 0);
            
            }
        });


        MainScript.isFail = true;

        init();

        // Week-match wins are not uploaded as level data; they go to the team's week score.
        if (!MainScript.isWeekMatch)
        {
            sendDataToServer();
        }
        else
        {
            ZDDataManager.Instance.winForZhandui_s405(Game.Instance.zdid, MainScript.curLevelIndex.value, score, null);
        }
    }

    void init()
    {
        // oldscore stays 0 when the panel or level has no record, so any positive score counts as
        // a new best.
        score = JMFUtils.gm.score;

        int oldscore = 0;

        var scoreTag = BuildScript.getScoreTag(MainScript.panelIndex);

        bool isHaveScore = true;
        bool isIndexVaild = true;

        if (Game.Instance.scores.ContainsKey(scoreTag))
        {
            // Each panel tag maps to an array indexed by level minus one. A length of at least the
            // level number means this level already has a stored score.
            if (Game.Instance.scores[scoreTag].Length >= MainScript.curLevelIndex.value)
            {
                oldscore = Game.Instance.scores[BuildScript.getScoreTag(MainScript.panelIndex)][MainScript.curLevelIndex.value - 1].value;
            }
            else
            {
                isIndexVaild = false;
            }
        }
        else
        {
            isHaveScore = false;
        }


        transform.FindChild("level").GetComponent<Text>().text = "第" + MainScript.curLevelIndex.value + "关";

        transform.FindChild("score").GetComponent<Text>().text = score.ToString();
        transform.FindChild("highscore").GetComponent<Text>().text = "历史最高分：" + oldscore + "\n胜利通关，返还体力";
        // Five life is granted on every win regardless of score, as the label above announces.
        Game.Instance.life.change(5);
        Debug.Log("MainScript.levelScore:" + MainScript.levelScore);
        // A score of 0 never exceeds oldscore, so it is not stored even on a first clear.
        if (score > oldscore)
        {
            var encryptScore = new EncryptValue(score);

            // A panel with no record gets a one-element array holding this score, whatever the
            // level number.
            if (!isHaveScore)
            {
                Game.Instance.scores.Add(scoreTag, new EncryptValue[1] { encryptScore });
            }
            else if (!isIndexVaild)
            {
                (transform.FindChild("highscore")).GetComponent<Text>().text = "恭喜您首次通关！";

                // Append one slot, assuming the cleared level is the next unrecorded one. With
                // four stored scores and level 5, the new array has five entries and index 4 holds
                // the score.
                var panelScores = Game.Instance.scores[scoreTag];
                EncryptValue[] newScores = new EncryptValue[panelScores.Length + 1];

                for (int i = 0; i < panelScores.Length; i++)
                {
                    newScores[i] = panelScores[i];
                }

                newScores[panelScores.Length] = encryptScore;

                Game.Instance.scores[scoreTag] = newScores;
                // In this first-clear case, progress moves to the level after this one, but only
                // for panel indexes up to 20.
                if (MainScript.panelIndex <= 20)
                {
                    Game.Instance.curLevel.value = MainScript.curLevelIndex.value + 1;
                }
            }
            else
            {
                Game.Instance.scores[BuildScript.getScoreTag(MainScript.panelIndex)][MainScript.curLevelIndex.value - 1].value = score;
            }
        }
        Game.Instance.save();

    }

    void sendDataToServer()
    {
        // Each supply used counts as five steps: 20 moves with 2 supplies used reports 30.
        int step = JMFUtils.gm.moves + JMFUtils.wc.supplyUsed * 5;
        ServerDataManager.s201_uploadLevelData(
            0,
            MainScript.curLevelIndex.value,
            true,
            (int)JMFUtils.wc.winTime,
            JMFUtils.wc.useTools,
            score,
            step,
            null
        );
    }

    

    
}
