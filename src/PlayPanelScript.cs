/*
 * Shows the goals before a level starts. show writes the level number and one line per goal the
 * win condition enables. startGame spends lives and loads the level scene, or opens BuyPowerPanel
 * when lives are short. hide closes the popup and then goes back to the map or resumes play.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayPanelScript : MonoBehaviour
{
	/// <summary>
	/// Handed on to BuyPowerPanel; in hide it makes a closed panel resume the game.
	/// </summary>
	private bool retry;

	public void show(bool retry)
	{
		this.retry = retry;
		transform.FindChild("Level").GetComponent<Text>().text = "第" + MainScript.curLevelIndex.value + "关";

		LevelWinCondition lwc = MainScript.lwc;
		string target = string.Empty;
		if (lwc.isScoreGame) target += "目标分数：" + lwc.scoreToReach + "\n";
		if (lwc.isMaxMovesGame) target += "步数：" + lwc.allowedMoves + "\n";
		if (lwc.isTimerGame) target += "时间：" + lwc.TimeGiven + "秒\n";
		if (lwc.isClearShadedGame) target += "清除冰块：" + lwc.shadeCount + "\n";
		if (lwc.isFindDishGame) target += "找出盘子：" + lwc.dishCount + "\n";
		if (lwc.isClearRockGame) target += "打碎岩石：" + lwc.rockCount + "\n";
		if (lwc.isJailGame) target += "打破牢笼：" + lwc.JailCount + "\n";
		// The counts are joined with commas: numToGet {3,0,5} gives "收集：3,0,5".
		if (lwc.isGetTypesGame) target += "收集：" + string.Join(",", System.Array.ConvertAll(lwc.numToGet, n => n.ToString())) + "\n";
		if (lwc.isTreasureGame) target += "运送宝物：" + lwc.numOfTreasures + "\n";
		if (lwc.isKillMonsterGame) target += "消灭怪物：" + lwc.monsterCount + "\n";
		if (lwc.isKillBossGame) target += "打败首领\n";
		if (lwc.isDigGame) target += "挖出宝藏：" + lwc.digTreasurePositions.Length + "\n";
		if (lwc.isDomainGame) target += "占领领地：" + lwc.needDomain + "\n";
		// The trailing newline is trimmed so the text has no empty last line.
		transform.FindChild("Target").GetComponent<Text>().text = target.TrimEnd('\n');
	}

	public void startGame()
	{
		// VIP status lets the level start even with fewer lives than lifePerLevel.
		if (Game.Instance.life.value >= Game.Instance.lifePerLevel || Game.Instance.isVipStatus())
		{
			HnAudioPlayer.instance.playUsePower();
			Game.Instance.offLife();
			Application.LoadLevel("level");
		}
		else
		{
			GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("BuyPowerPanel", retry);
		}
	}

	public void hide()
	{
		// The choice runs in hideCurrent's callback, after the popup has closed.
		GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().hideCurrent(() => {
			// Opened from a level: a finished game goes back to the map, a paused one goes on.
			if ((Application.loadedLevelName != "main") && (JMFUtils.gm.gameState == GameState.GameOver)) {
				Application.LoadLevel("main");
			} else if (retry) {
				JMFUtils.wc.game_continue();
			}
		});
	}
}
