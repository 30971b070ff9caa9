using UnityEngine;
using System.Collections.Generic;
using System;

public class PTProbability
{
	//takes a set of floats as the weights. Returns the chosen index of the set.
	public static int Random(float [] weights) {
		
		List<KeyValuePair<int,float>> list = new List<KeyValuePair<int, float>>();

		for (int i = 0; i < weights.Length; i++) 
		{
			KeyValuePair<int,float> o = new KeyValuePair<int, float>(i, weights[i]);
			list.Add (o);
		}
		return Random (list);
	}
	
	static Comparison<KeyValuePair<int, float> > adj = (KeyValuePair<int, float> i1, KeyValuePair<int, float> i2 ) => { return i1.Value.CompareTo(i2.Value); };  

	//takes a list of pairs of <index, weight>. Returns the chosen "index" of the set
	public static int Random(List<KeyValuePair<int,float>> items) 
	{
		// Sorts the caller's list in place, ascending by weight.
		items.Sort(adj); 

		//get total weights
		float total = 0;
		foreach (var item in items) {total += item.Value;}

		//get a random value to see what we pick out of the probability
		const  float epsilon = 0.00000000000001f; //very small value to avoid the edge case of never getting the last item
		// Range excludes the exact ends so rand stays strictly below the final running total.
		float rand = UnityEngine.Random.Range(epsilon, total - epsilon);
		
		float probTotal = 0;
		for (int i = 0; i < items.Count; i++) 
		{
			probTotal += items[i].Value;
			if(rand < probTotal)
			{
				return items[i].Key;
			}
		}
		
		// Reached only when no item's running total exceeds rand, e.g. an empty list or all-zero
		// weights.
		return -1; //error encountered
	}
	
	
}
