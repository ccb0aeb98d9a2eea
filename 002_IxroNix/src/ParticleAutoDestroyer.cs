/*
 * Destroys its GameObject once the attached ParticleSystem is no longer alive; if there is no
 * ParticleSystem, only this component removes itself.
 */
using UnityEngine;

public class ParticleAutoDestroyer : MonoBehaviour {
    private ParticleSystem ps;

	void Start ()
    {
        ps = GetComponent<ParticleSystem>();
        if (ps == null) Destroy(this);
	}
	
	void Update ()
    {
        if (ps != null && !ps.IsAlive())
        {
            Destroy(gameObject);
        }
	}
}
