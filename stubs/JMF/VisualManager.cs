// Replacement of the match-3 board framework that the game's scripts plug into, not the original package.
using UnityEngine;
using UnityEngine.UI;

/// <summary>A floating number shown over the board for a second.</summary>
public class HUDPopUp : MonoBehaviour
{
	const float ShowTime = 1f;

	public void display(int value)
	{
		GetComponent<Text>().text = "+" + value;
		Destroy(gameObject, ShowTime);
	}

	public void displayGold(int value)
	{
		display(value);
	}
}

/// <summary>Hands out the board's floating score texts and sends a scored piece's particles to the score.</summary>
public class VisualManager : MonoBehaviour
{
	public GameObject scoreParticle;

	void Awake()
	{
		JMFUtils.vm = this;
	}

	public HUDPopUp getNewScoreText(Vector3 position)
	{
		GameObject go = new GameObject("ScoreText");
		go.AddComponent<Text>();
		go.transform.SetParent(transform, false);
		go.transform.position = position;
		return go.AddComponent<HUDPopUp>();
	}

	internal void castScoreParticle(Vector3 from, int color)
	{
		GameObject go = (GameObject)Instantiate(scoreParticle);
		go.transform.SetParent(transform, false);
		go.transform.position = from;
		go.GetComponent<ScoreParticleScript>().cast(JMFUtils.wc.transform.FindChild("Score").position, color);
	}
}
