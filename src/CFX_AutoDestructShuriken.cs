/*
 * Each time the object is enabled, checks its ParticleSystem every half second and, once no
 * particles (children's included) are alive, either deactivates the object or destroys it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive ()
	{	
		while(true) {
			yield return new WaitForSeconds(0.5f);
            if (!GetComponent<ParticleSystem>().IsAlive(true))
            {
				if(OnlyDeactivate)
				{
					gameObject.SetActive(false);
				}
				else
                	GameObject.Destroy(gameObject);
				break;
            }
		}
	}
}
