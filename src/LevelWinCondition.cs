/*
 * Reads a level's encrypted XML description into public fields for board layout, piece setup and
 * the goals the level uses, and drives loading of the images those goals need. load or loadForTest
 * decrypts the text, then parseContent reads the bg, panel and pieces nodes, queues board images
 * through cacheLevelImages, and hands the wc node to fromXML. fromXML sets each goal's flag and
 * queues that goal's sprites with batchLoadAdd. Once the batch finishes, preCreateGameObject reads
 * those sprites back from the cache by the same keys, builds template GameObjects kept across
 * scene loads, and only then invokes onLoaded. clear destroys those templates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LevelWinCondition
{

	/// <summary>
	/// Highest shade level; fromXML sizes shadeDefines to this, and preCreateGameObject builds one
	/// template per level 1..3, stored at index level-1.
	/// </summary>
	public const int maxShadedLevel = 3;

	public const int maxDishLevel = 3;

	/// <summary>
	/// Rock goals have five levels, so rockDefines holds five slots, index level-1.
	/// </summary>
	public const int maxRockLevel = 5;

	public const int maxJailLevel = 3;

	/// <summary>
	/// Name given to the constructor; load() reads it and prefixes a folder when panelIndex is
	/// above 20.
	/// </summary>
	private string levelName;

	public string bgName;

	/// <summary>
	/// Decrypted XML text of the last parsed level, set by parseContent and loadForTest.
	/// </summary>
	public string content = string.Empty;

	/// <summary>
	/// Board size and the panel fields below are defaults until parseContent overwrites them from
	/// the panel node.
	/// </summary>
	public int boardW = 9;

	public int boardH = 9;

	public string panelName = "golden99";

	public int panelOffsetX = 5;

	public int panelOffsetY = 223;

	public float gmPanelOffsetY = -66f;

	public float gmPanelSize = 2.39f;

	public int realLevelType;

	/// <summary>
	/// Overwritten only when the pieces node has exactly three fields and its second field is above
	/// zero.
	/// </summary>
	public int NumOfActiveType = 5;

	public float pieceScale = 78;

	public float panelScale = 60;

	public bool isTimerGame = false;

	public float TimeGiven = 120f;

	public bool isMaxMovesGame = false;

	public int allowedMoves = 40;

	/// <summary>
	/// isScoreGame starts true only until fromXML runs; a level without a positive score node ends
	/// with it false.
	/// </summary>
	public bool isScoreGame = true;

	/// <summary>
	/// scoreToReach keeps its previous value when the level omits the node; the two milestone
	/// values are never read from XML here.
	/// </summary>
	public int scoreToReach = 10000;

	public int scoreMilestone2 = 20000;

	public int scoreMilestone3 = 30000;

	public bool isClearShadedGame = false;

	public int shadeCount = 0;

	public int maxShade = 0;

	/// <summary>
	/// Filled by preCreateGameObject; index level-1 holds the template for that level, or stays
	/// null when its sprite was not found.
	/// </summary>
	public GameObject[] shadeDefines = null;

	public bool isFindDishGame = false;

	public int dishCount;

	public int maxDish;

	public GameObject[] dishDefines = null;




	public bool isClearRockGame = false;

	public int rockCount = 0;

	public int maxStrength = 0;

	public GameObject[] rockDefines = null;

	public bool isJailGame = false;

    public int JailCount = 0;

	public int maxJailStrength = 0;

	public GameObject[] jailDefines = null;

	public bool isGetTypesGame = false;

	/// <summary>
	/// Replaced by an array sized to the get node's field count, one count per field.
	/// </summary>
	public int[] numToGet = new int[9];

	public bool isTreasureGame = false;

	public int numOfTreasures = 3;

	public int maxOnScreen = 2;

	/// <summary>
	/// The attribute limits only the inspector; a value parsed from the treasure node is stored as
	/// given.
	/// </summary>
	[Range(0, 30)]
	public int chanceToSpawn = 10;


	/// <summary>
	/// Element 0 is the folder under treasures and elements 1 onward are image names, so there are
	/// Length-1 images.
	/// </summary>
	public string[] treasureImg;


	/// <summary>
	/// Board positions from treasure field 4 (entries) and field 5 (goals); fromXML only appends to
	/// these lists.
	/// </summary>
	public List<Vector2> treasureEntry = new List<Vector2>();

	public List<Vector2> treasureGoal = new List<Vector2>();

	public GameObject[] treasureDefines = null;

	public int numOfSprites = 0;

	public int chanceToSpawnSprite = 10;



	public int spawnSpriteLife = 5;

    public SpriteControl.SpriteType spawnSpriteType = SpriteControl.SpriteType.Gold;
    

    public bool isKillBossGame = false;

	/// <summary>
	/// All eight fields of the boss node; bossID is field 0.
	/// </summary>
	public string[] bossVals;

	public Sprite bossSprite;

	public string bossID;

	public bool isKillMonsterGame = false;

	public int monsterCount = 0;

	public Sprite monsterSprite;

	public string monsterID = string.Empty;
    
    public bool isDigGame = false;

    /// <summary>
    /// Maps dig treasure type to the number of cells holding it; digTreasurePositions and
    /// digTreasureType are parallel arrays with one slot per dig entry.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, int> digTreasure;

    public UnityEngine.Vector2[] digTreasurePositions;

    public int[] digTreasureType;

    /// <summary>
    /// One template per dig type, filled by preCreateGameObject and ordered by type key.
    /// </summary>
    public System.Collections.Generic.SortedDictionary<int, GameObject> digTreasureDefines;

    /// <summary>
    /// Run from the batchLoadStart callback after templates are built; may be null.
    /// </summary>
    private Action onLoaded;
    
    public bool isDomainGame = false;

	public int needDomain;

	/// <summary>
	/// Built by preCreateGameObject when isDomainGame is set, and destroyed in clear.
	/// </summary>
	public PanelDefinition domainPanelScript;

	/// <summary>
	/// Only stores the name and callback; nothing is read until load() is called.
	/// </summary>
	public LevelWinCondition(string levelName, Action onLoaded)
	{
		this.levelName = levelName;
		this.onLoaded = onLoaded;
	}
	public void load()
	{
		this.load(this.levelName);
	}

	/// <summary>
	/// Parses encrypted text handed in directly instead of reading it from resources; onLoaded
	/// still runs after the batch load that parseContent starts.
	/// </summary>
	public void loadForTest(string content)
	{
		Debug.Log("loading level for test...");
		content = FileReader.Decrypt(content);
		this.content = content;
		this.parseContent(content);
	}

	private void load(string levelName)
	{

        // Every area reads "levels"; only levelName changes, gaining a panelIndex folder prefix
        // above 20 (e.g. 25 gives "25/name").
        string modeType = "levels";

		if (MainScript.panelIndex > 20)	{
			levelName = MainScript.panelIndex + "/" +levelName;
		}
        // Decrypting and parsing happen only inside this callback, so every field keeps its
        // default until it runs.
        ResourcesManager.Instance.LoadTextFromResource("initData/" + modeType, modeType, levelName, (content) =>
        {
            content = FileReader.Decrypt(content);
            this.parseContent(content);
        }, ".xml");
    }

	/// <summary>
	/// The bg and panel nodes are required: SelectSingleNode returns null when a node is missing,
	/// and reading InnerText then throws.
	/// </summary>
	private void parseContent(string content)
	{
        this.content = content;
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(content);

		XmlNode bgNode = xmlDocument.SelectSingleNode("root/bg");
		this.bgName = bgNode.InnerText;

		XmlNode panelNode = xmlDocument.SelectSingleNode("root/panel");
		// Eight semicolon fields:
		// width;height;panelName;offsetX;offsetY;gmOffsetY;gmSize;panelScale, e.g.
		// "9;9;golden99;5;223;-66;2.39;60". Fewer fields throw on indexing.
		string[] panelFields = panelNode.InnerText.Split(";".ToCharArray());
		this.boardW = int.Parse(panelFields[0]);
		this.boardH = int.Parse(panelFields[1]);
		this.panelName = panelFields[2];
		this.panelOffsetX = int.Parse(panelFields[3]);
		this.panelOffsetY = int.Parse(panelFields[4]);
		this.gmPanelOffsetY = float.Parse(panelFields[5]);
		this.gmPanelSize = float.Parse(panelFields[6]);
		this.panelScale = float.Parse(panelFields[7]);

        XmlNode piecesNode = xmlDocument.SelectSingleNode("root/pieces");
		string[] pieceFields = piecesNode.InnerText.Split(";".ToCharArray());
		// Field 0 is not read. For example, "a;6;70" sets NumOfActiveType 6 and pieceScale 70,
		// while "a;0;70" keeps the current type count.
		if (pieceFields.Length == 3)
		{
			int typeCount = int.Parse(pieceFields[1]);
			this.pieceScale = float.Parse(pieceFields[2]);
			if (typeCount > 0)
			{
				this.NumOfActiveType = typeCount;
			}
		}

		// Must follow the bg and panel reads, because it builds its paths from bgName and
		// panelName.
		this.cacheLevelImages();

		// fromXML sets the goal fields and also queues goal sprites into the same batch, so it
		// must run before batchLoadStart.
		XmlNode node = xmlDocument.SelectSingleNode("root/wc");
		this.fromXML(node);

        // The callback runs once the queued batch is loaded, so preCreateGameObject can read every
        // queued key from the cache before onLoaded is signalled.
        ResourcesManager.Instance.batchLoadStart(() =>
        {
            this.preCreateGameObject();
            if (onLoaded != null) onLoaded();
        });
	}

	/// <summary>
	/// Turns cached sprites into template GameObjects for each active goal. Each cache key must
	/// match the one fromXML queued, and the target arrays must already be sized by fromXML.
	/// </summary>
	private void preCreateGameObject()
	{
		if (this.isClearShadedGame)
		{
			// Levels run from 1 to maxShadedLevel; a missing sprite logs an error and leaves its
			// slot null.
			for (int j = 1; j <= maxShadedLevel; j++)
			{
				Sprite sprite = ResourcesManager.Instance.loadFromCache("level_panel7_" + j) as Sprite;
				if (sprite != null)
				{
					GameObject gameObject = new GameObject();
					SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
					gameObject.name = "shade" + j;
					gameObject.transform.position = new Vector3(100f, 100f, 100f);
					spriteRenderer.sprite = sprite;
					UnityEngine.Object.DontDestroyOnLoad(gameObject);
					this.shadeDefines[j - 1] = gameObject;
				}
				else
				{
					Debug.LogError("can not find the shaded sprite with type:" + j);
				}
			}
		}
		if (this.isFindDishGame)
		{
			for (int k = 1; k <= maxDishLevel; k++)
			{
				Sprite sprite = ResourcesManager.Instance.loadFromCache("level_panel12_" + k) as Sprite;
				if (sprite != null)
				{
					GameObject gameObject = new GameObject();
					SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
					gameObject.name = "dish" + k;
					gameObject.transform.position = new Vector3(100f, 100f, 100f);
					spriteRenderer.sprite = sprite;
					// Only the dish templates and the domain skin are put on the Background
					// sorting layer.
					spriteRenderer.sortingLayerName = "Background";
					UnityEngine.Object.DontDestroyOnLoad(gameObject);
					this.dishDefines[k - 1] = gameObject;
				}
				else
				{
					Debug.LogError("can not find the dish sprite with type:" + k);
				}
			}
		}
		if (this.isClearRockGame)
		{
			for (int l = 1; l <= maxRockLevel; l++)
			{
				Sprite sprite = ResourcesManager.Instance.loadFromCache("level_panel6_" + l) as Sprite;
				if (sprite != null)
				{
					GameObject gameObject = new GameObject();
					SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
					gameObject.name = "rock" + l;
					gameObject.transform.position = new Vector3(100f, 100f, 100f);
					spriteRenderer.sprite = sprite;
					UnityEngine.Object.DontDestroyOnLoad(gameObject);
					this.rockDefines[l - 1] = gameObject;
				}
				else
				{
					Debug.LogError("can not find the rock sprite with type:" + l);
				}
			}
		}
		if (this.isJailGame)
		{
			for (int i = 1; i <= maxJailLevel; i++) {
				Sprite sprite = ResourcesManager.Instance.loadFromCache("level_JailPanel"+i) as Sprite;
				if (sprite != null)
				{
					GameObject gameObject = new GameObject();
					SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
					gameObject.name = "jail" + i;
					gameObject.transform.position = new Vector3(100f, 100f, 100f);
					spriteRenderer.sprite = sprite;
					UnityEngine.Object.DontDestroyOnLoad(gameObject);
					this.jailDefines[i - 1] = gameObject;
				}
				else
				{
					Debug.LogError("can not find the jail sprite with type:" + i);
				}
			}
		}
		if (this.isTreasureGame)
		{
			// Starts at 1 because treasureImg[0] is the folder; m matches the key index used when
			// queuing, and slot m-1 fits treasureDefines sized Length-1.
			for (int m = 1; m <= this.treasureImg.Length - 1; m++)
			{
				string imgName = this.treasureImg[m];
				Sprite sprite = ResourcesManager.Instance.loadFromCache("level_treasures" + m) as Sprite;
				if (sprite != null)
				{
					GameObject gameObject = new GameObject();
					SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
					gameObject.name = "treasure" + m;
					gameObject.transform.position = new Vector3(100f, 100f, 100f);
					spriteRenderer.sprite = sprite;
					UnityEngine.Object.DontDestroyOnLoad(gameObject);
					this.treasureDefines[m - 1] = gameObject;
				}
				else
				{
					Debug.LogError("can not find the treasure sprite:" + imgName);
				}
			}
		}
        if (isDigGame)
        {
            // One template per distinct dig type, keyed by type; for example, types 0 and 2 give
            // objects dig0 and dig2.
            foreach(int itemType in digTreasure.Keys)
            {
                Sprite sprite = ResourcesManager.Instance.loadFromCache("level_dig" + itemType) as Sprite;
                GameObject gameObject = new GameObject();
                SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
                gameObject.name = "dig" + itemType;
                gameObject.transform.position = new Vector3(100f, 100f, 100f);
                spriteRenderer.sprite = sprite;
                UnityEngine.Object.DontDestroyOnLoad(gameObject);
                this.digTreasureDefines.Add(itemType, gameObject);
            }
        }

		if (this.isDomainGame)
		{
			Sprite spriteNormal = ResourcesManager.Instance.loadFromCache("level_domain_normal") as Sprite;
			Sprite spriteA = ResourcesManager.Instance.loadFromCache("level_domain_a") as Sprite;
			Sprite spriteB = ResourcesManager.Instance.loadFromCache("level_domain_b") as Sprite;

			// The domain panel gets one skin object showing the normal sprite, plus two alternate
			// sprites: a, then b.
			DomainPanel domainPanel = new DomainPanel();

			domainPanel.skin = new GameObject[1];
			domainPanel.skin[0] = new GameObject();
			domainPanel.skin[0].AddComponent<SpriteRenderer>();
			(domainPanel.skin[0].renderer as SpriteRenderer).sprite = spriteNormal;
			(domainPanel.skin[0].renderer as SpriteRenderer).sortingLayerName = "Background";

			domainPanel.sprites = new Sprite[2];
			domainPanel.sprites[0] = spriteA;
			domainPanel.sprites[1] = spriteB;
			
			domainPanelScript = domainPanel;
			UnityEngine.Object.DontDestroyOnLoad(domainPanelScript);
		}
	}

	/// <summary>
	/// All goal flags are reset first so each flag reflects only this XML.
	/// </summary>
	private void fromXML(XmlNode wcNode)
	{
		this.isTimerGame = false;
		this.isScoreGame = false;
		this.isMaxMovesGame = false;
		this.isClearShadedGame = false;
		this.isFindDishGame = false;
		this.isClearRockGame = false;
		this.isJailGame = false;
		this.isGetTypesGame = false;
		this.isTreasureGame = false;
		this.isKillBossGame = false;
		this.isKillMonsterGame = false;
		this.isDigGame = false;
		this.isDomainGame = false;

		XmlNode timeNode = wcNode.SelectSingleNode("time");
		if (timeNode != null)
		{
			// A value of 0 or less leaves the timer off and TimeGiven unchanged; score and move
			// below follow the same rule.
			float seconds = float.Parse(timeNode.InnerText);
			if (seconds > 0f)
			{
				this.isTimerGame = true;
				this.TimeGiven = seconds;
			}
		}
		XmlNode scoreNode = wcNode.SelectSingleNode("score");
		if (scoreNode != null)
		{
			int score = int.Parse(scoreNode.InnerText);
			if (score > 0)
			{
				this.isScoreGame = true;
				this.scoreToReach = score;
			}
		}
		XmlNode moveNode = wcNode.SelectSingleNode("move");
		if (moveNode != null)
		{
			int moves = int.Parse(moveNode.InnerText);
			if (moves > 0)
			{
				this.isMaxMovesGame = true;
				this.allowedMoves = moves;
			}
		}
		XmlNode clearNode = wcNode.SelectSingleNode("clear");
		if (clearNode != null)
		{
			// Needs exactly two fields, count;max, and any other count leaves the goal off. The
			// template array is allocated here so preCreateGameObject can fill it.
			string[] fields = clearNode.InnerText.Split(";".ToCharArray());
			if (fields.Length == 2)
			{
				this.isClearShadedGame = true;
				this.shadeCount = int.Parse(fields[0]);
				this.maxShade = int.Parse(fields[1]);
				this.shadeDefines = new GameObject[maxShadedLevel];
				for (int i = 1; i <= maxShadedLevel; i++)
				{
					// Key "level_panel7_" + i must match the key preCreateGameObject reads.
					ResourcesManager.Instance.batchLoadAdd("level_panel7_" + i, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/panel7_" + i, ".png");
				}
			}
		}
		XmlNode waterNode = wcNode.SelectSingleNode("water");
		if (waterNode != null)
		{
			string[] fields = waterNode.InnerText.Split(";".ToCharArray());
			if (fields.Length == 2)
			{
				this.isFindDishGame = true;
				this.dishCount = int.Parse(fields[0]);
				this.maxDish = int.Parse(fields[1]);
				this.dishDefines = new GameObject[maxDishLevel];
				for (int j = 1; j <= maxDishLevel; j++)
				{
					// Dish and rock sprites come from a "/1" file inside each per-level folder,
					// whereas shade and jail sprites are files named after the level.
					ResourcesManager.Instance.batchLoadAdd("level_panel12_" + j, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/panel12_" + j + "/1", ".png");
				}
			}
		}
		XmlNode rockNode = wcNode.SelectSingleNode("rock");
		if (rockNode != null)
		{
			string[] fields = rockNode.InnerText.Split(";".ToCharArray());
			if (fields.Length == 2)
			{
				this.isClearRockGame = true;
				this.rockCount = int.Parse(fields[0]);
				this.maxStrength = int.Parse(fields[1]);
				this.rockDefines = new GameObject[maxRockLevel];
				for (int k = 1; k <= maxRockLevel; k++)
				{
					ResourcesManager.Instance.batchLoadAdd("level_panel6_" + k, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/panel6_" + k + "/1", ".png");
				}
			}
		}
		XmlNode jailNode = wcNode.SelectSingleNode("jail");
		if (jailNode != null)
		{
			string[] fields = jailNode.InnerText.Split(";".ToCharArray());
			if (fields.Length == 2)
			{
				this.isJailGame = true;
				this.JailCount = int.Parse(fields[0]);
				this.maxJailStrength = int.Parse(fields[1]);
				this.jailDefines = new GameObject[maxJailLevel];
				for (int k = 1; k <= maxJailLevel; k++)
				{
					ResourcesManager.Instance.batchLoadAdd("level_JailPanel"+k, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/JailPanel"+k, ".png");
				}
			}
		}
		XmlNode killNode = wcNode.SelectSingleNode("kill");
		if (killNode != null)
		{
			string[] fields = killNode.InnerText.Split(";".ToCharArray());
			if (fields.Length == 2)
			{
				// Exactly two fields: monsterCount;monsterID.
				this.isKillMonsterGame = true;
				this.monsterCount = int.Parse(fields[0]);
				this.monsterID = fields[1];
			}
		}
		XmlNode getNode = wcNode.SelectSingleNode("get");
		if (getNode != null)
		{
			string[] fields = getNode.InnerText.Split(";".ToCharArray());
			// Needs at least two fields; "0;5;3" gives numToGet [0,5,3]. A single value leaves the
			// goal off and numToGet as it was.
			if (fields.Length > 1)
			{
				this.isGetTypesGame = true;
				this.numToGet = new int[fields.Length];
				for (int l = fields.Length - 1; l >= 0; l--)
				{
					this.numToGet[l] = int.Parse(fields[l]);
				}
			}
		}

		XmlNode treasureNode = wcNode.SelectSingleNode("treasure");
		if (treasureNode != null)
		{
			string[] fields = treasureNode.InnerText.Split(";".ToCharArray());
			// Needs at least five fields; field 5 (goals) is optional, and the switch ignores any
			// field past it.
			if (fields.Length > 4)
			{
				this.isTreasureGame = true;
				for (int l = 0; l < fields.Length; l++)
				{
					switch (l)
					{
					case 0:
						this.numOfTreasures = int.Parse(fields[l]);
						break;
					case 1:
						this.maxOnScreen = int.Parse(fields[l]);
						break;
					case 2:
						this.chanceToSpawn = int.Parse(fields[l]);
						break;
					case 3:
						// For example, "gems,a,b" gives folder gems and two images, queued as
						// level_treasures1 and level_treasures2 from treasures/gems/a and
						// treasures/gems/b.
						this.treasureImg = fields[l].Split(",".ToCharArray());
						string folder = treasureImg[0];
						int imageCount = this.treasureImg.Length - 1;
						if (imageCount > 0)
						{
							this.treasureDefines = new GameObject[imageCount];
							for (int m = 1; m <= imageCount; m++)
							{
								string imgName = this.treasureImg[m];
								ResourcesManager.Instance.batchLoadAdd("level_treasures" + m, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/treasures/" + folder + "/" + imgName, ".png");
							}
						}
						break;
					case 4:
					{
						// Pipe-separated x,y pairs such as "0,3|8,3"; any piece without exactly
						// two parts is skipped.
						string[] points = fields[l].Split("|".ToCharArray());
						for (int n = 0; n < points.Length; n++)
						{
							string[] xy = points[n].Split(",".ToCharArray());
							if (xy.Length == 2)
							{
								this.treasureEntry.Add(new Vector2(int.Parse(xy[0]), int.Parse(xy[1])));
							}
						}
						break;
					}
					case 5:
					{
						string[] points = fields[l].Split("|".ToCharArray());
						for (int n = 0; n < points.Length; n++)
						{
							string[] xy = points[n].Split(",".ToCharArray());
							if (xy.Length == 2)
							{
								this.treasureGoal.Add(new Vector2(int.Parse(xy[0]), int.Parse(xy[1])));
							}
						}
						break;
					}
					}
				}
			}
		}
		XmlNode spriteNode = wcNode.SelectSingleNode("sprite");
		if (spriteNode != null)
		{
			// "num;chance;life;type": sprites that may enter, percent chance per entry, their life and SpriteType.
			string[] fields = spriteNode.InnerText.Split(";".ToCharArray());
			if (fields.Length == 4)
			{
				this.numOfSprites = int.Parse(fields[0]);
				this.chanceToSpawnSprite = int.Parse(fields[1]);
				this.spawnSpriteLife = int.Parse(fields[2]);
				this.spawnSpriteType = (SpriteControl.SpriteType)int.Parse(fields[3]);
			}
		}
		XmlNode bossNode = wcNode.SelectSingleNode("boss");
		if (bossNode != null)
		{
			string[] fields = bossNode.InnerText.Split(";".ToCharArray());
			// Requires exactly eight fields; other counts leave the boss goal off.
			if (fields.Length == 8)
			{
				this.isKillBossGame = true;
				this.bossVals = fields;
				this.bossID = this.bossVals[0];
			}
		}

        #region dig behaivor
        var digNode = wcNode.SelectSingleNode("dig");
        if (digNode != null)
        {
            // The goal turns on whenever a dig node exists, even if it holds no entries.
            isDigGame = true;
            // Entries are pipe-separated x,y,type; empty entries from doubled or trailing pipes
            // are dropped.
            string[] entries = digNode.InnerText.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            digTreasure = new System.Collections.Generic.Dictionary<int, int>();
            digTreasurePositions = new UnityEngine.Vector2[entries.Length];
            digTreasureType = new int[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                string[] parts = entries[i].Split(",".ToCharArray());
                this.digTreasurePositions[i] = new UnityEngine.Vector2(int.Parse(parts[0]), int.Parse(parts[1]));
                int digType = int.Parse(parts[2]);
                
                digTreasureType[i] = digType;
                
                // For example, "1,2,0|3,4,0|5,5,2" gives counts {0:2, 2:1} and types [0,0,2], and
                // queues a sprite only on a type's first sight: level_dig0 from panel19_1 and
                // level_dig2 from panel19_3.
                if (digTreasure.ContainsKey(digType))
                {
                    digTreasure[digType] += 1;
                }
                else
                {
                    digTreasure.Add(digType, 1);
                    string folder = "panel19_" + (digType + 1);
                    ResourcesManager.Instance.batchLoadAdd("level_dig" + digType, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/" + folder + "/1", ".png");
                }
            }
            // Created empty here and filled in preCreateGameObject after the batch loads.
            digTreasureDefines = new System.Collections.Generic.SortedDictionary<int, UnityEngine.GameObject>();
        }

        #endregion

		XmlNode domainNode = wcNode.SelectSingleNode("domain");
		if (domainNode != null)
		{
			string[] fields = domainNode.InnerText.Split(";".ToCharArray());
			// Exactly four fields: count, then the normal, a and b sprite paths under panels. A
			// count of 0 or less leaves the goal off.
			if (fields.Length == 4)
			{
				int domainCount = int.Parse(fields[0]);
				if (domainCount > 0)
				{
					this.isDomainGame = true;
					this.needDomain = domainCount;
					ResourcesManager.Instance.batchLoadAdd("level_domain_normal", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/" + fields[1], ".png");
					ResourcesManager.Instance.batchLoadAdd("level_domain_a", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/" + fields[2], ".png");
					ResourcesManager.Instance.batchLoadAdd("level_domain_b", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/Sprite/panels/" + fields[3], ".png");
					
					JMFRelay.curAI = new BaseAI();
				}
			}
		}
	}

	/// <summary>
	/// Only queues textures, under fixed keys level_bgTexture and level_b_*; loading starts when
	/// parseContent calls batchLoadStart.
	/// </summary>
	public void cacheLevelImages()
	{
		ResourcesManager.Instance.batchLoadAdd("level_bgTexture", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.bgName, ".jpg");
		ResourcesManager.Instance.batchLoadAdd("level_b_0_0", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/0", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_0_1", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/1", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_00_0", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/00_0", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_00_1", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/00_1", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_01_0", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/01_0", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_01_1", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/01_1", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_11_0", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/11_0", ".png");
		ResourcesManager.Instance.batchLoadAdd("level_b_11_1", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/Sprite/" + this.panelName + "/11_1", ".png");
	}

	/// <summary>
	/// Each array is checked for null because fromXML allocates it only when that goal is present.
	/// </summary>
	public void clear()
	{
		if (isDomainGame)
		{
			MonoBehaviour.Destroy(domainPanelScript);
		}

        if (this.treasureDefines != null)
        {
            foreach (GameObject item in this.treasureDefines)
            {
                MonoBehaviour.Destroy(item);
            }
        }
		if (digTreasureDefines != null)
		{
			foreach (var item in digTreasureDefines.Values)
			{
				MonoBehaviour.Destroy(item);
			}
		}

		if (this.shadeDefines != null)
		{
			foreach (GameObject item in this.shadeDefines)
			{
				MonoBehaviour.Destroy(item);
			}
		}
		if (this.dishDefines != null)
		{
			foreach (GameObject item in this.dishDefines)
			{
				MonoBehaviour.Destroy(item);
			}
		}
		if (this.rockDefines != null)
		{
			foreach (GameObject item in this.rockDefines)
			{
				MonoBehaviour.Destroy(item);
			}
		}
		if (this.jailDefines != null) {
			foreach (GameObject item in this.jailDefines)
			{
				MonoBehaviour.Destroy(item);
			}
		}
	}
}
