// Stand-in for the Norronor portal's highscore service: the scores are kept in a local text file and listed on stdout.
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class NorronorAPIManager : MonoBehaviour
{
	public static string FilePath = "highscores.txt";
	
	private const int TableLength = 10;
	
	public class HighscoreData
	{
		public HighscoreData(int _score, string _name)
		{
		}
	}
	
	void ShowHighscores(HighscoreData data)
	{
		List<int> scores = LoadScores();
		
		Console.WriteLine("HIGHSCORES");
		if(scores.Count == 0)
			Console.WriteLine("  (none yet)");
		for(int i = 0; i < scores.Count && i < TableLength; i++)
			Console.WriteLine("  " + (i + 1) + ". " + scores[i]);
	}
	
	void SaveHighscore(int score)
	{
		File.AppendAllText(FilePath, score + Environment.NewLine);
		Console.WriteLine("HIGHSCORE SAVED " + score);
		
		GameObject.FindGameObjectWithTag("Interface").SendMessage("ShowContinueButtons");
	}
	
	private List<int> LoadScores()
	{
		List<int> scores = new List<int>();
		if(File.Exists(FilePath))
		{
			foreach(string line in File.ReadAllLines(FilePath))
			{
				int score;
				if(int.TryParse(line.Trim(), out score))
					scores.Add(score);
			}
		}
		scores.Sort();
		scores.Reverse();
		return scores;
	}
}
