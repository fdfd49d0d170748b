using UnityEngine;

public class BMGUIScore : MonoBehaviour {

	public ObjectsManager manager;
	bool needUpdate = false;
	int score;
	TextMesh txtMesh;
	
	// Use this for initialization
	void Start () {
		txtMesh = this.GetComponent<TextMesh> ();
	}
	// FIXEDUPDATE IS USED FOR CHECKING IF OBJECT HAS BEEN CHANGED
	void FixedUpdate (){
		// score starts at 0, so the text is first written when the level score becomes nonzero.
		if(manager.levelInfo.current_score != score){ score = manager.levelInfo.current_score; needUpdate = true;}
	}
	//UPDATE IS USED FOR APPLIYNG CHANGES TO GUI
	void Update () {
		if (needUpdate == true) {
			txtMesh.text = "SCORE:"+score.ToString();
			needUpdate = false;
		}
	}
}
