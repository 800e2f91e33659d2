/*
 * Awake creates a random number of copies of the particle prefab as children, each with a random
 * scale and a stored random offset within rad, while cast sets each copy's sprite by color, places
 * it at its offset and tweens it to the target. Each copy hides on arrival. After five seconds the
 * host object is despawned to the "Particles" pool or destroyed.
 */
using UnityEngine;
using PathologicalGames;

/**
 * 획득한 점수에 대해서, UI위에서 도달하는 파티클.
 */
public class ScoreParticleScript : MonoBehaviour
{
	public GameObject particle;
	public Sprite[] sprites;

	GameObject[] particles;
	Vector3[] poses;

	public int minNum = 1;
	public int maxNum = 3;

	public float rad = 1f;

	void Awake(){

		// The integer Random.Range excludes its upper bound, so the +1 lets maxNum itself be
		// drawn; the defaults give 1 to 3.
		int count = Random.Range (minNum, maxNum + 1);
		particles = new GameObject[count];
		poses = new Vector3[count];


		for (int i = 0; i < count; i++) {
			GameObject ps = Instantiate (particle) as GameObject;
			particles[i] = ps;
			ps.transform.SetParent (transform, false);

			float val = Random.Range (0.4f, 2f);
			ps.transform.localScale = new Vector3(val, val, 1);

			poses[i] = new Vector3 (Random.Range(-rad,rad), Random.Range(-rad,rad), 0);
			ps.transform.localPosition = Vector3.zero;
			// The trail width is scaled by the same factor as the sprite.
			ps.GetComponent<TrailRenderer> ().startWidth *= val; 
		}
	}

	public void cast(Vector3 pos, int color){

		for (int i = particles.Length - 1; i >= 0; i--) {
			GameObject ps = particles [i];
			(ps.renderer as SpriteRenderer).sprite = this.sprites [color];
			ps.SetActive (true);
			ps.transform.localPosition = poses[i];
			float delayVal = Random.Range(0.0f, 0.3f);
			float distance = Vector3.Distance(ps.transform.position, pos);
			// Speed stays constant, so the duration grows with distance: 400 units takes 0.5
			// seconds.
			float moveVal = distance / 800f;
			LeanTween.move (ps, pos, moveVal).setDelay(delayVal).setEase (LeanTweenType.easeInQuart).setOnComplete (() => {
				ps.SetActive (false);
			});
		}

		if (JMFUtils.isPooling) {
			// 풀링인 경우..
			PoolManager.Pools["Particles"].Despawn(gameObject.transform, 5f);
		} else {
			Destroy(gameObject, 5f);
		}
	}
}
