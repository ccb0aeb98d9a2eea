/*
 * Collects event scores and reports their mean; IsValid rejects an empty list or a mean
 * approximately zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreKeeper 
{
	private List<float> eventScores = new List<float>();
	
	public void AddEvent(float score)
	{
		eventScores.Add(score);
	}
	
	/// <summary>
	/// A times of zero or less adds nothing.
	/// </summary>
	public void AddEvent(float score, int times)
	{
		for (int i = 0; i < times; i++) 
		{
			eventScores.Add(score);
		}
	}
	
	public float GetAverage()
	{
		float t = 0;
		for (int i = 0; i < eventScores.Count; i++) 
		{
			t += eventScores[i];
		}
		// An empty list gives 0/0, which is NaN for floats.
		return t / eventScores.Count;
	}
	
	public bool IsValid()
	{
		float average = GetAverage();
		// Scores averaging about 0 count as invalid, as does an empty list.
		return eventScores.Count > 0 && !Mathf.Approximately(0, average);
	}
}
