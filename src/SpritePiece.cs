/*
 * Defines a collectible sprite piece whose spawning, life and movement are driven by the level's
 * WinningConditions. It spawns only when wc allows it, taking the level's life and skin, and loses
 * one life per splash damage; it is removed when its life runs out. Each player move clears its
 * per-round flag. The next board stabilization then moves it at most one step or removes it at the
 * bottom edge. It never matches and has no power.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("JMF/Pieces/SpritePiece")]
public class SpritePiece : PieceDefinition
{
	private WinningConditions wc {
    get {
      return JMFUtils.wc;
    }
  }
  
  public override PieceDefinition chanceToSpawnThis (int x, int y)
  {      
    if(wc.canSpawnSprite())  {
      return this;
    }
    return null;
  }
  
  public override void onPieceCreated (GamePiece gp)
  {
    SpriteControl control = gp.thisPiece.GetComponent<SpriteControl>();      
    EncryptValue life = control.maxLife;
    
    // Both lives start at the level's spawnSpriteLife; maxLife and curLife are separate
    // EncryptValue fields on the same control.
    int value = wc.lwc.spawnSpriteLife;
    control.curLife.value = value;
    life.value = value;
  }
  
  public override void splashDamage (Board board)
  {
    base.splashDamage (board);

    SpriteControl control = board.piece.thisPiece.GetComponent<SpriteControl>();      
    
    // Each splash takes one point of life; updateLife refreshes the bar and grants the reward
    // before the piece is removed.
    control.curLife.change(-1);
    control.updateLife();
    
    if(control.isDead()){
      board.piece.removePiece();
    }
  }
  
  public override void onPlayerMove (Board board)
  {
    base.onPlayerMove (board);
    
    SpriteControl control = board.piece.thisPiece.GetComponent<SpriteControl>();
    
    control.checkedThisRound = false;
  }
  
  public override void onBoardStabilize (Board board)
  {
    base.onBoardStabilize (board);
    SpriteControl control = board.piece.thisPiece.GetComponent<SpriteControl>();
      
    // The flag limits the piece to one step per player move: onPlayerMove clears it and the first
    // stabilization afterwards sets it.
    if (!control.checkedThisRound)
    {
      control.checkedThisRound = true;
      
      Board landBoard = null;
      // With no cell below, or an empty panel below, the piece is removed. Otherwise the first
      // fillable neighbour, checked in the order below, down-left, down-right, left, right,
      // receives it by a swap through mergePieces. If none is fillable the piece stays.
      if(board.bottom == null || board.bottom.defaultPanel.pndDef is EmptyPanel)
      {
        board.piece.removePiece();
      }
      else if (board.bottom.isFillable ())
      {
        landBoard = board.bottom;        
      }
      else if(board.bottomLeft!=null && board.bottomLeft.isFillable())
      {
        landBoard = board.bottomLeft;        
      }
      else if(board.bottomRight!=null && board.bottomRight.isFillable())
      {
        landBoard = board.bottomRight;        
      }
      else if(board.left!=null && board.left.isFillable())
      {
        landBoard = board.left;        
      }
      else if(board.right!=null && board.right.isFillable())
      {
        landBoard = board.right;        
      }
      if(landBoard!=null)
      {
        board.gm.mergePieces(board.arrayRef, landBoard.arrayRef, true);        
      }      
    }
  }
    
  public override void onPieceDestroyed (GamePiece gp)
  {    
    gm.audioScript.treasureCollectedFx.play();
    gm.animScript.doAnim(animType.TREASURECOLLECTED, gp.master.arrayRef[0], gp.master.arrayRef[1]);    
  }
  
  public override int skinToUseDuringSpawn (int x, int y)
  {
    //不同的精灵，不同的处理多种分值情况
    wc.spriteSpawned ++;             
    return (int)wc.lwc.spawnSpriteType;
  }
  
  #region Power stuff
  /// <summary>
  /// No power of its own and no power combinations with other pieces.
  /// </summary>
  public override bool performPower (int[] arrayRef)
  {    
    return false;
  }
  
  public override bool powerMatched (int posX1, int posY1, int posX2, int posY2, bool execute, PieceDefinition thisPd, PieceDefinition otherPd)
  {
    return false;
  }
  #endregion

  #region Match stuff
  /// <summary>
  /// Never forms part of a match.
  /// </summary>
  public override bool matchConditions (int xPos, int yPos, List<Board> linkedCubesX, List<Board> linkedCubesY, List<Board> linkedCubesTRBL, List<Board> linkedCubesTLBR)
  {
    return false;
  }
  #endregion  
}
