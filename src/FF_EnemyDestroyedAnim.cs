/*
 * Plays a one-shot destruction effect from a coroutine started in Awake. The object is detached
 * from its parent, enlarged and shifted, tinted grey at 0.3 alpha, and then faded to invisible
 * while its Animation plays. Finally it is put back under its old parent at the origin,
 * deactivated with its children, and this component is removed. Objects without an Animation child
 * skip the whole effect and the restore.
 */
using System.Collections;
using UnityEngine;

public class FF_EnemyDestroyedAnim : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(ShowDestroyedAnim());
    }
	
    IEnumerator ShowDestroyedAnim()
    {
        // Kept so the object can be re-attached when the effect ends.
        Transform parentTr = gameObject.transform.parent;
        gameObject.transform.parent = null;
        gameObject.transform.localScale = Vector3.one * 20f;
        // With no parent, localPosition is the world position, so this moves the object 800 units
        // forward and 20 up in world space.
        gameObject.transform.localPosition += Vector3.forward * 800f + Vector3.up * 20f;

        Animation anim = gameObject.GetComponentInChildren<Animation>();
        if (anim != null)
        {
            float fDuration = 1f;
            
            // Grey transparent
            Renderer[] rdArray = gameObject.GetComponentsInChildren<Renderer>();
            if (rdArray != null)
            {
                float fMaxAlpha = 0.3f;
                Color color = Color.grey;
                color.a = fMaxAlpha;
                foreach (Renderer rd in rdArray)
				{
                    rd.material.SetColor("_Color", color);
				}

                yield return new WaitForSeconds(0.2f);

                anim.Play();
                // The wait is 1 - fDuration, which is zero while fDuration is 1.
                yield return new WaitForSeconds(1f - fDuration);

                float fTime = 0f;
                while(fTime < fDuration)
                {
                    // Alpha falls linearly from 0.3 to 0 over fDuration; for example, halfway
                    // through a 1 s fade gives 0.15.
                    color.a = (1f - fTime / fDuration) * fMaxAlpha;
                    foreach (Renderer rd in rdArray)
                        rd.material.SetColor("_Color", color);
                    fTime += Time.deltaTime;
                    yield return null;
                }

                color.a = 0f;
                foreach (Renderer rd in rdArray)
                    rd.material.SetColor("_Color", color);
                yield return null;

                // Rewinds and enables the "Explosion" state, plays it for one frame, then stops
                // it.
                anim["Explosion"].time = 0f;
				anim["Explosion"].enabled = true;
                anim.Play();
                yield return null;
				anim.Stop();
            }
            else
            {
                yield return new WaitForSeconds(fDuration);
            }

            // Restore states
			gameObject.transform.parent = parentTr;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
		    gameObject.SetActiveRecursively(false);

            GameObject.Destroy(this);
        }
    }
}
