/*
 * A blank PieceDefinition. Power, match and spawn-chance checks return false or null, and every
 * event hook is empty. The only real behaviour is the skin lookup and checkPattern, which defers
 * to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class aTemplate1 : PieceDefinition {
	public aTemplate1() {
	}
	
	public override bool performPower( int[] arrayRef )
	{
		return false;
	}

	public override bool powerMatched( int[] posA, int[] posB, bool execute, GamePiece thisGp, GamePiece otherGp )
	{
		return false;
	}

	public override bool matchConditions(int xPos, int yPos, List<Board> linkedCubesX, List<Board> linkedCubesY, List<Board> linkedCubesTRBL, List<Board> linkedCubesTLBR)
	{
		return false;
	}
	
	public override void onGameStart(Board board) {
	}

	public override void onPieceCreated(GamePiece gp) {
	}

	public override void onPieceDestroyed(GamePiece gp) {
	}

	public override void onPieceClicked(GamePiece gp) {
	}
	
	public override void onPlayerMove(Board board) {
	}

	public override void onBoardStabilize(Board board) {
	}

	public override void splashDamage(Board board) {
	}

	/// <summary>
	/// The num argument must be a valid index into skin, or the lookup throws.
	/// </summary>
	public override GameObject getSkin( int num ) {
		return ( skin[ num ] );
	}
	
	/// <summary>
	/// Every spawned piece uses skin 0, wherever it appears.
	/// </summary>
	public override int skinToUseDuringSpawn( int x, int y ) {
		return ( 0 );
	}
	
	/// <summary>
	/// Returns null at every position.
	/// </summary>
	public override PieceDefinition chanceToSpawnThis( int x, int y ) {
		return ( null );
	}
		
	// Useful for animations which do not use the SpriteSheet Animator system
	public override void extraPiecePositioning( GameObject thisPiece )
	{
	}
	
	public override void checkPattern( int xPos, int yPos, int checkNum )
	{
		base.checkPattern( xPos, yPos, checkNum );
	}
}
