/*
 * Runs a level test from the command line: it logs each argument, loads game data, queues a fixed
 * set of sprites and textures for batch loading, then reads the level file and sets up
 * MainScript's level state before switching to the "testlevel" scene. The steps are chained
 * through callbacks. The batch loader's callback starts setLevelAtt. The scene load is passed to
 * the LevelWinCondition as onLoaded, so the scene changes only when that object invokes it.
 */
using UnityEngine;
using System;

public class LevelTestScript : MonoBehaviour
{
	
	void Start ()
	{
		string[] arguments = Environment.GetCommandLineArgs();
		foreach (string arg in arguments)
		{
			Debug.Log(arg);
		}
		
		Game.Instance.loadData();
		
		// Index 0 is the executable path, so the level file path and level number must be the
		// first two user arguments; with fewer, this indexing throws.
		string fn = arguments[1];
		string levelname = arguments[2];
		
		preLoadResouces(() => {
				setLevelAtt (fn, levelname, () => {
						Application.LoadLevel ("testlevel");
					});
			});
	}
	
	private void preLoadResouces(Action loaded)
	{		
		ResourcesManager.Instance.batchLoadAdd("supply_sale", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/InGame/supply/02", ".png");
		ResourcesManager.Instance.batchLoadAdd("2dlogo", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/sprite/3rdparty/2d", ".jpg");
		ResourcesManager.Instance.batchLoadAdd("teamShareLogo", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/sprite/3rdparty/teamShareLogo", ".jpg");
		ResourcesManager.Instance.batchLoadAdd("moneyShareLogo", ResourcesManager.ResourceType.Texture2D, "i18n", "i18n", "zh/sprite/3rdparty/moneyShareLogo", ".jpg");
		ResourcesManager.Instance.batchLoadAdd("gold", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/map/main/misc/coinIcon", ".png");
		ResourcesManager.Instance.batchLoadAdd("power", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/map/main/misc/power", ".png");
		ResourcesManager.Instance.batchLoadAdd("power1", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/map/main/misc/power1", ".png");
		ResourcesManager.Instance.batchLoadAdd("power2", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/map/main/misc/power2", ".png");
		ResourcesManager.Instance.batchLoadAdd("petnone", ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/map/main/misc/clientInfo/petnone", ".jpg");
		// Queues keys pet0 through pet7, each loaded from the matching clientInfo image.
		for (int i = 0; i < 8; ++i) {
			ResourcesManager.Instance.batchLoadAdd("pet" + i, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/map/main/misc/clientInfo/pet" + i, ".jpg");
		}
		// Queues keys pop0 through pop4.
		for (int i = 0; i < 5; ++i) {
			ResourcesManager.Instance.batchLoadAdd("pop" + i, ResourcesManager.ResourceType.Sprite, "i18n", "i18n", "zh/sprite/InGame/bottom/pop" + i, ".png");
		}
		// Everything queued above is loaded as one batch, and the callback is handed to the loader
		// to run afterwards.
		ResourcesManager.Instance.batchLoadStart(loaded);
	}
	
	private void setLevelAtt (string filename, string levelName, Action onLoaded)
	{
		// Without a readable level file the app quits, and the callback is never run.
		if (!System.IO.File.Exists (filename)) {
			Application.Quit ();
			return;
		}
		
		string data = System.IO.File.ReadAllText (filename);
		
		Debug.Log ("Test Level ...");
				
		// The level name must be an integer string, or int.Parse throws before any win condition
		// is built.
		MainScript.curLevelIndex.value = int.Parse (levelName);
		MainScript.levelName = levelName;		
		MainScript.levelScore = "500,1000,3000";
		MainScript.levelType = 0;
		
		// Any previous win condition is cleared before it is replaced.
		if (MainScript.lwc != null) {
			MainScript.lwc.clear();
		}
		
		MainScript.lwc = new LevelWinCondition (levelName, onLoaded);
		
		MainScript.lwc.loadForTest (data);
				
		// The fixed string splits into 500, 1000 and 3000, which become the three score
		// thresholds.
		string[] scores = MainScript.levelScore.Split (new char[]{','});
		
		MainScript.lwc.scoreToReach = int.Parse (scores [0]);
		MainScript.lwc.scoreMilestone2 = int.Parse (scores [1]);
		MainScript.lwc.scoreMilestone3 = int.Parse (scores [2]);
	}
}
