/*
 * Keeps parallel lists of items and percentage weights, with count as the number of live entries.
 * It picks an index by subtracting weights in order from a random roll between 0 and 100. A
 * forcedOption of zero or more is returned in place of a roll unless the caller ignores it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ProbabilitySet<T>
{
	// Public Attributes
	public int count;
	public float overflow;
	public List<T> objects = new List<T>();
	[Delayed]
	public List<float> weightings = new List<float>();
	public int forcedOption = -1;

	// Constructors

	public ProbabilitySet(T _startItem)
	{
		count = 1;
		objects.Add(_startItem);
		weightings.Add(100);
	}

	// Public Inherited Functions

	public void Add(T newObject)
	{
		this.count++;
		this.objects.Add(newObject);
		// New entries start at weight 0 and are never picked until weights change; both lists are
		// then trimmed to count.
		this.weightings.Add(0f);

		while (this.objects.Count > this.count)
		{
			this.objects.RemoveAt(this.objects.Count - 1);
		}

		while (this.weightings.Count > this.count)
		{
			this.weightings.RemoveAt(this.weightings.Count - 1);
		}
	}

	public void Remove()
	{
		if (this.count > 0)
		{
			this.count--;
			this.objects.RemoveAt(this.count);
			this.weightings[0] += this.weightings[this.count];
			this.weightings.RemoveAt(this.count);
		}
	}

	public void RemoveAt(int i)
	{
		if (count > 0 && count >= i - 1)
		{
			this.count--;
			this.objects.RemoveAt(i);
			this.weightings.RemoveAt(i);

			ValidateWeightings();
		}
	}

	public void ValidateWeightings()
	{
		float balance = 100;
		float sum = 0;

		// Example: weights 20 and 30 leave a balance of 50, and each gains its share of it (20/50
		// and 30/50 of 50), giving 40 and 60. If the weights sum to zero, the balance is split
		// equally.
		for (int i = 0; i < this.count; i++)
		{
			balance -= this.weightings[i];
			sum += this.weightings[i];
		}

		for (int i = 0; i < this.count; i++)
		{
			float adjustedWeight = sum > 0 ? this.weightings[i] / sum : 1f / this.count;
			adjustedWeight = balance * adjustedWeight;

			this.weightings[i] += adjustedWeight;
		}
	}

	public void EvenlyDistribute()
	{
		float newValue = 100f / this.count;

		for (int i = 0; i < this.count; i++)
		{
			this.weightings[i] = newValue;
		}
	}

	public int GetRandom(bool ignoreForcedOption = false)
	{
		if (!ignoreForcedOption)
		{
			if (this.forcedOption >= 0)
			{
				return this.forcedOption;
			}
		}


		float randomValue = Random.Range(0f, 100f);

		for (int i = 0; i < this.count; i++)
		{
			// Example: with weights 40 and 60, a roll of 55 goes to 15, then to -45, and returns
			// 1.
			randomValue -= this.weightings[i];

			if (randomValue < 0)
			{
				return i;
			}
		}

		return 0;
	}

	public T GetRandom(out int index, bool ignoreForcedOption = false)
	{
		if (!ignoreForcedOption)
		{
			index = this.forcedOption;
			if (this.forcedOption >= 0)
			{
				return this.objects[this.forcedOption];
			}
		}

		float randomValue = Random.Range(0f, 100f);

		for (int i = 0; i < this.count; i++)
		{
			randomValue -= this.weightings[i];
			if (randomValue < 0)
			{
				index = i;
				return this.objects[i];
			}
		}
		// Reached when the weights never exceed the roll, including a roll of exactly 100 against
		// weights totalling 100.
		index = -1;
		return this.objects[0];
	}

	public T GetRandom(out int index, bool ignoreForcedOption = false, params int[] indicesToIgnore)
	{
		if (!ignoreForcedOption)
		{
			index = this.forcedOption;
			if (this.forcedOption >= 0)
			{
				return this.objects[this.forcedOption];
			}
		}

		// The roll range shrinks by the ignored weights. Example: with weights 50, 30 and 20 and
		// index 0 ignored, the roll falls between 0 and 50, and a roll of 40 leaves 10 after index
		// 1 and -10 at index 2, returning 2.
		float removedWeightings = 100;
		for (int i = 0, iLen = indicesToIgnore.Length; i < iLen; i++)
		{
			removedWeightings -= this.weightings[indicesToIgnore[i]];
		}

		float randomValue = Random.Range(0f, removedWeightings);

		for (int i = 0; i < this.count; i++)
		{
			if (System.Array.IndexOf(indicesToIgnore, i) != -1)
			{
				continue;
			}

			randomValue -= this.weightings[i];
			if (randomValue < 0)
			{
				index = i;
				return this.objects[i];
			}
		}
		index = -1;
		return this.objects[0];
	}
}
