using UnityEngine;

   
/// <summary>
/// Spawns two particle prefabs as children and destroys each one once its particles have finished.
/// </summary>
public class InstantiateEffect : MonoBehaviour 
{
	
	// Prefabs that will be instantiated and placed at the birthplace object
    public GameObject ParticlePrefab;
	
    public GameObject ParticlePrefab2;
	
	// GameObjects that will hold the instantiated particles
	GameObject emitter;
	GameObject emitter2;
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
        // Check if the particle have finished playing back and destroy the emitters
		// when they are finished because they are now useless
		if(emitter != null)
			  if(!emitter.GetComponent<ParticleSystem>().IsAlive())
				  Destroy(emitter);
		
		if(emitter2 != null)
			  if(!emitter2.GetComponent<ParticleSystem>().IsAlive())
				  Destroy(emitter2);
    }

	// Custom function to instantiate the prefabs
	public void InstatiateNow()
	{
		emitter = Instantiate (ParticlePrefab,
				transform.position,
					transform.rotation) as GameObject;
			
		// Parented so the effect moves with this object and is destroyed with it.
		emitter.transform.parent = transform;
		emitter2 = Instantiate (ParticlePrefab2,
				transform.position,
					transform.rotation) as GameObject;
			
		emitter2.transform.parent = transform;
	}
	
	/// <summary>
	/// Removes running effects when this object is disabled.
	/// </summary>
	public void OnDisable()
	{
		if(emitter)
			Destroy(emitter);
		
		if(emitter2)
			Destroy(emitter2);
	}
}
