/*
 * Implements the in-level item tools and the button that starts them. A GameToolsScript button
 * picks a BaseTool subclass from a fixed array by its id, makes itself the tool's control and
 * calls init. Click-driven tools subscribe to a JMFRelay event, show a tooltip and then act on the
 * cell the player taps. When a tool completes it calls control.afterUse, which spends the item,
 * counts the use, saves, hides the tooltip and clears the static running slot. cancel runs when
 * any tool button is tapped while a tool is active; it unsubscribes the tool and hides the tooltip
 * without spending the item.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BaseTool {
	
	/// <summary>
	/// Set by GameToolsScript.useTool right before init; every tool reports back through it, so
	/// init must not run before it is assigned.
	/// </summary>
	public GameToolsScript control;
	public int id = -1;
	
	/// <summary>
	/// Returning false means the tool had nothing to do; useTool then drops it from running, and
	/// the item is not spent.
	/// </summary>
	public virtual bool init() {
		//return: if can continue?
		return true;
	}
	/// <summary>
	/// The base clean-up only hides the tooltip; subclasses that subscribed to a JMFRelay event
	/// call this and then remove their handler.
	/// </summary>
	public virtual void cancel() {	
		control.hideToolTip();
	}
}

public class BombTool : BaseTool {
	
	/// <summary>
	/// Kept so the same delegate can be removed from dlgOnPieceClick both on completion and on
	/// cancel.
	/// </summary>
	private JMFRelay.onEventDelegateClick thisDelegate;
	
	public override bool init(){
		thisDelegate = new JMFRelay.onEventDelegateClick(this.onPieceClick);
		JMFRelay.dlgOnPieceClick += thisDelegate;
		
		control.showToolTip("点击元素变为炸弹");
		return true;
	}
	public override void cancel(){
		base.cancel ();
		JMFRelay.dlgOnPieceClick -= thisDelegate;
	}
	
	private void onPieceClick(int x,int y){
		Debug.Log ("对("+x+","+y+")使用炸弹道具！");		
		// The BombPiece component on the piece manager is the definition that specialMe turns the
		// tapped piece into.
		PieceDefinition bomb = JMFUtils.gm.pieceManager.GetComponent<BombPiece> ();
		JMFUtils.gm.board [x, y].piece.specialMe (bomb);		
		// Unsubscribes before afterUse so that a later tap does not apply the bomb again.
		JMFRelay.dlgOnPieceClick -= thisDelegate;
		
		control.afterUse();
	}
}

public class DoubleHitTool : BaseTool {
	
	private JMFRelay.onEventDelegate thisDelegate;
		
	public override bool init()
	{	
		Debug.Log ("连击道具作用开始！");
		thisDelegate = new JMFRelay.onEventDelegate (this.onComboEnd);
		// Unlike the click tools, this one shows no tooltip and waits for the next board
		// stabilization, and the item is spent only then.
		JMFRelay.dlgOnBoardStabilize += thisDelegate;
		
		return true;
	}
	public override void cancel(){
		base.cancel ();
		JMFRelay.dlgOnBoardStabilize -= thisDelegate;
	}
	
	private void onComboEnd(){		
		Debug.Log ("连击道具作用完毕！");
		
		// Removing the handler first keeps it from firing again on later stabilizations.
		JMFRelay.dlgOnBoardStabilize -= thisDelegate;
		
		control.afterUse();
	}
}

public class HammerTool : BaseTool {
	
  private JMFRelay.onEventDelegateClick thisDelegate;
	
	public override bool init()
	{
		thisDelegate = new JMFRelay.onEventDelegateClick(this.onPieceClick);
		// Listens to panel clicks rather than piece clicks, so it acts on the cell's panel layers.
		JMFRelay.dlgOnPanelClick += thisDelegate;
		
		control.showToolTip("点击要消除的格子");
		
		return true;
	}
	public override void cancel(){
		base.cancel ();
		JMFRelay.dlgOnPanelClick -= thisDelegate;
	}
  
  private void onPieceClick(int x,int y){
    Debug.Log ("对("+x+","+y+")使用锤子道具！");
    
    Board board = JMFUtils.gm.board [x, y];    
    // Chest cells are left untouched, and the tool stays subscribed and unspent so the player can
    // tap another cell.
    if(board.defaultPanel.pndDef is ChestPanel || board.defaultPanel.pndDef is PopChestPanel ) {
      Debug.Log("锤子道具对宝箱无效");
      return;
    }
    JMFUtils.gm.audioScript.toolHammerFx.play();
    if(board.frontPanel!=null) {      
      if(board.frontPanel.pndDef is MonsterPanel) {
        // A monster panel also has the life on its MonsterControl set to 0, along with the panel
        // durability.
        board.frontPanel.panelObj.GetComponentInChildren<MonsterControl>().curLife.value = 0;
      }
      // Durability is forced to 0 before gotHit, so the hit lands on a layer with no strength
      // left, whatever it had before.
      board.frontPanel.durability = 0;
      board.frontPanel.gotHit();
    }
    if(board.backPanel!=null) {
      board.backPanel.durability = 0;
      board.backPanel.gotHit();
    }    
    // The default panel and any box on the cell are hit after the front and back layers.
    board.panelHit();
    board.destroyBox();            
    JMFUtils.gm.curMoved = true;
    JMFUtils.gm.notifyBoardHasChanged();       
    
    JMFRelay.dlgOnPanelClick -= thisDelegate;      
    
    this.control.afterUse();
  }
}

public class MagicWandHTool : BaseTool {
	
	private JMFRelay.onEventDelegateClick thisDelegate;
	
	public override bool init(){
		thisDelegate = new JMFRelay.onEventDelegateClick(this.onPieceClick);
		JMFRelay.dlgOnPieceClick += thisDelegate;
		
		control.showToolTip("点击元素添加横消魔法");
		
		return true;
	}
	
	public override void cancel(){
		base.cancel ();
		JMFRelay.dlgOnPieceClick -= thisDelegate;
	}
	
	private void onPieceClick(int x,int y){
		Debug.Log ("对("+x+","+y+")使用魔法棒道具！");	
		
		JMFUtils.gm.audioScript.toolVHFx.play();
		// HorizontalPiece supplies the definition for a horizontal special. MagicWandVTool below
		// is the same apart from using VerticalPiece.
		PieceDefinition mw = JMFUtils.gm.pieceManager.GetComponent<HorizontalPiece> ();
		JMFUtils.gm.board [x, y].piece.specialMe (mw);		
		
		JMFRelay.dlgOnPieceClick -= thisDelegate;
		control.afterUse();
	}
}

public class MagicWandVTool : BaseTool {
	
	private JMFRelay.onEventDelegateClick thisDelegate;
	
	public override bool init(){		
		thisDelegate = new JMFRelay.onEventDelegateClick(this.onPieceClick);
		JMFRelay.dlgOnPieceClick += thisDelegate;
		
		control.showToolTip("点击元素添加竖消魔法");
		
		return true;
	}
	
	public override void cancel(){
		base.cancel ();
		JMFRelay.dlgOnPieceClick -= thisDelegate;
	}
	private void onPieceClick(int x,int y){
		Debug.Log ("对("+x+","+y+")使用魔法棒道具！");
		
		JMFUtils.gm.audioScript.toolVHFx.play();
		PieceDefinition mw = JMFUtils.gm.pieceManager.GetComponent<VerticalPiece> ();
		JMFUtils.gm.board [x, y].piece.specialMe (mw);		
		
		JMFRelay.dlgOnPieceClick -= thisDelegate;
		control.afterUse();
	}
}

public class RevertTool : BaseTool {
	
	public override bool init(){		
		Debug.Log ("反悔一步！");
		// lastBoard is a snapshot string kept by JMFRelay; an empty one means there is no earlier
		// board, and returning false lets useTool drop the tool without spending the item.
		string lastdata = JMFRelay.lastBoard;
		if(lastdata==string.Empty){
			Debug.Log ("游戏刚开始，不需要反悔！");
			return false;
		}		
		
		GameManager gm = JMFUtils.gm;
		BoardLayout bl = gm.GetComponent<BoardLayout>();
		// The snapshot holds one ';'-separated record per cell. Each record has nine characters,
		// decoded by getNumFromBoardChar: default panel type and durability, back panel type and
		// durability, front panel type and durability, piece type, skin and state.
		string[] pieces = lastdata.Split(";".ToCharArray());
		int len = pieces.Length;
		
		int[] allDefaultPanels = new int[len];
		int[] allDefaultPanelDurabilities = new int[len];
		int[] allBackPanels = new int[len];
		
		int[] allBackPanelDurabilities = new int[len];
		int[] allFrontPanels = new int[len];
		int[] allFrontPanelDurabilities = new int[len];
		int[] allPieces = new int[len];
		int[] allPieceSkins = new int[len];
		int[] allPieceState = new int[len];
		
		for(int i = 0; i < len; i++) {
      char[] datas = pieces[i].ToCharArray();      
      allDefaultPanels[i] = GamePanelScript.getNumFromBoardChar(datas[0]);
      allDefaultPanelDurabilities[i] = GamePanelScript.getNumFromBoardChar(datas[1]);
      allBackPanels[i] = GamePanelScript.getNumFromBoardChar(datas[2]);
      allBackPanelDurabilities[i] = GamePanelScript.getNumFromBoardChar(datas[3]);
      allFrontPanels[i] = GamePanelScript.getNumFromBoardChar(datas[4]);
      allFrontPanelDurabilities[i] = GamePanelScript.getNumFromBoardChar(datas[5]);
      allPieces[i] = GamePanelScript.getNumFromBoardChar(datas[6]);
      allPieceSkins[i] = GamePanelScript.getNumFromBoardChar(datas[7]);
      allPieceState[i] = GamePanelScript.getNumFromBoardChar(datas[8]);
    }
        
    int _i = 0;   
    // Records are read from the last row and the last column backwards. On a 9x9 board record 0 is
    // cell (8,8), record 8 is (0,8) and record 10 is (7,7). The index also advances on empty
    // cells, so the snapshot needs a record for every cell.
    for(int y = gm.boardHeight-1; y >=0; y--) {
      for(int x = gm.boardWidth-1; x >=0; x--) {        
        if(!(gm.board[x,y].defaultPanel.pndDef is EmptyPanel)){
          // Stored durabilities are offset by one from the value that setType and BoardPanel take,
          // so a record value of 1 restores durability 0.
          gm.board[x,y].defaultPanel.setType(bl.defaultPanelScripts[allDefaultPanels[_i]], allDefaultPanelDurabilities[_i]-1,true);          
          // Type 0 means there is no back panel, so an existing one is destroyed and cleared.
          // Otherwise a missing panel is created first and setType applies the type. The front
          // panel below follows the same rule.
          if(allBackPanels[_i]!=0){
            if(gm.board[x,y].backPanel==null){
              gm.board[x,y].backPanel = new BoardPanel(bl.backPanelScripts[allBackPanels[_i]], allBackPanelDurabilities[_i]-1, gm.board[x,y]);
            }
            gm.board[x,y].backPanel.setType(bl.backPanelScripts[allBackPanels[_i]], allBackPanelDurabilities[_i]-1, true );
          }else{
            if(gm.board[x,y].backPanel!=null){
              gm.board[x,y].backPanel.destroyPanel();
              gm.board[x,y].backPanel = null;
            }
          }          
          if(allFrontPanels[_i]!=0){           
            if(gm.board[x,y].frontPanel==null){
              gm.board[x,y].frontPanel = new BoardPanel(bl.frontPanelScripts[allFrontPanels[_i]], allFrontPanelDurabilities[_i]-1, gm.board[x,y]);
            }
            gm.board[x,y].frontPanel.setType(bl.frontPanelScripts[allFrontPanels[_i]], allFrontPanelDurabilities[_i]-1, true);
          }else {
            if(gm.board[x,y].frontPanel!=null){
              gm.board[x,y].frontPanel.destroyPanel();
              gm.board[x,y].frontPanel = null;
            }
          }
          // The current piece is always removed first. A stored piece type of -1 leaves the cell
          // empty; otherwise reset rebuilds the piece with its skin, and the saved state is cast
          // back to PieceState.
          if(gm.board[x,y].piece!=null)
          {
            gm.board[x,y].piece.destroy();
            gm.board[x,y].piece = null;
          }
          if(allPieces[_i]!=-1)
          {
            gm.board[x,y].reset(bl.pieceScripts[allPieces[_i]], allPieceSkins[_i]);            
            gm.board[x,y].piece.ChangeState((GamePiece.PieceState)allPieceState[_i]);               
          }          
        }        
        _i++;
      }
    }
    
		// The revert finishes inside init, so the item is spent right away.
		control.afterUse();
		return true;
	}
}

public class RichmanTool : BaseTool {
	
	public override bool init(){
		Debug.Log ("大富翁道具时间开始...");
		
		// The button is disabled for the timed effect so it cannot be started again meanwhile;
		// over spends the item at once, before the wait.
		this.control.GetComponent<Button>().enabled = false;
		
		// The coroutine runs on the game manager because BaseTool is not a MonoBehaviour.
		JMFUtils.gm.StartCoroutine(this.over());
		return true;
	}
	
	IEnumerator over(){
		
		this.control.afterUse();
		
		// The button is re-enabled after 15 seconds of scaled game time, because WaitForSeconds
		// follows Time.timeScale.
		yield return new WaitForSeconds (15.0f);
		
		Debug.Log ("...大富翁道具时间结束！");
		this.control.GetComponent<Button>().enabled = true;
	}
}

public class SwitchTool : BaseTool {
	
	private JMFRelay.onEventDelegateClick thisDelegate;
	
	/// <summary>
	/// firstBoard holds the first tapped cell between taps.
	/// </summary>
	private Board firstBoard;
	private Board secondBoard;
	
	public override bool init(){		
		thisDelegate = new JMFRelay.onEventDelegateClick(this.onPieceClick);
		JMFRelay.dlgOnPieceClick += thisDelegate;
		
		control.showToolTip("分别点击要交换位置的两个元素");
		
		return true;
	}
	public override void cancel(){
		base.cancel ();
		JMFRelay.dlgOnPieceClick -= thisDelegate;
	}
	
	private void onPieceClick(int x,int y){
		Debug.Log ("对("+x+","+y+")使用交换位置");		
		// The first tap only records the cell. A second tap on the same cell is ignored, and a tap
		// on another cell swaps the two pieces through mergePieces.
		if(this.firstBoard==null){
			this.firstBoard = JMFUtils.gm.board[x,y];
			return;
		}
		if(JMFUtils.gm.board[x,y]==this.firstBoard){
			Debug.Log ("不能选择同一个元素");
			return;
		}
		JMFUtils.gm.audioScript.toolSwitchFx.play();
		this.secondBoard = JMFUtils.gm.board[x,y];
		JMFUtils.gm.mergePieces(this.firstBoard.arrayRef,this.secondBoard.arrayRef,true);
		
		JMFRelay.dlgOnPieceClick -= thisDelegate;
		
		control.afterUse();
	}
}

/// <summary>
/// One tool button of ToolPanel/toolpanel (id: the item and the tool above of that number). A tap starts the tool, or
/// cancels the one running (a second tap on its own button only cancels it); with none of the item left it opens
/// PropPanel to buy it. A tool uses up its item through afterUse, within the item's uses a level.
/// </summary>
public class GameToolsScript : MonoBehaviour {

	public int id;

	/// <summary>
	/// Static, so at most one tool is active across all buttons; each button's Start clears it
	/// again.
	/// </summary>
	private static BaseTool running;

	void Start() {
		running = null;
		// Zeroes this item's used counter when the button starts.
		Game.Instance.items[id].used.value = 0;
		reset();
	}

	public void reset() {
		// Shows the item's remaining count on the child text named num.
		transform.FindChild("num").GetComponent<Text>().text = Game.Instance.items[id].number.value.ToString();
	}

	public void showToolTip(string tip) {
		Transform tipObj = GameObject.Find("ToolPanel").transform.FindChild("ToolTip");
		tipObj.GetComponent<Text>().text = tip;
		tipObj.gameObject.SetActive(true);
	}

	public void hideToolTip() {
		GameObject.Find("ToolPanel").transform.FindChild("ToolTip").gameObject.SetActive(false);
	}

	public void useTool() {
		if (running != null) {
			// Tapping the running tool's own button only cancels it. Tapping another button
			// cancels the running tool and then goes on to start this one.
			bool again = running.control == this;
			running.cancel();
			running = null;
			if (again) {
				return;
			}
		}
		Item item = Game.Instance.items[id];
		if (item.number.value <= 0) {
			GameObject.Find("PopupPanel").GetComponent<PopUpPanelScript>().show("PropPanel", id);
			return;
		}
		if (!item.canUse()) {
			return;
		}
		// The array order fixes the id mapping: 0 bomb, 1 double hit, 2 hammer, 3 horizontal wand,
		// 4 vertical wand, 5 revert, 6 richman, 7 switch. An id outside 0..7 throws here.
		BaseTool[] tools = { new BombTool(), new DoubleHitTool(), new HammerTool(), new MagicWandHTool(), new MagicWandVTool(), new RevertTool(), new RichmanTool(), new SwitchTool() };
		running = tools[id];
		running.control = this;
		running.id = id;
		// A false init means the tool had nothing to do, so it is not left running.
		if (!running.init()) {
			running = null;
		}
	}

	public void afterUse() {
		// Spends the item and increments this id's slot in the level's useTools counts, which the
		// pause panel sends in its report. It then saves before refreshing the count label.
		Game.Instance.items[id].use();
		JMFUtils.wc.useTools[id]++;
		Game.Instance.save();
		hideToolTip();
		reset();
		// Clearing running lets the next tap start a new tool instead of cancelling one.
		running = null;
	}
}
