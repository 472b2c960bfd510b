/*
 * Stops the three particle systems after lifeTime seconds. It destroys the object at four times
 * lifeTime, so particles already emitted have time to fade.
 */
using UnityEngine;

public class DestroyEmitter : MonoBehaviour {
    public float start=0;
    public float lifeTime = 2;
    public bool off = false;
    public ParticleSystem smoke;
    public ParticleSystem sparks;
    public ParticleSystem blackSmoke;
	
    void Start()
    {
        start = Time.time;
    }
	void Update () {
        if (Time.time - start > lifeTime)
        {
            smoke.Stop();
            sparks.Stop();
            blackSmoke.Stop();
        }
        if (Time.time-start>lifeTime*4)
            Destroy(gameObject);
	}
}
