/*
 * Handles leaving a match: sends a "Rules" system message through Net.AddSystemData with the
 * current foul and ball-group flags from Rules.instance and player 2 marked as winner, then shows
 * the end screen as a loss and passes MouseDown on.
 */
using UnityEngine;

public class LeaveGame : MonoBehaviour {

	public Component DestrScript;

	void MouseDown () {

		Sfs2X.Entities.Data.SFSObject data = new Sfs2X.Entities.Data.SFSObject ();
		data.PutUtfString ("CMD", "Rules");

		// foul8Ball is always sent as true, while the other foul flags copy the current rules
		// state.
		data.PutBool ("foul8Ball", true);
		data.PutBool ("foulCollisionBall", Rules.instance.foulCollisionBall);
		data.PutBool ("foulCollisionBoard", Rules.instance.foulCollisionBoard);
		data.PutBool ("foulNoCollision", Rules.instance.foulNoCollision);
		data.PutBool ("foulOpeninBoard", Rules.instance.foulOpeninBoard);
		data.PutBool ("foulWhiteBall", Rules.instance.foulWhiteBall);
		data.PutBool ("foulWrongBall", Rules.instance.foulWrongBall);
		data.PutBool ("foulNoBallInLuza", Rules.instance.foulNoBallInLuza);

		data.PutBool ("isWinPlayer1", false);
		data.PutBool ("isWinPlayer2", true);

		data.PutBool ("IsSetupTypeBall", Rules.instance.IsSetupTypeBall);
		data.PutBool ("isSolid", Rules.instance.isSolid);
		data.PutBool ("isStrip", Rules.instance.isStrip);
		data.PutBool ("isFirstMove", Rules.instance.isFirstMove);
		data.PutBool ("isOpenTable", Rules.instance.isOpenTable);

		Net.AddSystemData (data);
		EndLevel.instance.Show ();
		EndLevel.instance.SetLose (true);

		
		// SendMessage calls MouseDown on each script of DestrScript's GameObject.
		DestrScript.SendMessage ("MouseDown");

	}

}
