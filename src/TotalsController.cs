/*
 * Builds the totals screen from saved progress: it sums high scores and counts gems across levels
 * 0 through maxLevelNumber, then shows wins, losses and the win rate. Gems are cumulative per
 * level, so 3 stars count one bronze, one silver and one gold. drop clears the saved data and
 * redraws.
 */
using UnityEngine;

public class TotalsController : MonoBehaviour {

	public TextMesh totalScore;
	public TextMesh totalGems;
	public TextMesh totalGemsGolden;
	public TextMesh totalGemsSilver;
	public TextMesh totalGemsBronze;
	public TextMesh totalWins;
	public TextMesh totalLosses;
	public TextMesh winLossPercent;
	// Use this for initialization
	void Start () {
		renew();
	}

	private void renew(){
		DataHolder holder = DataHolder.getInstance();
		int score = 0;
		int g_golden = 0;
		int g_silver = 0;
		int g_bronze = 0;
		int losses = holder.getTotalLosses();
		int wins = holder.getTotalWins();

		// The bound is inclusive, so maxLevelNumber itself is counted.
		for (int i = 0; i<=holder.maxLevelNumber; i++) {
			score +=holder.getHighscore(i);
			int stars = holder.getStars(i);
			// A star count outside 1–3 adds no gems.
			switch(stars){
				case 1: g_bronze++;
				break;
				case 2: g_bronze++;g_silver++;
				break;
				case 3: g_bronze++;g_silver++;g_golden++;
				break;
			}
		}
		totalScore.text = score.ToString();
		totalGems.text = (g_bronze+g_silver+g_golden).ToString();
		totalGemsBronze.text = g_bronze.ToString();
		totalGemsSilver.text = g_silver.ToString();
		totalGemsGolden.text = g_golden.ToString();
		totalWins.text = wins.ToString();
		totalLosses.text = losses.ToString();
		int playedlevels = wins + losses;
		// With no games played, "-" is shown instead of dividing by zero.
		if (playedlevels > 0) {
			// Rounded to one decimal: 2 wins and 1 loss give Round(666.67)/10 = 66.7 %.
			float formattedPercent = (Mathf.Round (10f * 100 * wins / playedlevels) / 10);
			winLossPercent.text = formattedPercent.ToString ("0.0") + " %";
		} else {
			winLossPercent.text = "-";
		}

	}

	public void drop(){
		DataHolder holder = DataHolder.getInstance ();
		holder.clear ();
		renew ();
	}

}
