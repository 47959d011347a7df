/*
 * Shows which page a Scroll is on by swapping dot sprites, and wires optional page buttons to the
 * scroll's UpPage and DownPage.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollPageViewer : MonoBehaviour {
	public List<SpriteRenderer> pages;
	public Sprite NormalPage = null;
	public Sprite CurrentPage = null;

	int currentNum = 0;

	public Scroll scroll;
	public Button pageUpBtn;
	public Button pageDownBtn;

	public void Set(int num){
		if (currentNum != num) {
			// An out-of-range num changes no sprite but is still remembered, so a repeated Set
			// with that value does nothing.
			if (num >= 0 && num < pages.Count) {
				for (int i = 0; i < pages.Count; i++) {
					pages [i].sprite = NormalPage;
					if (i == num) {
						pages [i].sprite = CurrentPage;
					}
				}
			}
			currentNum = num;
		}
	}

	void Awake(){
		// -1 makes the first Set, even Set(0), redraw the dots.
		currentNum = -1;
		if (pageUpBtn != null) {
			pageUpBtn.OnPushButton += PageUp;
		}

		if (pageDownBtn != null) {
			pageDownBtn.OnPushButton += PageDown;
		}
	}

	void PageUp (Button btn){
		if (scroll != null) {
			scroll.UpPage ();
		}
	}

	void PageDown (Button btn){
		if (scroll != null) {
			scroll.DownPage ();
		}
	}
}
