using UnityEngine;

public class Revanch : MonoBehaviour {

	void MouseDown () {



		// hitRevanch keeps repeated clicks from sending more than one rematch request.
		if (!EndLevel.instance.hitRevanch) {

		
			Sfs2X.Entities.Data.SFSObject data = new Sfs2X.Entities.Data.SFSObject ();
			data.PutUtfString ("CMD", "Revanch");
			Net.AddSystemData (data);
			EndLevel.instance.hitRevanch = true;
			Main.instance.Revanch ();
			// In local modes (ai or twoplayers) Revanch is called a second time, once for each
			// side, since no remote player will answer.
			if (session.Instance.TypeGame1 == session.eTypeGame.ai || session.Instance.TypeGame1 == session.eTypeGame.twoplayers) {
				Main.instance.Revanch ();
			}


		}



	}
}
