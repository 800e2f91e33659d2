// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Runs a level's goals, timing and end of game, and shows them on its panel (ScorePanel: Score, Moves for
/// the moves or seconds left, Goals/NAME for what each goal still needs). A level with goals besides the score is won
/// as soon as all are met; a score-only level with a move or time limit plays to the limit. Out of moves, extra moves
/// are offered once (SupplyPanel); then the level is lost (LosePanel). A win fires the leftovers first (each move
/// left turns a piece into a line special, then every special fires) and opens WinPanel with the stars.</summary>
public class WinningConditions : MonoBehaviour
{
	const int SupplyMoves = 5;

	public LevelWinCondition lwc;
	public BossControl bossControl;

	public bool startGameImmediately = true;
	public bool specialTheLeftovers = true;
	public bool popSpecialsBeforeEnd = true;

	public float winTime;
	public int[] useTools = new int[0];
	public int supplyUsed;

	public int curDigLevel;
	public int[] curDigTreasure = new int[4];
	public int nextTreasureLevelIndex;

	public int spriteSpawned;

	public Image dishSprite;
	public Image treasureSprite;

	internal int treasuresCollected;
	internal int monstersKilled;
	bool started;
	bool paused;
	bool over;
	bool supplyOffered;

	internal bool playing { get { return started && !paused && !over; } }

	void Awake()
	{
		JMFUtils.wc = this;
	}

	internal void init()
	{
		useTools = new int[Game.Instance.items.Length];
		foreach (KeyValuePair<string, Func<int>> goal in goals()) goalText(goal.Key).gameObject.SetActive(true);
		transform.FindChild("Goals/Score").gameObject.SetActive(lwc.isScoreGame);
	}

	Text goalText(string name)
	{
		return transform.FindChild("Goals/" + name).GetComponent<Text>();
	}

	/// <summary>The level's goals besides the score, each with what it still needs.</summary>
	Dictionary<string, Func<int>> goals()
	{
		GameManager gm = JMFUtils.gm;
		Dictionary<string, Func<int>> g = new Dictionary<string, Func<int>>();
		if (lwc.isClearShadedGame) g["Shade"] = () => gm.count(b => b.backPanel != null && b.backPanel.pndDef is ShadedPanel);
		if (lwc.isFindDishGame) g["Dish"] = () => gm.count(b => b.backPanel != null && b.backPanel.pndDef is DishPanel);
		if (lwc.isClearRockGame) g["Rock"] = () => gm.count(b => b.frontPanel != null && b.frontPanel.pndDef is RockPanel);
		if (lwc.isJailGame) g["Jail"] = () => gm.count(b => b.frontPanel != null && b.frontPanel.pndDef is JailPanel);
		if (lwc.isGetTypesGame)
		{
			g["Types"] = () =>
			{
				int left = 0;
				for (int i = 0; i < lwc.numToGet.Length; i++) left += Mathf.Max(0, lwc.numToGet[i] - (i < gm.typesCollected.Length ? gm.typesCollected[i] : 0));
				return left;
			};
		}
		if (lwc.isTreasureGame) g["Treasure"] = () => Mathf.Max(0, lwc.numOfTreasures - treasuresCollected);
		if (lwc.isDigGame) g["Dig"] = () => lwc.digTreasurePositions.Length - curDigTreasure.Sum();
		if (lwc.isDomainGame) g["Domain"] = () => Mathf.Max(0, lwc.needDomain - gm.count(b => b.backPanel != null && b.backPanel.pndDef is DomainPanel && b.backPanel.durability == 1));
		if (lwc.isKillMonsterGame) g["Monster"] = () => Mathf.Max(0, lwc.monsterCount - monstersKilled);
		if (lwc.isKillBossGame) g["Boss"] = () => bossControl == null || bossControl.isDead() ? 0 : 1;
		return g;
	}

	void Update()
	{
		if (lwc == null || JMFUtils.gm.board == null) return;
		if (playing)
		{
			winTime += Time.deltaTime;
			if (lwc.isTimerGame && winTime >= lwc.TimeGiven) checkEnd();
		}
		transform.FindChild("Score").GetComponent<Text>().text = JMFUtils.gm.score.ToString();
		transform.FindChild("Moves").GetComponent<Text>().text = lwc.isMaxMovesGame ? (lwc.allowedMoves - JMFUtils.gm.moves).ToString()
			: lwc.isTimerGame ? Mathf.CeilToInt(Mathf.Max(0f, lwc.TimeGiven - winTime)).ToString() : string.Empty;
		goalText("Score").text = lwc.scoreToReach.ToString();
		foreach (KeyValuePair<string, Func<int>> goal in goals()) goalText(goal.Key).text = goal.Value().ToString();
	}

	public void game_pause()
	{
		paused = true;
	}

	public void game_continue()
	{
		paused = false;
		checkEnd();
	}

	public void startThisGame()
	{
		started = true;
	}

	public bool canSpawnSprite()
	{
		return spriteSpawned < lwc.numOfSprites && UnityEngine.Random.Range(0, 100) < lwc.chanceToSpawnSprite;
	}

	/// <summary>After the board settles, the time runs out or play resumes: the level ends when its goals or its
	/// limit say so.</summary>
	internal void checkEnd()
	{
		GameManager gm = JMFUtils.gm;
		if (!playing || gm.resolving) return;
		bool outOfMoves = lwc.isMaxMovesGame && gm.moves >= lwc.allowedMoves;
		bool limit = outOfMoves || (lwc.isTimerGame && winTime >= lwc.TimeGiven);
		Dictionary<string, Func<int>> g = goals();
		bool met = (!lwc.isScoreGame || gm.score >= lwc.scoreToReach);
		foreach (Func<int> left in g.Values) met &= left() == 0;
		bool playToLimit = g.Count == 0 && (lwc.isMaxMovesGame || lwc.isTimerGame);
		if (met && (limit || !playToLimit))
		{
			over = true;
			gm.gameState = GameState.GameOver;
			StartCoroutine(win());
			return;
		}
		if (!limit)
		{
			supplyOffered = false;
			return;
		}
		if (outOfMoves && !supplyOffered)
		{
			supplyOffered = true;
			paused = true;
			popup().show("SupplyPanel", SupplyMoves, true);
			return;
		}
		over = true;
		gm.gameState = GameState.GameOver;
		popup().show("LosePanel");
	}

	IEnumerator win()
	{
		GameManager gm = JMFUtils.gm;
		if (specialTheLeftovers && lwc.isMaxMovesGame)
		{
			PieceDefinition[] lines = { gm.pieceManager.GetComponent<HorizontalPiece>(), gm.pieceManager.GetComponent<VerticalPiece>() };
			List<Board> plain = new List<Board>();
			foreach (Board b in gm.board)
			{
				if (b.piece != null && b.piece.pd is NormalPiece) plain.Add(b);
			}
			for (int i = 0; i < lwc.allowedMoves - gm.moves && plain.Count > 0; i++)
			{
				Board b = plain[UnityEngine.Random.Range(0, plain.Count)];
				plain.Remove(b);
				b.piece.specialMe(lines[i % 2]);
			}
		}
		while (popSpecialsBeforeEnd && gm.popSpecials())
		{
			while (gm.resolving) yield return null;
		}
		int star = gm.score >= lwc.scoreMilestone3 ? 3 : gm.score >= lwc.scoreMilestone2 ? 2 : gm.score >= lwc.scoreToReach ? 1 : 0;
		popup().show("WinPanel", star);
	}

	static PopUpPanelScript popup()
	{
		return GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>();
	}
}
