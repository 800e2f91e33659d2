/*
 * Drives the in-level control buttons: back to the main scene, continue, retry through the popup
 * panel, and pause. In a week match, pausing first asks ZDDataManager to refresh the match state
 * through refreshZhandui_s410. Only a match status of 1 opens the pause popup. Otherwise the
 * week-match flags in MainScript are reset and the player returns to the main scene, in some cases
 * after a confirm dialog. Outside a week match the pause popup opens directly.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ControlPanelScript : MonoBehaviour {
    public int mainSceneNumber;

    /// <summary>
    /// Unlike Next, this calls MainScript.initLevel before loading "main".
    /// </summary>
    public void BackToMain() {
        MainScript.initLevel();
        Application.LoadLevel("main");
    }

    public void Next() {
        Application.LoadLevel("main");
    }

    public void RetryLevel() {
        GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PlayPanel");
    }

    public void PauseGame() {
        if (MainScript.isWeekMatch) {
            ZDDataManager.Instance.refreshZhandui_s410((succ, info) => {
                // Shared exit path: copies the current level into curLevelIndex, clears
                // isWeekMatch, sets isFail and panelIndex 1, then leaves through the ControlPanel
                // object found by name.
                Action action = () => {
                    Debug.Log("[s410test]周赛胜利结果无效，返回主界面");
                    MainScript.curLevelIndex.value = Game.Instance.curLevel.value;
                    MainScript.isWeekMatch = false;
                    MainScript.isFail = true;
                    MainScript.panelIndex = 1;
                    GameObject.Find("ControlPanel").GetComponent<ControlPanelScript>().BackToMain();
                };
                if (succ) {
                    // Only statuses 0, 1 and 2 are handled; any other value does nothing, so no
                    // popup opens.
                    switch (ZDDataManager.matchStatus) {
                        case 0:
                            Debug.Log("[s410test]非法进入周赛比赛");
                            action();
                            break;
                        case 1:
                            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PausePanel");
                            break;
                        case 2:
                            Debug.Log("[s410test]提示周赛已结束");
                            // The action is passed as both confirm callbacks, so either button
                            // leaves the match.
                            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "周赛已经结束！", action, action);
                            break;
                    }
                }
                else {
                    Debug.Log("[s410test]提示网络异常");
                    GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().showModal("CommonConfirmPanel", "网络异常！", action, action);
                }
            });
        }
        else
            GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PausePanel");
    }
}
