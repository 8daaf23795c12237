/*
 * Runs a one-time tutorial overlay for level 3 by switching hint panels, arrows and clickable
 * buttons on and off in a numbered sequence. Start checks a saved flag, marks it used, saves, then
 * opens the overlay at Guide5. Each GuideN coroutine hides the previous step's objects and shows
 * its own, and also records N in step. PlayNextGuide moves to step + 1 by starting the coroutine
 * whose name is "Guide" plus that number. Guide1 to Guide4 also advance themselves after six
 * seconds if their hint is still showing.
 */
using UnityEngine;
using System.Collections;

public class HeroGuide : MonoBehaviour {
	public GameObject guide;
	public GameObject[] arrow;
	public GameObject[] hint;
	public UIButton[] click;

	/// <summary>
	/// Number of the step last started; PlayNextGuide reads it to choose the next coroutine.
	/// </summary>
	private int step;
	private bool autoplay = true;

	// Use this for initialization
	IEnumerator Start () {
		step = 0;
		// The guide appears only when the current level is 3 and the saved flag is still 0;
		// otherwise the whole object is deactivated.
		if (PlayerData._intance.currentLevel==3 && PlayerData._intance.Guide[2]==0) {
			// The flag is set and saved before anything is shown, so later visits fail the
			// Guide[2]==0 test.
			PlayerData._intance.Guide[2] = 1;
			PlayerData._intance.SavePlayerData ();
			yield return null;
			guide.SetActive(true);
			// This path starts at step 5, so Guide1 to Guide4 are not run from here.
			StartCoroutine("Guide5");
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void PlayNextGuide()
	{
		// At 18 nothing happens, so calls after the last step are ignored.
		if (step < 18) {
			step++;
			// The name is built at runtime, so each GuideN method must keep exactly that name; for
			// example, step 6 starts "Guide6".
			StartCoroutine ("Guide" + step);
		}
	}

	public IEnumerator Guide1()
	{
		yield return null;
		hint [0].SetActive (false);
		hint [1].SetActive (true);
		// Each step stores its own number in step, so PlayNextGuide continues from here however the
		// step was reached.
		step = 1;
		yield return new WaitForSeconds(6);
		// If the player has already advanced, the next step has hidden this hint, so the timer
		// stops here instead of starting the next step a second time.
		if(hint [1].activeSelf)
		{
			StartCoroutine("Guide2");
		}
	}

	public IEnumerator Guide2()
	{
		hint [1].SetActive (false);
		hint [2].SetActive (true);
		step = 2;
		yield return new WaitForSeconds(6);
		if(hint [2].activeSelf)
		{
			StartCoroutine("Guide3");
		}
	}

	public IEnumerator Guide3()
	{
		hint [2].SetActive (false);
		hint [3].SetActive (true);
		step = 3;
		yield return new WaitForSeconds(6);
		if(hint [3].activeSelf)
		{
			StartCoroutine("Guide4");
		}
	}

	public IEnumerator Guide4()
	{
		hint [3].SetActive (false);
		hint [4].SetActive (true);
		step = 4;
		yield return new WaitForSeconds(6);
		if(hint [4].activeSelf)
		{
			StartCoroutine("Guide5");
		}
	}

	public IEnumerator Guide5()
	{
		step = 5;
		arrow [0].SetActive (true);
		click [0].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide6()
	{
		step = 6;
		// From here each step hides the arrow and button pair shown by the step before it. The
		// index order is 0, 4, 1, 2, 6, 2, 7, 2, 8, 2, 9, 2, 3, 5, so the arrays need at least ten
		// entries.
		arrow [0].SetActive (false);
		click [0].gameObject.SetActive (false);
		arrow [4].SetActive (true);
		click [4].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide7()
	{
		step = 7;
		arrow [4].SetActive (false);
		click [4].gameObject.SetActive (false);
		arrow [1].SetActive (true);
		click [1].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide8()
	{
		step = 8;
		arrow [1].SetActive (false);
		click [1].gameObject.SetActive (false);
		arrow [2].SetActive (true);
		click [2].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide9()
	{
		step = 9;
		arrow [2].SetActive (false);
		click [2].gameObject.SetActive (false);
		arrow [6].SetActive (true);
		click [6].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide10()
	{
		step = 10;
		arrow [6].SetActive (false);
		click [6].gameObject.SetActive (false);
		arrow [2].SetActive (true);
		click [2].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide11()
	{
		step = 11;
		arrow [2].SetActive (false);
		click [2].gameObject.SetActive (false);
		arrow [7].SetActive (true);
		click [7].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide12()
	{
		step = 12;
		arrow [7].SetActive (false);
		click [7].gameObject.SetActive (false);
		arrow [2].SetActive (true);
		click [2].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide13()
	{
		step = 13;
		arrow [2].SetActive (false);
		click [2].gameObject.SetActive (false);
		arrow [8].SetActive (true);
		click [8].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide14()
	{
		step = 14;
		arrow [8].SetActive (false);
		click [8].gameObject.SetActive (false);
		arrow [2].SetActive (true);
		click [2].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide15()
	{
		step = 15;
		arrow [2].SetActive (false);
		click [2].gameObject.SetActive (false);
		arrow [9].SetActive (true);
		click [9].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide16()
	{
		step = 16;
		arrow [9].SetActive (false);
		click [9].gameObject.SetActive (false);
		arrow [2].SetActive (true);
		click [2].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide17()
	{
		step = 17;
		arrow [2].SetActive (false);
		click [2].gameObject.SetActive (false);
		arrow [3].SetActive (true);
		click [3].gameObject.SetActive (true);
		yield return null;
	}

	public IEnumerator Guide18()
	{
		step = 18;
		arrow [3].SetActive (false);
		click [3].gameObject.SetActive (false);
		// Nothing hides pair 5 afterward.
		arrow [5].SetActive (true);
		click [5].gameObject.SetActive (true);
		yield return null;
	}
}
