/*
 * Lets code outside a MonoBehaviour run a coroutine: each call creates a new host GameObject that
 * waits for the coroutine to finish and then destroys itself.
 */
using System.Collections;
using UnityEngine;

public class CoroutineHelper {
    public static Coroutine StartCoroutine(IEnumerator iterationResult) {
        GameObject obj = new GameObject("CoroutineHelper");
        CoroutineHelperInstance helper = (CoroutineHelperInstance)obj.AddComponent(typeof(CoroutineHelperInstance));
        return helper.ProcessWork(iterationResult);
    }
}

public class CoroutineHelperInstance: MonoBehaviour {

    public Coroutine ProcessWork(IEnumerator iterationResult) {
        return StartCoroutine(DestroyWhenComplete(iterationResult));
    }

    public IEnumerator DestroyWhenComplete(IEnumerator iterationResult) {
        yield return StartCoroutine(iterationResult);
        Destroy(gameObject);
    }
}
