/*
 * Builds a level at run time from the XML held in MainScript.lwc. initGameData parses gem entries,
 * monsters, the board string and the dig-game roll rows into BoardLayout and this script's arrays,
 * places random shade, dish and rock panels, and hands skins to the panel managers.
 * initLevelMapLayer then uses createLevelPanelTexture to draw the board's tiles and borders and
 * blends them with the level background into a background sprite and a mask sprite. onGameStart
 * adds gem and treasure markers at the board edges. GetMonsterDef and SetMonsterDef share
 * MonsterPos, which maps layout cell indices to MonsterDefs entries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Xml;
/// <summary>
/// This class controls the spawning and removal of different pieces of the game panel
/// (the game pieces and the panels that are visible behind them)
/// </summary>
public class GamePanelScript : MonoBehaviour
{
	/// <summary>
	/// definition of a monster.
	/// life: maxLife of Monster
	/// scale: scale size when fight
	/// </summary>
	public class MonsterDefine{
		/// <summary>
		/// Id string taken from the first field of a monster entry in the level XML.
		/// </summary>
		public string id;
		/// <summary>
		/// Max life, parsed from the second field and wrapped in an EncryptValue.
		/// </summary>
		public EncryptValue life;
		public float scale;
		/// <summary>
		/// Raw integer from the fourth field of the monster entry.
		/// </summary>
		public int attackType;
	}
	/// <summary>
	/// Created in initGameData for boss levels; its BossControl is filled from the level's boss
	/// values.
	/// </summary>
	public GameObject bossPrefab;
		/// <summary>
		/// An array of monster that used in Level
		/// </summary>
		[HideInInspector]
		public GamePanelScript.MonsterDefine[] MonsterDefs;
		/// <summary>
		/// Key is a layout cell index (row 0 is the top row); value is an index into MonsterDefs,
		/// taken from the front panel strength of a type 7 front panel or set by SetMonsterDef.
		/// </summary>
		private Dictionary<int, int> MonsterPos = new Dictionary<int, int>();
		/// <summary>
		/// Marker placed above each gem entry cell in onGameStart.
		/// </summary>
		public GameObject dropEnter_Gem;
		/// <summary>
		/// Used instead of dropEnter_Gem when a gem entry cell is also listed as a treasure entry.
		/// </summary>
		public GameObject dropEnter_Treasure;
		/// <summary>
		/// Marker placed below each treasure goal cell in onGameStart.
		/// </summary>
		public GameObject dropOut_Treasure;
		/// <summary>
		/// An array of panel types that is used for creating the default panel set for the level
		/// (the panel beneath all game pieces)
		/// </summary>
		public int[] roll_defaultPanelArray;
		/// <summary>
		/// Strength values that pair by index with roll_defaultPanelArray, read from the second
		/// character of each roll cell.
		/// </summary>
		public int[] roll_defaultPanelStrength;
		
		/// <summary>
		/// An array of panel types that is used for creating the back panel set
		/// (the panels the game pieces actually sit on)
		/// </summary>
		public int[] roll_backPanelArray;
		/// <summary>
		/// Pairs by index with roll_backPanelArray and comes from the fourth character of each roll
		/// cell.
		/// </summary>
		public int[] roll_backPanelStrength;
		
		/// <summary>
		/// An array of panel types that is used for creating the front panel set
		/// (the panels that sit on top of the game pieces)
		/// </summary>
		public int[] roll_frontPanelArray;
		/// <summary>
		/// Pairs by index with roll_frontPanelArray and comes from the sixth character of each roll
		/// cell.
		/// </summary>
		public int[] roll_frontPanelStrength;
		
		/// <summary>
		/// An array of piece types that is used for the creating the starting pieces for the level
		/// </summary>
		public int[] roll_pieceArray;

		/// <summary>
		/// An array of piece colors to go in the empty panel spaces.
		/// Numbers are interpreted as the same numbers as mathch three games.
		/// </summary>
		public int[] roll_colorArray;
		
			
		/// <summary>
		/// An array of piece states that is used for the creating the starting pieces for the level
		/// </summary>
		public int[] roll_pieceStateArray;

		/// <summary>
		/// Half the width of the border texture, set in createLevelPanelTexture; it pads the board
		/// texture horizontally.
		/// </summary>
		private int borderWidth;
		/// <summary>
		/// Half the border texture's height; it pads the board texture vertically and shifts the
		/// entry and exit markers in onGameStart.
		/// </summary>
		private int borderHeight;

	
	/// <summary>
	/// Initialises all the game panels and pieces on start
	/// </summary>
	public void initGameData() {
		// Sets up LeanTween with room for 1000 tweens before the level starts.
		LeanTween.init(1000);
		string fpath = "initData/levels/";
		// "00000" means no level is chosen; OnApplicationFocus also writes it before returning to
		// the main scene, and nothing else is set up in that case.
		if(MainScript.levelName=="00000") 
		{
			Debug.Log("no level name.");
			
			return;
		} 
		if (MainScript.panelIndex > 20) {
			fpath = fpath+MainScript.panelIndex+"/";
		}
		
		
		// Later code reads level settings through JMFUtils.wc.lwc, so this has to run first.
		JMFUtils.wc.lwc = MainScript.lwc;
		GameObject uiCanvas = GameObject.Find ("UICanvas");
		Debug.Log(uiCanvas);
	    // Writes the current level number into the score panel's level label.
	    uiCanvas.transform.FindChild ("ScorePanel/LevelP/Text")
			.GetComponent<Text> ().text = "第" + MainScript.curLevelIndex.value + "关";
		
		BoardLayout bl = JMFUtils.gm.GetComponent<BoardLayout> ();
		XmlDocument xml = new XmlDocument ();
		// The level definition is XML text; the nodes root/entry, root/monster, root/board and
		// root/roll are read from it below.
		xml.LoadXml (MainScript.lwc.content);
		JMFUtils.gm.NumOfActiveType=MainScript.lwc.NumOfActiveType;
		
		//gem entry
		XmlNode gemEntryNode = xml.SelectSingleNode ("root/entry");
		if(gemEntryNode!=null) {
			// Entries look like "x,y;x,y"; empty pieces from a trailing ';' are dropped, and
			// int.Parse throws if a coordinate is not a whole number.
			string[] entries = gemEntryNode.InnerText.Split (";".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < entries.Length; i++) {			
				string[] tempEntry = entries [i].Split (",".ToCharArray ());
				JMFUtils.gm.gemEntry.Add (new Vector2 (int.Parse (tempEntry [0]), int.Parse (tempEntry [1])));
			}
		}
		
		
		//Domain Game Panel
		if (JMFUtils.wc.lwc.isDomainGame) {
			// A domain level turns off the leftover-special and pop-before-end settings and
			// replaces back panel type 0 with the level's domain panel, in both BoardLayout and
			// GameManager.
			JMFUtils.wc.specialTheLeftovers = false;
			JMFUtils.wc.popSpecialsBeforeEnd = false;
			bl.backPanelScripts [0] = JMFUtils.wc.lwc.domainPanelScript;
			JMFUtils.gm.backPanelTypes [0] = JMFUtils.wc.lwc.domainPanelScript;
		}
		//Boss Game
		if (JMFUtils.wc.lwc.isKillBossGame) {
			// The fields are used by position: 0 id, 1 life, 2 rect "x,y,w,h", 3 animation scale,
			// 4 attack type, 5 monster rate, 6 max monsters, 7 attack cooldown.
			string[] bossVals = JMFUtils.wc.lwc.bossVals;
			BossControl bcl  = null;
			if(bossPrefab!=null)
			{
				GameObject bossObj = Instantiate(bossPrefab) as GameObject;
				bcl= bossObj.GetComponent<BossControl>();
			}
			bcl.bossID = bossVals[0];
			bcl.bossLife.value = int.Parse(bossVals[1]);
			// The boss starts at full life.
			bcl.curLife.value = bcl.bossLife.value;
			string[] pos = bossVals[2].Split(",".ToCharArray());
			bcl.pos=new Rect(float.Parse(pos[0]),
			float.Parse(pos[1]),float.Parse(pos[2]),float.Parse(pos[3]));
			bcl.animScale = float.Parse(bossVals[3]);
			bcl.attackType = (BossControl.AttackType)int.Parse(bossVals[4]);
			bcl.monsterRate = float.Parse(bossVals[5]);
			bcl.maxMonsters = int.Parse(bossVals[6]);
			bcl.attCD = int.Parse(bossVals[7]);
			JMFUtils.wc.bossControl = bcl;
		}

		// Only y is replaced; the board and BoardContainer get the same local position so they
		// stay aligned.
		Vector3 bDlocalPos = JMFUtils.gm.transform.localPosition;
		bDlocalPos.y = JMFUtils.wc.lwc.gmPanelOffsetY;
		JMFUtils.gm.boardWidth = JMFUtils.wc.lwc.boardW;
		JMFUtils.gm.boardHeight=JMFUtils.wc.lwc.boardH;
		JMFUtils.gm.transform.localPosition = bDlocalPos;
		JMFUtils.gm.size = JMFUtils.wc.lwc.gmPanelSize;
		transform.parent.FindChild("BoardContainer").localPosition = bDlocalPos;
		//monster
		XmlNode monsterNode = xml.SelectSingleNode ("root/monster");
		if(monsterNode!=null) {
			// Each ';'-separated entry must hold "id,life,scale,attackType"; empty pieces are not
			// dropped, so a trailing ';' gives an entry that fails to parse.
			string[] monsters = monsterNode.InnerText.Split (";".ToCharArray());
			MonsterDefs = new GamePanelScript.MonsterDefine[monsters.Length];
			for (int i = 0; i < MonsterDefs.Length; i++) {			
				string[] data = monsters[i].Split (",".ToCharArray ());
				GamePanelScript.MonsterDefine mDefine = new GamePanelScript.MonsterDefine();
				mDefine.id = data[0];
				mDefine.life = new EncryptValue (int.Parse (data[1]));
				mDefine.scale = float.Parse (data [2]);
				mDefine.attackType = int.Parse (data [3]);
				MonsterDefs[i] = mDefine;
			}
		}
		// Level-wide totals for shade, dish and rock panels; panels already in the board string
		// are subtracted below, and the rest are placed at random.
		int aggShadeCount =JMFUtils.wc.lwc.shadeCount;
		int aggDishCount = JMFUtils.wc.lwc.dishCount;
		int aggRockCount = JMFUtils.wc.lwc.rockCount;
		
		//board
		XmlNode boardNode = xml.SelectSingleNode ("root/board");
		// One entry per cell, row by row from the top; each entry is read by position and needs at
		// least nine characters.
		string[] defaultTemp = boardNode.InnerText.Split (";".ToCharArray ());
		int totalLen = defaultTemp.Length;
		bl.defaultPanelArray = new int[totalLen];
		bl.defaultPanelStrength = new int[totalLen];
		bl.backPanelArray = new int[totalLen];
		bl.backPanelStrength = new int[totalLen];
		bl.frontPanelArray = new int[totalLen];
		bl.frontPanelStrength = new int[totalLen];
		bl.pieceArray = new int[totalLen];
		bl.colorArray = new int[totalLen];
		bl.pieceStateArray = new int[totalLen];
		for (int i = 0; i < totalLen; i++) {			
			// Character order is default type, default strength, back type, back strength, front
			// type, front strength, piece, color, piece state; each is decoded by
			// getNumFromBoardChar.
			char[] panelTemp = defaultTemp [i].ToCharArray ();			
			bl.defaultPanelArray [i] = getNumFromBoardChar (panelTemp [0]);
			bl.defaultPanelStrength[i] = getNumFromBoardChar (panelTemp [1]);

			bl.backPanelArray [i] = getNumFromBoardChar (panelTemp [2]);
			bl.backPanelStrength[i] = getNumFromBoardChar(panelTemp[3]);
			
			bl.frontPanelArray [i] = getNumFromBoardChar (panelTemp [4]);
			bl.frontPanelStrength[i] = getNumFromBoardChar(panelTemp[5]);
			
			bl.pieceArray [i] = getNumFromBoardChar (panelTemp [6]);
			bl.colorArray [i] = getNumFromBoardChar (panelTemp [7]);
			bl.pieceStateArray [i] = getNumFromBoardChar ( panelTemp [8] );
			
			// Default type 5 becomes type 1, the panel the random placement and texture code treat
			// as empty, once the level's chest function has been opened.
			switch (bl.defaultPanelArray [i]) {
			case 5:
				if(Game.Instance.funcIsOpened(MainScript.levelName+"_chest")) bl.defaultPanelArray[i] =1;
				break;
			}
	


			// Back type 1 counts as shade and type 2 as dish; for example, a shadeCount of 10 with
			// 4 shade cells in the string leaves 6 to place at random.
			switch (bl.backPanelArray [i]) {
			case 1:
				aggShadeCount--;
				break;
			case 2:
				aggDishCount--;
				break;
			case 3:
				break;
			case 4:
				break;
			}
			
			// Only front type 3 counts toward the rock total; the other listed types have no
			// effect here.
			switch (bl.frontPanelArray [i]) {
			case 1:
				break;
			case 2:
				break;
			case 3:
				aggRockCount--;
				break;
			case 4:
				break;
			case 5:
				break;
			case 6:
				break;
			case 7:		// MONSTER POSITION
				// For a monster cell the front strength is the MonsterDefs index; every cell index
				// appears once in this loop, so Add meets no duplicate key.
				MonsterPos.Add(i,bl.frontPanelStrength[i]);
				break;
			}
		}
		
		// Roll rows use the same nine-character cell format as the board and are kept in the roll_
		// arrays on this script, not on BoardLayout.
		if (JMFUtils.wc.lwc.isDigGame) {
			XmlNode rollNode = xml.SelectSingleNode ("root/roll");
			if (rollNode != null) {
				string[] rollTemp = rollNode.InnerText.Split (";".ToCharArray ());
				int rollTotalLen = rollTemp.Length;
				roll_defaultPanelArray = new int[rollTotalLen];
				roll_defaultPanelStrength = new int[rollTotalLen];

				roll_backPanelArray = new int[rollTotalLen];
				roll_backPanelStrength = new int[rollTotalLen];

				roll_frontPanelArray = new int[rollTotalLen];
				roll_frontPanelStrength = new int[rollTotalLen];

				roll_pieceArray = new int[rollTotalLen];
				roll_colorArray = new int[rollTotalLen];


				roll_pieceStateArray = new int[rollTotalLen];
				for (int i=0; i<rollTotalLen;i++) {
					char[] panelTemp = rollTemp [i].ToCharArray ();			

					roll_defaultPanelArray [i] = getNumFromBoardChar (panelTemp [0]);
					roll_defaultPanelStrength [i] = getNumFromBoardChar (panelTemp [1]);
			
					roll_backPanelArray [i] = getNumFromBoardChar (panelTemp [2]);
					roll_backPanelStrength[i] = getNumFromBoardChar(panelTemp[3]);
			
					roll_frontPanelArray [i] = getNumFromBoardChar (panelTemp [4]);
					roll_frontPanelStrength[i] = getNumFromBoardChar(panelTemp[5]);
			
					roll_pieceArray [i] = getNumFromBoardChar (panelTemp [6]);
					roll_colorArray [i] = getNumFromBoardChar (panelTemp [7]);
					roll_pieceStateArray [i] = getNumFromBoardChar ( panelTemp [8] );
				}
			} else {
				// Logs a warning that the roll node is missing.
				Debug.Log("没有设置Roll节点内容，滚屏会出现异常");
			}
		}
		
		int shadeType = 1;

		// Strength
		while (aggShadeCount > 0) {
			// Cells are drawn at random until the remaining count reaches zero; only cells that
			// are not type 1 and have no back panel qualify.
			var rndPos = UnityEngine.Random.Range (0, totalLen);
			var tmpDef = bl.defaultPanelArray [rndPos];
			var tmpBack = bl.backPanelArray [rndPos];

			if (tmpDef != 1	// Not an "invisible" panel
				
				&& tmpBack == 0	// And nothing else's on it
			    ) {
				
				bl.backPanelArray [rndPos] = shadeType;
				// Unity's integer Random.Range leaves out the upper bound, so strength runs from 1
				// to maxShade - 1.
				bl.backPanelStrength[rndPos] = UnityEngine.Random.Range(1, JMFUtils.wc.lwc.maxShade);
				
				aggShadeCount--;
			}
		}
		int dishType = 2;
		
		// Strength
		while (aggDishCount > 0) {
			// Same placement rule as shade, using the dish count and dishType 2.
			var rndPos = UnityEngine.Random.Range (0, totalLen);
			var tmpDef = bl.defaultPanelArray [rndPos];
			var tmpBack = bl.backPanelArray [rndPos];
			
			if (tmpDef != 1	// Not an "invisible" panel
			    && tmpBack == 0	// And nothing else's on it
			    ) {
				
				bl.backPanelArray [rndPos] = dishType;
				bl.backPanelStrength[rndPos] = UnityEngine.Random.Range(1, JMFUtils.wc.lwc.maxDish);
				
				aggDishCount--;
			}
		}

		// ROCK PANELS
		int rockType = 3;
		
		// Strength
		while (aggRockCount > 0) {
			// Rock panels go on the front layer, so the check looks at the front panel, not the
			// back panel.
			var rndPos = UnityEngine.Random.Range (0, totalLen);
			var tmpDef = bl.defaultPanelArray [rndPos];
			var tmpFront = bl.frontPanelArray [rndPos];
			
			if (tmpDef != 1	// Not an "invisible" panel
			    && tmpFront == 0	// And nothing else's on it
			    ) {
				
				bl.frontPanelArray [rndPos] = rockType;
				bl.frontPanelStrength[rndPos] = UnityEngine.Random.Range(1, JMFUtils.wc.lwc.maxStrength);
				
				aggRockCount--;
			}
		}
		// Each skin is replaced only when the level defines one; otherwise the manager keeps its
		// current skin.
		if (JMFUtils.wc.lwc.shadeDefines != null) {
			ShadedPanel sp = JMFUtils.gm.backPanelManager.GetComponent<ShadedPanel>();
			sp.skin = JMFUtils.wc.lwc.shadeDefines;
		}
		if (JMFUtils.wc.lwc.rockDefines != null) {
			RockPanel sp = JMFUtils.gm.frontPanelManager.GetComponent<RockPanel>();
			sp.skin = JMFUtils.wc.lwc.rockDefines;
		}
		if (JMFUtils.wc.lwc.jailDefines != null) {
			JailPanel sp = JMFUtils.gm.frontPanelManager.GetComponent<JailPanel>();
			sp.skin = JMFUtils.wc.lwc.jailDefines;
		}
		if (JMFUtils.wc.lwc.dishDefines != null) {
			DishPanel sp = JMFUtils.gm.backPanelManager.GetComponent<DishPanel>();
			sp.skin = JMFUtils.wc.lwc.dishDefines;
			// The first dish skin's sprite is also shown as the dish icon; this needs that skin to
			// have a SpriteRenderer.
			JMFUtils.wc.dishSprite.sprite = (sp.skin [0].renderer as SpriteRenderer).sprite;
		}
		if (JMFUtils.wc.lwc.treasureDefines != null) {
			TreasurePiece sp = JMFUtils.gm.pieceManager.GetComponent<TreasurePiece>();
			sp.skin = JMFUtils.wc.lwc.treasureDefines;
			JMFUtils.wc.treasureSprite.sprite = (sp.skin[0].renderer as SpriteRenderer).sprite;
		}
		if (JMFUtils.wc.lwc.isDigGame) {
			// The dictionary's values are copied into RockPanel.treasureObj in its enumeration
			// order.
			int treasureTypeCount = JMFUtils.wc.lwc.digTreasureDefines != null ? JMFUtils.wc.lwc.digTreasureDefines.Values.Count : 0;
			if(JMFUtils.wc.lwc.digTreasureDefines!=null&&treasureTypeCount>0)
			{
				JMFUtils.gm.frontPanelManager.GetComponent<RockPanel>().treasureObj = new GameObject[treasureTypeCount];
				JMFUtils.wc.lwc.digTreasureDefines.Values.CopyTo(JMFUtils.gm.frontPanelManager.GetComponent<RockPanel>().treasureObj,0);
			}

		}

		if (JMFUtils.wc.lwc.isDomainGame) {
			// Domain levels use moveOnlyAfterSettle, set true here.
			JMFUtils.gm.moveOnlyAfterSettle = true;
		}
		// Clears the wc flag startGameImmediately.
		JMFUtils.wc.startGameImmediately = false;
	}

	/// <summary>
	/// Decodes one board character: '0'-'9' give 0-9, 'a'-'z' give 10-35, 'A'-'Z' give 36-61,
	/// anything else gives -1. For example 'c' is 99 - 97 + 10 = 12 and 'B' is 66 - 65 + 36 = 37.
	/// </summary>
	public static int getNumFromBoardChar (char c)
	{
		int ret = c;
		if (ret >= 'a' && ret <= 'z') {
			ret -= 'a' - 10;	// +10
		} else if (ret >= 'A' && ret <= 'Z') {
			ret -= 'A' - 36;	//+36
		} else if (ret >= '0' && ret <= '9') {
			ret -= '0';
		} else {
			ret = -1;
		}
		return ret;
	}
	
	/// <summary>
	/// Reverse of getNumFromBoardChar: 12 gives 'c' and 40 gives 'E'; negative numbers and numbers
	/// from 62 up become character 126 ('~'), which decodes back to -1.
	/// </summary>
	public static char getBoardCharFromNum(int num)	
	{
		if(num<0) 		
		{
			num = 126;
		}
		else if(num <10)
		{
			num += '0';
		}
		else if(num <36)
		{
			num += 'a'-10;
		}
		else if(num <62)
		{
			num += 'A'-36;
		}
		else 
		{
			num = 126;
		}
		char c = (char)num;
		return c;
	}
		

	
	/// <summary>
	/// An empty name or an offset of -1 means the value comes from the level config. offsetX and
	/// offsetY are the pixel position of the board texture's bottom-left corner inside the
	/// background.
	/// </summary>
	public void initLevelMapLayer(string panelName="",int offsetX=-1,int offsetY=-1)
	{
		Canvas MaskCanvas =GameObject.Find ("MaskCanvas").GetComponent<Canvas> ();	
		if(panelName==string.Empty)panelName=JMFUtils.wc.lwc.panelName;
		if(offsetX==-1)offsetX=JMFUtils.wc.lwc.panelOffsetX;
		if(offsetY==-1)offsetY=JMFUtils.wc.lwc.panelOffsetY;

		// Uses the cached background texture if there is one, else the texture of the levelBG
		// image's sprite.
		Texture2D levelBg = ResourcesManager.Instance.loadFromCache("level_bgTexture") as Texture2D;
	
		if(levelBg==null)levelBg = GameObject.Find("levelBG").GetComponent<Image>().sprite.texture;
		levelBg.filterMode = FilterMode.Point;
		Texture2D[] panelArr =createLevelPanelTexture (panelName);
		Texture2D levelPanel = panelArr [0];
		Texture2D levelHolePanel = panelArr [1];
		
		// Both new textures start as copies of the whole background; only the board-sized area at
		// the offset is replaced below.
		Texture2D levelBG2 = new Texture2D(levelBg.width, levelBg.height, levelPanel.format, false,false);
		levelBG2.filterMode = FilterMode.Point;
		levelBG2.SetPixels(levelBg.GetPixels());
		
		Texture2D finalLevelPanel = new Texture2D(levelBg.width, levelBg.height, levelPanel.format, false,false);
		finalLevelPanel.filterMode = FilterMode.Point;
		finalLevelPanel.SetPixels(levelBg.GetPixels());
		
		Color[] levelPanelPixArr = levelPanel.GetPixels();
		Color[] levelHoleArr = levelHolePanel.GetPixels();
		// The background area under the board has the same size and order as the board textures,
		// so index i refers to the same pixel in all three arrays.
		Color[] bgArr = levelBg.GetPixels(offsetX,offsetY,levelPanel.width,levelPanel.height);
		Color[] lastPixels = new Color[bgArr.Length];
		
		for(int i = levelPanelPixArr.Length-1;i>=0;i--){
			// The composited background keeps the background pixel wherever the tile texture is
			// fully transparent.
			lastPixels[i]=bgArr[i];
			//not transparent  validate
			if(levelPanelPixArr[i].a!=0)
			{	
				lastPixels[i] =levelPanelPixArr[i];
				// A partly transparent tile pixel averages its RGB with the background and adds
				// the alphas, capped at 1.
				if(levelPanelPixArr[i].a <1)
				{
					lastPixels[i].r=(bgArr[i].r+levelPanelPixArr[i].r)/2;
					lastPixels[i].g=(bgArr[i].g+levelPanelPixArr[i].g)/2;
					lastPixels[i].b=(bgArr[i].b+levelPanelPixArr[i].b)/2;
					lastPixels[i].a=bgArr[i].a+levelPanelPixArr[i].a;
					lastPixels[i].a = lastPixels[i].a>1 ? 1 : lastPixels[i].a;
				}
			}
			
			// Where a border pixel exists, the mask blends it with the background in the same way.
			if(levelHoleArr[i].a!=0) {
				Color bg = bgArr[i];
				bgArr[i] = levelHoleArr[i];
				bgArr[i].r= (bg.r+levelHoleArr[i].r)/2;
				bgArr[i].g= (bg.g+levelHoleArr[i].g)/2;
				bgArr[i].b= (bg.b+levelHoleArr[i].b)/2;
				bgArr[i].a=bg.a+levelHoleArr[i].a;
				bgArr[i].a= bgArr[i].a>1 ? 1 : bgArr[i].a;
			}else{
				// Elsewhere the mask's alpha is 1 minus the tile's alpha, so the mask is
				// see-through over opaque tiles and opaque where there is no tile.
				bgArr[i].a= 1-levelPanelPixArr[i].a;
			}
		}
		levelBG2.SetPixels(offsetX,offsetY, levelPanel.width,  levelPanel.height, lastPixels);
		levelBG2.Apply();
		finalLevelPanel.SetPixels(offsetX,offsetY, levelPanel.width,  levelPanel.height, bgArr);
		finalLevelPanel.Apply();	
		// The composited texture becomes the new levelBG sprite, and the mask texture becomes the
		// levelMask sprite, sized to the full background.
		GameObject.Find("levelBG").GetComponent<Image>().sprite = Sprite.Create(levelBG2,new Rect(0,0,levelBg.width,levelBg.height),new Vector2(0.5f,0.5f),MaskCanvas.referencePixelsPerUnit);
		Sprite LevelPanel = Sprite.Create(finalLevelPanel,new Rect(0,0,finalLevelPanel.width,finalLevelPanel.height),new Vector2(0.5f,0.5f),MaskCanvas.referencePixelsPerUnit);
		
		Transform bgMask = MaskCanvas.transform.Find("levelMask");
		bgMask.GetComponent<RectTransform>().sizeDelta=new Vector2(finalLevelPanel.width,finalLevelPanel.height);
		bgMask.GetComponent<Image>().sprite = LevelPanel;
		if(JMFUtils.wc.lwc.isDigGame)
		{
			// Dig levels start at the bottom row; board rows are counted the other way, so for
			// boardHeight 9 a treasure at (3,2) goes to board[3,6].
			JMFUtils.wc.curDigLevel = JMFUtils.gm.boardHeight-1;
			for(int i=0;i<JMFUtils.wc.lwc.digTreasurePositions.Length;i++)
			{
				int x = (int)JMFUtils.wc.lwc.digTreasurePositions[i].x;
				int y = (int)JMFUtils.wc.lwc.digTreasurePositions[i].y;
				// The loop stops at the first position above the current dig level, so positions
				// after it are not placed here; this relies on the list being sorted by y.
				if(y>JMFUtils.wc.curDigLevel)break;
				int dragedY = JMFUtils.wc.curDigLevel-y;
				Board curBoard = JMFUtils.gm.board[x,dragedY];
				if(curBoard.frontPanel!=null){
					curBoard.frontPanel.treasureType=JMFUtils.wc.lwc.digTreasureType[i];
					// The tag records the treasure's x_y position in level coordinates.
					curBoard.frontPanel.tag=x+"_"+y;
				}else{
					Debug.LogError("第"+y+"层"+x+"格没有用于放置宝藏的面板，请检查配置");
				}

				// Counts the treasures placed so far.
				JMFUtils.wc.nextTreasureLevelIndex++;

			}
		}
		if(JMFUtils.wc.lwc.isKillBossGame && JMFUtils.wc.bossControl!=null) {
			Transform bossCanvas = GameObject.Find("BossCanvas").transform;
			if(bossCanvas)
			{
			GameObject bossObj = JMFUtils.wc.bossControl.gameObject;
			// worldPositionStays is false, so the boss keeps its local transform values under
			// BossCanvas.
			bossObj.transform.SetParent(bossCanvas,false);
			}
		}
	}
	
	
	/// <summary>
	/// Returns two board-sized textures: [0] holds the checkerboard tiles and [1] holds the border
	/// pieces around the edges and around empty (type 1) cells. Both are boardWidth*tileLen +
	/// 2*borderWidth wide and the same for height, so with 64-pixel tiles, a 32-pixel border
	/// texture and 9 columns the width is 9*64 + 32 = 608.
	/// </summary>
	private Texture2D[] createLevelPanelTexture (string panelName)
	{
		// Each piece comes in two versions, _0 and _1, used for dark and light cells.
		Texture2D tilesTexture = ResourcesManager.Instance.loadFromCache("level_b_0_0") as Texture2D;
		Texture2D tilesTexture2 = ResourcesManager.Instance.loadFromCache("level_b_0_1") as Texture2D;
		
		Texture2D borderTexture = ResourcesManager.Instance.loadFromCache("level_b_00_0") as Texture2D;
		Texture2D borderTexture2 = ResourcesManager.Instance.loadFromCache("level_b_00_1") as Texture2D;
		
		Texture2D sideTexture = ResourcesManager.Instance.loadFromCache("level_b_01_0")as Texture2D;
		Texture2D sideTexture2 = ResourcesManager.Instance.loadFromCache("level_b_01_1") as Texture2D;
		
		Texture2D cornerTexture = ResourcesManager.Instance.loadFromCache("level_b_11_0")as Texture2D;
		Texture2D cornerTexture2 = ResourcesManager.Instance.loadFromCache("level_b_11_1")as Texture2D;
		
		BoardLayout bl = JMFUtils.gm.GetComponent<BoardLayout> ();
		int boardWidth = JMFUtils.gm.boardWidth;
		int boardHeight = JMFUtils.gm.boardHeight;	
		int tileLen=tilesTexture.width;
		// Also sets the borderWidth and borderHeight fields, which onGameStart reads later.
		borderWidth = borderTexture.width/2;
		borderHeight = borderTexture.height/2;
		int levelBgWidth = tileLen * boardWidth+ borderWidth* 2;		
		int levelBgHeight = tileLen * boardHeight+ borderHeight* 2;
		
		Texture2D levelPanel = new Texture2D (levelBgWidth, levelBgHeight, TextureFormat.RGBA32,false,false);
		levelPanel.filterMode = FilterMode.Point;
		Texture2D levelPanelHole = new Texture2D (levelBgWidth, levelBgHeight, TextureFormat.RGBA32, false,false);
		levelPanelHole.filterMode = FilterMode.Point;
		
		int firstBorderPreX = borderWidth;
		// Row 0 is drawn at the top, since texture y grows upward; each row moves firstBorderPreY
		// down by one tile.
		int firstBorderPreY = levelPanel.height - borderHeight - tileLen;
		int cellIndex = 0;
		// Colour read from the new texture before it is cleared; the blend loops below compare
		// existing pixels against it.
		Color transparent = levelPanel.GetPixel(0, 0);
		
		// A new Color array is all zeros, so this clears both textures to fully transparent.
		Color[] nullPanelPix = new Color[levelBgWidth * levelBgHeight];
		
		levelPanel.SetPixels (0, 0, levelBgWidth, levelBgHeight, nullPanelPix);
		levelPanelHole.SetPixels(0,0,levelBgWidth,levelBgHeight,nullPanelPix);
		
		// Transparent tile-sized block that clears the tile area in the border texture.
		Color[] tilesNullPix =new Color[tileLen*tileLen];
		
		
		Color[] borderPix = borderTexture.GetPixels ();	
		// Each border, side and corner texture is turned into 90/180/270 variants for the
		// different edges and corners.
		Color[] borderPix90 = TextureUtil.getPixels90 (borderPix, borderTexture.width, borderTexture.height);
		Color[] borderPix180 = TextureUtil.getPixels180 (borderPix, borderTexture.width, borderTexture.height);
		Color[] borderPix270 = TextureUtil.getPixels270 (borderPix, borderTexture.width, borderTexture.height);
		
		Color[] sidePix = sideTexture.GetPixels ();
		Color[] sidePix90 = TextureUtil.getPixels90 (sidePix, sideTexture.width, sideTexture.height);
		Color[] sidePix180 = TextureUtil.getPixels180 (sidePix, sideTexture.width, sideTexture.height);
		Color[] sidePix270 = TextureUtil.getPixels270 (sidePix, sideTexture.width, sideTexture.height);
		
		
		Color[] cornerPix = cornerTexture.GetPixels ();
		Color[] cornerPix90 = TextureUtil.getPixels90 (cornerPix, cornerTexture.width, cornerTexture.height);
		Color[] cornerPix180 = TextureUtil.getPixels180 (cornerPix, cornerTexture.width, cornerTexture.height);
		Color[] cornerPix270 = TextureUtil.getPixels270 (cornerPix, cornerTexture.width, cornerTexture.height);
		
		
		Color[] borderPix2 = borderTexture2.GetPixels ();
		Color[] borderPix290 = TextureUtil.getPixels90 (borderPix2, borderTexture2.width, borderTexture2.height);
		Color[] borderPix2180 = TextureUtil.getPixels180 (borderPix2, borderTexture2.width, borderTexture2.height);
		Color[] borderPix2270 = TextureUtil.getPixels270 (borderPix2, borderTexture2.width, borderTexture2.height);
		
		Color[] sidePix2 = sideTexture2.GetPixels ();
		Color[] sidePix290 = TextureUtil.getPixels90 (sidePix2, sideTexture2.width, sideTexture2.height);
		Color[] sidePix2180 = TextureUtil.getPixels180 (sidePix2, sideTexture2.width, sideTexture2.height);
		Color[] sidePix2270 = TextureUtil.getPixels270 (sidePix2, sideTexture2.width, sideTexture2.height);
		
		Color[] cornerPix2 = cornerTexture2.GetPixels ();
		Color[] cornerPix290 = TextureUtil.getPixels90 (cornerPix2, cornerTexture2.width, cornerTexture2.height);
		Color[] cornerPix2180 = TextureUtil.getPixels180 (cornerPix2, cornerTexture2.width, cornerTexture2.height);
		Color[] cornerPix2270 = TextureUtil.getPixels270 (cornerPix2, cornerTexture2.width, cornerTexture2.height);
		
		for (int y = 0; y < boardHeight; y++) {
			for (int x = 0; x < boardWidth; x++) {
				bool isLight;
				// Checkerboard colouring. With an odd width, the parity of cellIndex alone changes
				// from row to row. With an even width it is compared with the row parity; for
				// width 8, cell (0,0) at index 0 is dark and cell (0,1) at index 8 is light.
				if (boardWidth % 2 == 0) {
					isLight = !((y % 2) == (cellIndex % 2));
				} else {
					isLight = ((cellIndex % 2) == 1);
				}
				
				// A neighbour is valid if it lies on the board and is not type 1; the diagonal
				// flags decide whether side strips are shortened and where corners go.
				bool validLeft = x!=0&&bl.defaultPanelArray[cellIndex - 1]!=1;
				bool validRight = x!=boardWidth-1&&bl.defaultPanelArray[cellIndex + 1]!=1;
				
				bool validUp = y!=0&&bl.defaultPanelArray[cellIndex - boardWidth]!=1;
				bool validDown = y!=boardHeight-1&&bl.defaultPanelArray[cellIndex + boardWidth]!=1;
				
				bool validLU = x!=0&&y!=0&&bl.defaultPanelArray[cellIndex - boardWidth - 1]!=1;
				bool validRU = x!=boardWidth-1&&y!=0&&bl.defaultPanelArray[cellIndex - boardWidth + 1]!=1;
				bool validRD = x!=boardWidth-1&&y!=boardHeight-1&&bl.defaultPanelArray [cellIndex + boardWidth + 1] != 1;
				bool validLD = x!=0&&y!=boardHeight-1&&bl.defaultPanelArray [cellIndex + boardWidth - 1] != 1;
				
				Color[] needSetPixArr = null;
				int tempStartX = firstBorderPreX;
				int tempStartY = firstBorderPreY;
				int tempPW =0;
				int tempPH =0; 
				
				
				int dType = bl.defaultPanelArray [cellIndex];
				
				switch (dType) {
				default:
					// Every cell that is not type 1 gets a tile in the tile texture and a cleared
					// area in the border texture.
					Texture2D tileTexture = isLight ? (tilesTexture2) : (tilesTexture);
					levelPanel.SetPixels(firstBorderPreX,firstBorderPreY,tileTexture.width,tileTexture.height,tileTexture.GetPixels());
					levelPanelHole.SetPixels(firstBorderPreX,firstBorderPreY,tileTexture.width,tileTexture.height,tilesNullPix);

					// Only cells on the outer edge get outer side strips and outer corners.
					if(x==0 || x==boardWidth-1 || y==0 || y==boardHeight-1)	{
						if(x == 0) {
							needSetPixArr = isLight ? sidePix290 : (sidePix90);
							
							tempPH = sideTexture.height;
							tempPW = sideTexture.width;
							tempStartX-=borderWidth;	
							int hVal=0;  
							bool modify = false;
							// Shortens the strip by borderHeight at an end where the cell's edge
							// continues no further; a bottom trim also moves the start up and sets
							// the source offset hVal.
							if(!validLU && !validUp){
								tempPW-=borderHeight;
								modify = true;
							}
							
							if(!validLD && !validDown){
								tempPW-=borderHeight;
								tempStartY+=borderHeight;
								hVal=borderHeight;
								modify = true;
							}
							if(modify){
								needSetPixArr=TextureUtil.getTrimPixels(needSetPixArr,sideTexture.height,0,hVal,tempPH,tempPW);
							}
							// Width and height are passed swapped because the strip was rotated 90
							// degrees.
							levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);		
						}
						else if(x == boardWidth - 1) {
							needSetPixArr = isLight ? sidePix2270 : sidePix270;
							tempPH = sideTexture.height;
							tempPW = sideTexture.width;
							tempStartX+=tileLen;				
							int hVal=0;
							bool modify = false;	
							if(!validRU  && !validUp){
								tempPW-=borderHeight;
								modify=true;
							}
							if(!validRD  && !validDown){
								tempPW-=borderHeight;
								tempStartY+=borderHeight;
								hVal=borderHeight;
								modify=true;
							}
							if(modify){	
								needSetPixArr=TextureUtil.getTrimPixels(needSetPixArr,sideTexture.height,0,hVal,tempPH,tempPW);
							}
							levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
						}

						tempStartX = firstBorderPreX;
						tempStartY = firstBorderPreY;
						
						// The top and bottom strips trim by borderWidth along x; a left trim moves
						// the start right and sets the source offset wVal.
						if(y == 0) {
							needSetPixArr = isLight ? sidePix2180 : sidePix180;
							tempPH = sideTexture.width;
							tempPW = sideTexture.height;
							tempStartY+=tileLen;	
							int wVal=0;
							bool modify = false;		
							if(!validLU && !validLeft){
								tempPH-=borderWidth;
								tempStartX+=borderWidth;
								wVal = borderWidth;
								modify=true;
							}
							if(!validRU  && !validRight){
								tempPH-=borderWidth;
								modify=true;
							}
							if(modify){
								needSetPixArr=TextureUtil.getTrimPixels(needSetPixArr,sideTexture.width,wVal,0,tempPH,tempPW);
							}
							levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);
						}
						else if(y == boardHeight - 1) {
							needSetPixArr = isLight ? sidePix2 : sidePix;
							tempPH = sideTexture.width;
							tempPW = sideTexture.height;
							tempStartY-=borderHeight;
							int wVal=0;
							bool modify = false;
							if(!validLD  && !validLeft){
								tempPH-=borderWidth;
								tempStartX+=borderWidth;
								wVal=borderWidth;
								modify=true;
							}
							if(!validRD  && !validRight) {
								tempPH-=borderWidth;
								modify = true;
							}
							if(modify){
								needSetPixArr = TextureUtil.getTrimPixels(needSetPixArr,sideTexture.width,wVal,0,tempPH,tempPW);
							}
							levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);				
						}


						tempStartX = firstBorderPreX;
						tempStartY = firstBorderPreY;
						
						// An outer corner piece is drawn only when the neighbours on both sides
						// and the diagonal are all missing.
						if(!validLeft && !validUp && !validLU) {
							needSetPixArr = isLight ? borderPix2180 : borderPix180;
							tempPW = borderTexture.width;
							tempPH = borderTexture.height;
							tempStartX -= tempPW/2;
							tempStartY+= tileLen-tempPH/2;
							for(int a = 0; a < needSetPixArr.Length; a++)  {
								int t_x = a % tempPW;
								int t_y = a / tempPW;
								Color t = needSetPixArr[a];
								Color t2 = levelPanelHole.GetPixel(tempStartX+t_x, tempStartY+t_y);
								// Blends with what is already there: a fully transparent new pixel
								// keeps the old one, a partly transparent one averages RGB and
								// adds alpha up to 1, and a fully opaque one replaces it.
								if(t2.a!=0 && t2!=transparent&&t.a!=1)
								{
									if(t.a==0)t=t2;
									else{
										t.r=(t.r+t2.r)/2;
										t.g=(t.g+t2.g)/2;
										t.b=(t.b+t2.b)/2;
										t.a=t.a+t2.a;
										t.a= t.a>1 ? 1 : t.a;
									}
								}										
								levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
							}
						}
						tempStartX = firstBorderPreX;
						tempStartY = firstBorderPreY;
						if(!validUp && !validRight && !validRU){
							needSetPixArr = isLight ? borderPix2270 : borderPix270;
							tempPW = borderTexture.height;
							tempPH = borderTexture.width;
							tempStartX += tileLen - tempPW/2;
							tempStartY += tileLen - tempPH/2;
							for(int a = 0; a < needSetPixArr.Length; a++) {
								int t_x = a % tempPW;
								int t_y = a / tempPW;
								Color t = needSetPixArr[a];
								Color t2 = levelPanelHole.GetPixel(tempStartX + t_x, tempStartY + t_y);
								if(t2.a!=0 && t2!=transparent&&t.a!=1)
								{
									if(t.a==0)t=t2;
									else{
										t.r=(t.r+t2.r)/2;
										t.g=(t.g+t2.g)/2;
										t.b=(t.b+t2.b)/2;
										t.a=t.a+t2.a;
										t.a= t.a>1 ? 1 : t.a;
									}
								}										
								levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
							}
						}
						tempStartX = firstBorderPreX;
						tempStartY = firstBorderPreY;
						
						if(!validRight && !validDown && !validRD) {
							needSetPixArr = isLight ? borderPix2 : borderPix;
							tempPW = borderTexture.width;
							tempPH = borderTexture.height;
							tempStartX += tileLen - tempPW/2;
							tempStartY -= tempPH/2;
							for(int a = 0; a < needSetPixArr.Length; a++) {
								int t_x = a % tempPW;
								int t_y = a / tempPW;
								Color t = needSetPixArr[a];
								Color t2 = levelPanelHole.GetPixel(tempStartX + t_x, tempStartY + t_y);
								if(t2.a!=0 && t2!=transparent&&t.a!=1)
								{
									if(t.a==0)t=t2;
									else{
										t.r=(t.r+t2.r)/2;
										t.g=(t.g+t2.g)/2;
										t.b=(t.b+t2.b)/2;
										t.a=t.a+t2.a;
										t.a= t.a>1 ? 1 : t.a;
									}
								}										
								levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
							}
						}
						tempStartX = firstBorderPreX;
						tempStartY = firstBorderPreY;
						
						if(!validDown && !validLeft && !validLD) {
							needSetPixArr = isLight ? borderPix290 : borderPix90;
							tempPW = borderTexture.height;
							tempPH = borderTexture.width;
							tempStartX -= tempPW/2;
							tempStartY -= tempPH/2;
							for(int a = 0; a < needSetPixArr.Length; a++) {
								int t_x = a % tempPW;
								int t_y = a / tempPW;
								Color t = needSetPixArr[a];
								Color t2 = levelPanelHole.GetPixel(tempStartX + t_x, tempStartY + t_y);
								if(t2.a!=0 && t2!=transparent&&t.a!=1)
								{
									if(t.a==0)t=t2;
									else{
										t.r=(t.r+t2.r)/2;
										t.g=(t.g+t2.g)/2;
										t.b=(t.b+t2.b)/2;
										t.a=t.a+t2.a;
										t.a= t.a>1 ? 1 : t.a;
									}
								}										
								levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
							}
						}
					}
					break;
				// An empty cell gets no tile; instead it draws the edges of the hole that face its
				// valid neighbours.
				case 1: //null
					
					// A left strip is drawn when the left neighbour is a real cell; otherwise a
					// corner piece is drawn when only the upper-left diagonal is real.
					if(validLeft) {
						needSetPixArr = isLight ? sidePix2270 : (sidePix270);
						tempPH = sideTexture.height;
						tempPW = sideTexture.width;
						int hVal=0;
						bool modify = false;
						if(!validLU && !validUp){
							tempPW-=borderHeight;
							modify = true;
						}
						
						if(!validLD && !validDown){
							tempPW-=borderHeight;
							tempStartY+=borderHeight;
							hVal=borderHeight;
							modify = true;
						}
						if(modify){
							needSetPixArr=TextureUtil.getTrimPixels(needSetPixArr,sideTexture.height,0,hVal,tempPH,tempPW);
						}
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
					} 
					else if(!validUp && validLU) {
						needSetPixArr = isLight ? borderPix2 : borderPix;
						tempPH = borderTexture.width;
						tempPW = borderTexture.height;
						tempStartX -= tempPH / 2;
						tempStartY += tileLen - tempPW / 2;
						for(int a = 0; a < needSetPixArr.Length; a++)  {
							int t_x = a % tempPH;
							int t_y = a / tempPH;
							Color t = needSetPixArr[a];
							Color t2 = levelPanelHole.GetPixel(tempStartX+t_x, tempStartY+t_y);
							if(t2.a!=0 && t2!=transparent&&t.a!=1)
							{
								if(t.a==0)t=t2;
								else{
									t.r=(t.r+t2.r)/2;
									t.g=(t.g+t2.g)/2;
									t.b=(t.b+t2.b)/2;
									t.a=t.a+t2.a;
									t.a= t.a>1 ? 1 : t.a;
								}
							}										
							levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
						}
						
					}
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					
					// Same choice for the top edge, using the upper-right diagonal.
					if(validUp) {
						needSetPixArr = isLight ? sidePix2 : sidePix;
						tempPH = sideTexture.width;
						tempPW = sideTexture.height;
						tempStartY += tileLen-tempPW;
						
						int wVal=0;
						bool modify = false;
						if(!validLU && !validLeft){
							tempPH-=borderWidth;
							tempStartX+=borderWidth;
							wVal=borderWidth;
							modify=true;
						}
						if(!validRU  && !validRight){
							tempPH-=borderWidth;
							modify=true;
						}
						if(modify){
							needSetPixArr=TextureUtil.getTrimPixels(needSetPixArr,sideTexture.width,wVal,0,tempPH,tempPW);
						}
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
					} else if(!validRight && validRU) {
						needSetPixArr = isLight ? borderPix290 : borderPix90;
						tempPH = borderTexture.height;
						tempPW = borderTexture.width;
						tempStartX += tileLen- tempPH / 2;
						tempStartY += tileLen- tempPW / 2;
						
						for(int a = 0; a < needSetPixArr.Length; a++) {
							int t_x = a % tempPH;
							int t_y = a / tempPH;
							Color t = needSetPixArr[a];
							Color t2 = levelPanelHole.GetPixel(tempStartX + t_x, tempStartY + t_y);
							if(t2.a!=0 && t2!=transparent&&t.a!=1)
							{
								if(t.a==0)t=t2;
								else{
									t.r=(t.r+t2.r)/2;
									t.g=(t.g+t2.g)/2;
									t.b=(t.b+t2.b)/2;
									t.a=t.a+t2.a;
									t.a= t.a>1 ? 1 : t.a;
								}
							}										
							levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
						}
					}
						
					
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					
					// Same choice for the right edge, using the lower-right diagonal.
					if(validRight) {
						needSetPixArr = isLight ? sidePix290 : sidePix90;
						tempPH = sideTexture.height;
						tempPW = sideTexture.width;
						tempStartX +=tileLen- tempPH;
						int hVal=0;
						bool modify = false;	
						if(!validRU && !validUp){
							tempPW-=borderHeight;
							modify=true;
						}
						if(!validRD && !validDown){
							tempPW-=borderHeight;
							tempStartY+=borderHeight;
							hVal=borderHeight;
							modify=true;
						}
						if(modify) {
							needSetPixArr = TextureUtil.getTrimPixels(needSetPixArr,sideTexture.height,0,hVal,tempPH,tempPW);
						}
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
					} 
					else if(!validDown && validRD) {
						needSetPixArr = isLight ? borderPix2180 : borderPix180;

						tempPH = borderTexture.width;
						tempPW = borderTexture.height;
						tempStartX += tileLen - tempPH/ 2;
						tempStartY -= tempPW / 2;
						
						for(int a = 0; a < needSetPixArr.Length; a++) {
							int t_x = a % tempPH;
							int t_y = a / tempPH;
							Color t = needSetPixArr[a];
							Color t2 = levelPanelHole.GetPixel(tempStartX + t_x, tempStartY + t_y);
							if(t2.a!=0 && t2!=transparent&&t.a!=1)
							{
								if(t.a==0)t=t2;
								else{
									t.r=(t.r+t2.r)/2;
									t.g=(t.g+t2.g)/2;
									t.b=(t.b+t2.b)/2;
									t.a=t.a+t2.a;
									t.a= t.a>1 ? 1 : t.a;
								}
							}										
							levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
						}
					}
						
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					
					// Same choice for the bottom edge, using the lower-left diagonal.
					if(validDown) {
						needSetPixArr = isLight ? sidePix2180 : sidePix180;
						tempPH = sideTexture.width;
						tempPW = sideTexture.height;
						int wVal=0;
						bool modify = false;
						if(!validLD && !validLeft){
							tempPH-=borderWidth;
							tempStartX+=borderWidth;
							wVal = borderWidth;
							modify = true;	
						}
						if(!validRD && !validRight){
							tempPH-=borderWidth;
							modify = true;	
						}
						if(modify){
							needSetPixArr=TextureUtil.getTrimPixels(needSetPixArr,sideTexture.width,wVal,0,tempPH,tempPW);
						}
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
					} 
					else if(!validLeft && validLD) {
						needSetPixArr = isLight ? borderPix2270 : borderPix270;
						tempPH = borderTexture.height;
						tempPW = borderTexture.width;
						tempStartX -= tempPH/ 2;
						tempStartY -= tempPW / 2;
						
						for(int a = 0; a < needSetPixArr.Length; a++) {
							int t_x = a % tempPH;
							int t_y = a / tempPH;
							Color t = needSetPixArr[a];
							Color t2 = levelPanelHole.GetPixel(tempStartX + t_x, tempStartY + t_y);
							if(t2.a!=0 && t2!=transparent&&t.a!=1)
							{
								if(t.a==0)t=t2;
								else{
									t.r=(t.r+t2.r)/2;
									t.g=(t.g+t2.g)/2;
									t.b=(t.b+t2.b)/2;
									t.a=t.a+t2.a;
									t.a= t.a>1 ? 1 : t.a;
								}
							}									

							levelPanelHole.SetPixel(tempStartX + t_x, tempStartY + t_y, t);
						}
					}
					
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					
					// Inner corner pieces cover the spots where two valid neighbours meet around
					// the hole.
					if(validLeft && validUp) {
						needSetPixArr = isLight ? cornerPix2 : cornerPix;
						tempPH = cornerTexture.width;
						tempPW = cornerTexture.height;
						tempStartY += tileLen-tempPW;
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
					}
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					
					if(validUp && validRight) {
						needSetPixArr = isLight ? cornerPix290 : cornerPix90;
						tempPH = cornerTexture.width;
						tempPW = cornerTexture.height;
						tempStartX += tileLen-tempPH;
						tempStartY += tileLen-tempPW;
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);
					}
					
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					if(validRight && validDown) {
						needSetPixArr = isLight ? cornerPix2180 : cornerPix180;
						tempPH = cornerTexture.width;
						tempPW = cornerTexture.height;
						tempStartX += tileLen-tempPH;
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);
					}
					tempStartX = firstBorderPreX;
					tempStartY = firstBorderPreY;
					
					if(validDown && validLeft) {
						needSetPixArr = isLight ? cornerPix2270 : cornerPix270;
						tempPH = cornerTexture.width;
						tempPW = cornerTexture.height;
						levelPanelHole.SetPixels(tempStartX,tempStartY,tempPH,tempPW,needSetPixArr);	
					}						
					break;
				}				
				// Moves to the next column; the row's end resets x to the left border and moves y
				// down one tile.
				firstBorderPreX += tileLen;
				
				cellIndex++;
			}
			firstBorderPreX = borderWidth;
			firstBorderPreY -= tileLen;
		}
		// Sends both textures to the GPU without building mipmaps.
		levelPanel.Apply (false);
		levelPanelHole.Apply (false);
		return new Texture2D[]{levelPanel,levelPanelHole};
	}

	/// <summary>
	/// Logs the inspector BoardLayout as board-string entries joined by ';'. Values are written as
	/// decimal numbers, so an entry has nine characters only when every value is below 10. The
	/// loops only set the count; cellIndex goes up from 0.
	/// </summary>
	private void Awake () {
		GameManager gm =  GetComponentInChildren<GameManager> ();
		BoardLayout bl = GetComponentInChildren<BoardLayout> ();

		if (gm && bl) {
			string[] boardLayout = new string[gm.boardHeight * gm.boardWidth];

			int cellIndex = 0;
			for (int y=gm.boardHeight-1;y>=0;y--) {
				for (int x=gm.boardWidth-1;x>=0;x--) {
					int dpnt = bl.defaultPanelArray[cellIndex];
					int dps = bl.defaultPanelStrength[cellIndex];
					int bpnt = bl.backPanelArray[cellIndex];
					int bps = bl.backPanelStrength[cellIndex];
					int fpnt = bl.frontPanelArray[cellIndex];
					int fps = bl.frontPanelStrength[cellIndex];
					int pnt = bl.pieceArray[cellIndex];
					int cpnt = bl.colorArray[cellIndex];
					int state = bl.pieceStateArray[cellIndex];
					boardLayout[cellIndex] = dpnt + string.Empty + dps + string.Empty + bpnt
						+ string.Empty + bps + string.Empty + fpnt
						+ string.Empty + fps + string.Empty + pnt 
						+ string.Empty + cpnt + string.Empty + state;
					cellIndex++;
				}
			}

			string boardStr  = string.Join (";", boardLayout);
			Debug.Log (boardStr);
		}
	}

	private void Update () {
		// Either Escape or Home opens the pause panel through the popup panel.
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {
			PopUpPanelScript pops = GameObject.Find ("PopupPanel").GetComponent <PopUpPanelScript> ();
			pops.showModal ("PausePanel");
		}
	}

	// Called when all the assets in GamePanelPanel have been loaded.
	public void onGameStart () {
		// Half of gm.size moves each marker from a cell's centre to its top or bottom edge.
		float boardOffset = JMFUtils.gm.size / 2;

		if (JMFUtils.wc.lwc.isTreasureGame) {
			// Each treasure goal cell gets an exit marker below it, moved down by borderHeight
			// more in local space.
			foreach (Vector2 loc in JMFUtils.wc.lwc.treasureGoal) {
				Board b = JMFUtils.gm.board[(int)loc.x, (int)loc.y];
				GameObject newDropOut = Instantiate (dropOut_Treasure) as GameObject;
				newDropOut.transform.parent = GameObject.Find ("BoardContainer").transform;
				newDropOut.transform.localScale = new Vector3(JMFUtils.wc.lwc.panelScale,JMFUtils.wc.lwc.panelScale,1);
				newDropOut.transform.position = b.position;
				newDropOut.transform.position -= new Vector3 (0, boardOffset, 0);
				newDropOut.transform.localPosition = new Vector3(newDropOut.transform.localPosition.x,newDropOut.transform.localPosition.y - borderHeight,0);
			}
		}
		
		foreach (Vector2 loc in JMFUtils.gm.gemEntry) {
			GameObject prefDropEnter = dropEnter_Gem;

			Board b = JMFUtils.gm.board[(int)loc.x, (int)loc.y];
			//检查是否是宝箱彩蛋
			if (JMFUtils.wc.lwc.isTreasureGame && JMFUtils.wc.lwc.treasureEntry.Contains(new Vector2(b.arrayRef [0], b.arrayRef [1]))) {
				prefDropEnter = dropEnter_Treasure;
			}
			GameObject newDropEnter = Instantiate (prefDropEnter)as GameObject;
			newDropEnter.transform.parent = GameObject.Find ("BoardContainer").transform;
			newDropEnter.transform.localScale = new Vector3(JMFUtils.wc.lwc.panelScale,JMFUtils.wc.lwc.panelScale,1);
		
			newDropEnter.transform.position = b.position;
			newDropEnter.transform.position += new Vector3 (0, boardOffset, 0);
			newDropEnter.transform.localPosition = new Vector3(newDropEnter.transform.localPosition.x,newDropEnter.transform.localPosition.y+ borderHeight,0);
		}	
	}

	/// <summary>
	/// True while the app is out of focus; compared on the next focus change.
	/// </summary>
	private bool focusOuted;
	/// <summary>
	/// Time when focus was last lost.
	/// </summary>
	private DateTime dataTime=new DateTime();

	void OnApplicationFocus(bool focusStatus)
	{
		
		// Losing focus records the time. Regaining it after more than 10 minutes away clears the
		// level name and loads the main scene.
		if (!focusStatus) {
			Debug.Log("切出计时");

			dataTime = DateTime.Now;
		}
		else
		{
			if(focusOuted)
			{
				if((DateTime.Now-dataTime).TotalMinutes>10)
				{
					Debug.Log("切出超时，返回主界面");
					MainScript.levelName="00000";
					Application.LoadLevel("main");
				}
			}
		}
		// Updated after the check, so the check above sees the state from before this call.
		focusOuted=!focusStatus;
		Debug.Log("focusStatus:"+focusStatus+"~~dataTime:"+dataTime+"~~~~DateTime.Now:"+DateTime.Now+"~~~~~~~~~(DateTime.Now-dataTime).Seconds:"+(DateTime.Now-dataTime).Seconds);
		
	}
		
	/// <summary>
	/// x, y count from the bottom left; the layout index counts from the top row. Example: width 9,
	/// height 9, (2,0) turns into row 8 and index 74. Returns null when no monster is mapped there
	/// or its index is outside MonsterDefs.
	/// </summary>
	public MonsterDefine GetMonsterDef(int x,int y) {
		y = JMFUtils.gm.boardHeight - (y+1);
		int pos = y * JMFUtils.gm.boardWidth + x;
		if (MonsterPos.ContainsKey (pos) == false)
			return null;
		int idx = MonsterPos [pos];
		if (MonsterDefs == null || idx < 0 || idx >= MonsterDefs.Length)
			return null;
		return MonsterDefs [idx];
	}
	/// <summary>
	/// Returns null when there are no monsters; otherwise any MonsterDefs entry with equal chance.
	/// </summary>
	public MonsterDefine GetRandomMonster() {
		if (MonsterDefs == null || MonsterDefs.Length == 0)
			return null;
		int idx = UnityEngine.Random.Range (0, MonsterDefs.Length);
		return MonsterDefs [idx];
	}
	/// <summary>
	/// With idx -1 a random monster is chosen and its index found again with Array.IndexOf. If
	/// there are no monsters, def is null and -1 is stored, which GetMonsterDef turns into null.
	/// Any existing mapping for the cell is replaced.
	/// </summary>
	public MonsterDefine SetMonsterDef(int x, int y, int idx = -1) {
		MonsterDefine def;
		if (idx == -1) {
			def = GetRandomMonster ();
			if (def != null) idx = Array.IndexOf (MonsterDefs, def);
		} else {
			def = MonsterDefs [idx];
		}
		// Same bottom-left to top-row conversion as GetMonsterDef.
		y = JMFUtils.gm.boardHeight - (y + 1);
		int pos = y * JMFUtils.gm.boardWidth + x;
		if (MonsterPos.ContainsKey (pos)) {
			MonsterPos.Remove(pos);
		}
		MonsterPos.Add(pos,idx);
		return def;
	}
}
