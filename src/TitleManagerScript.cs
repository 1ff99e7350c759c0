using UnityEngine;

/// <summary>
/// The title scene's script. Only the tables that the stages read are part of this project.
/// </summary>
public class TitleManagerScript : MonoBehaviour {
	public static int kMaxBuilding = 3;
	// Stage count of each building, indexed by building - 1.
	public static int[] kMaxBuildingLevel = { 5, 5, 5 };
	// First success, first failure, first time-out, building 1 cleared, building 2 cleared.
	public static string[] kArchievements = {
		"YOUR_FIRST_SUCCESS_ACHIEVEMENT_ID",
		"YOUR_FIRST_FAILURE_ACHIEVEMENT_ID",
		"YOUR_FIRST_TIME_OUT_ACHIEVEMENT_ID",
		"YOUR_BUILDING_1_CLEARED_ACHIEVEMENT_ID",
		"YOUR_BUILDING_2_CLEARED_ACHIEVEMENT_ID",
	};
	// One leaderboard per stage, indexed by stage - 1.
	public static string[] kLeaderboardBuilding1 = { "YOUR_LEADERBOARD_1_1_ID", "YOUR_LEADERBOARD_1_2_ID", "YOUR_LEADERBOARD_1_3_ID", "YOUR_LEADERBOARD_1_4_ID", "YOUR_LEADERBOARD_1_5_ID" };
	public static string[] kLeaderboardBuilding2 = { "YOUR_LEADERBOARD_2_1_ID", "YOUR_LEADERBOARD_2_2_ID", "YOUR_LEADERBOARD_2_3_ID", "YOUR_LEADERBOARD_2_4_ID", "YOUR_LEADERBOARD_2_5_ID" };
	public static string[] kLeaderboardBuilding3 = { "YOUR_LEADERBOARD_3_1_ID", "YOUR_LEADERBOARD_3_2_ID", "YOUR_LEADERBOARD_3_3_ID", "YOUR_LEADERBOARD_3_4_ID", "YOUR_LEADERBOARD_3_5_ID" };
}
