/*
 * Unity asset storing a list of pairs, each linking a mode name to a word count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class LessonsWordsNumConfig : ScriptableObject 
{
	
	/// <summary>
	/// Serializable lets Unity save these entries inside the asset.
	/// </summary>
	[Serializable]
	public struct IntmodeWordsNum
	{
		public string IntModeName;
		public int  WordsNum;
		
		public IntmodeWordsNum(string intModeName,int wordsNum)
		{
			IntModeName = intModeName;
			WordsNum = wordsNum;
		}
	}
	
	 /// <summary>
	 /// Plain list, not a dictionary, so duplicate mode names can coexist.
	 /// </summary>
	 public List<IntmodeWordsNum> maxWordsNum;  
}
