/*
 * Base for spawners that stream environment kits while the game state is InGame. Update calls
 * CheckForNewKit each frame in that state, and subclasses supply SpawnInitialKits and SpawnKit.
 * activeKits holds the live kits in order. PopKit hands one to the RecycleStack keyed by its
 * GameObject name, while ClearAllKits destroys them all outright.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnvKitData
{
	public EnvironmentType envType;

	public GameObject[] kits;
}

[Serializable]
public class TransitionKit
{
	public EnvironmentType envType;

	public GameObject kit;
}

public abstract class BaseKitSpawner : MonoBehaviour
{
	public List<GameObject> ActiveKits
	{
		get
		{
			return this.activeKits;
		}
		private set
		{
			this.activeKits = value;
		}
	}

	[Header("Kit Parent")]
	[SerializeField]
	protected Transform kitParent;

	protected Dictionary<string, RecycleStack> recycleStacks = new Dictionary<string, RecycleStack>();

	protected List<GameObject> activeKits = new List<GameObject>();

	public void ClearAllKits()
	{
		for (int i = this.activeKits.Count - 1; i > -1; i--)
		{
			UnityEngine.Object.Destroy(this.activeKits[i]);
		}
		this.activeKits.Clear();
	}

	protected virtual void PopKit(int _index = 0)
	{
		GameObject kit = this.activeKits[_index];
		// A stack must be registered under the kit's exact name, or this dictionary lookup throws.
		this.recycleStacks[kit.name].Recycle(kit);
		this.activeKits.Remove(kit);
	}

	protected void Update()
	{
		if (GameManager.IsCurrentGameState(GameState.InGame))
		{
			this.CheckForNewKit();
		}
	}

	public abstract void SpawnInitialKits();

	protected abstract void CheckForNewKit();

	protected abstract GameObject SpawnKit(GameObject _kitToSpawn, bool _overridePosition = false);
}
