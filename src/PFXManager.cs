/*
 * Plays particle effects from per-prefab pools. Each prefab name gets its own RecycleStack in a
 * static dictionary, and an instance is taken from that stack, parented and positioned. The
 * ParticleSystem named by the instance's DestroyAfterPFX component is then started and returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class PFXManager : MonoBehaviour 
{
	public static PFXManager Instance = null;
	public static Dictionary<string, RecycleStack> recycledPFX = new Dictionary<string, RecycleStack>();
	
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public static ParticleSystem PlayPFX(GameObject _system, Vector3 _position, Transform _parent)
	{
		// Returns null when either argument is missing, so callers must check the result.
		if (_system == null || _parent == null)
		{
			Debug.Log("SOMETHING IS NULL IN PFX!");
			return null;
		}

		// Pools are keyed by prefab name, so prefabs that share a name share one pool.
		if (!recycledPFX.ContainsKey(_system.name))
			recycledPFX.Add(_system.name, new RecycleStack());

		GameObject PFX = recycledPFX[_system.name].RetrieveOrCreate(_system, true);
		PFX.transform.SetParent(_parent);
		PFX.transform.position = _position;

		ParticleSystem psPFX = PFX.GetComponent<DestroyAfterPFX>().particlesToPlay;

		// A system that is already playing is left running rather than restarted.
		if (psPFX.isStopped)
			psPFX.Play();

		return psPFX;
	}
}
