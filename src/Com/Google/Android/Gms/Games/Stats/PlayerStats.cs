/*
 * Read-only view of one player's statistics: session length, counts and percentiles, days since
 * last play, churn and spend probabilities, and a projected 28-day spend.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats{
	public interface PlayerStats{
	  float getAverageSessionLength();
	
	  float getChurnProbability();
	
	  int getDaysSinceLastPlayed();
	
	  int getNumberOfPurchases();
	
	  int getNumberOfSessions();
	
	  float getSessionPercentile();
	
	  float getSpendPercentile();
	
	  float getSpendProbability();
	
	  float getHighSpenderProbability();
	
	  float getTotalSpendNext28Days();
	}
}
