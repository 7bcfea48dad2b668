/*
 * On the first Show(true) of a game, records the win in the settings data and calls Win with the
 * current mode's bonus time, saved fields, texts and social ids. It then pauses the level, brings
 * the panel in and starts the medal sounds, the win light and the camera zoom. Win writes the
 * mode's own saved fields by reference, so one method serves all seven modes. It also sets
 * altarsBonus and timeBonus, which PlayMedalSounds reads afterward. Both buttons hide the panel
 * and hand control back to LevelLogic.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Base;

namespace Game
{
	/// <summary>
	/// Ends a won game: scores it against the mode's own bonus time, records the mode's completion,
	/// best score and medals, reports achievements, leaderboard and analytics, and offers Continue
	/// (the next mode) and Retry.
	/// </summary>
	public class VictoryPanelLogic : BaseMonoBehaviour
	{
		public Text messageText;
		public Text altarsBonusText;
		public Text scoreText;

		/// <summary>
		/// Set by Win and read later by PlayMedalSounds, so Win must run before that coroutine
		/// starts.
		/// </summary>
		private bool altarsBonus;
		private bool timeBonus;

		public void Show(bool show)
		{
			// gameStarted is cleared first, so repeated Show(true) calls record a win only once.
			if (show && LevelLogic.instance.gameStarted) {
				LevelLogic.instance.gameStarted = false;

				SaveData.ClearSavedGame();

				// The gamesWon increment reaches disk only through the SaveSettingsData call
				// inside Win. If the mode matches no case, nothing is saved, and the texts keep
				// their last values.
				SettingsData data = SaveData.GetSettingsData();
				data.gamesWon++;

				ConfigLevel config = LevelLogic.instance.config;
				switch (LevelLogic.instance.gameMode) {
				case GameMode.EASY:
					Win(data, config.bonus_timeEasy, ref data.easyCompleted, ref data.easyBestScore, ref data.easyBonus1, ref data.easyBonus2, TextLogic.instance.VictoryMessage_Classic_Easy,
						SocialManager.AchievementsName.Easy_Complete, SocialManager.AchievementsName.Easy_Altars, SocialManager.AchievementsName.Easy_Time, SocialManager.LeaderBoardsName.Easy);
					break;
				case GameMode.NORMAL:
					Win(data, config.bonus_timeNormal, ref data.normalCompleted, ref data.normalBestScore, ref data.normalBonus1, ref data.normalBonus2, TextLogic.instance.VictoryMessage_Classic_Normal,
						SocialManager.AchievementsName.Normal_Complete, SocialManager.AchievementsName.Normal_Altars, SocialManager.AchievementsName.Normal_Time, SocialManager.LeaderBoardsName.Normal);
					break;
				case GameMode.HARD:
					Win(data, config.bonus_timeHard, ref data.hardCompleted, ref data.hardBestScore, ref data.hardBonus1, ref data.hardBonus2, TextLogic.instance.VictoryMessage_Classic_Hard,
						SocialManager.AchievementsName.Hard_Complete, SocialManager.AchievementsName.Hard_Altars, SocialManager.AchievementsName.Hard_Time, SocialManager.LeaderBoardsName.Hard);
					break;
				case GameMode.DEFEND_NORMAL:
					Win(data, config.bonus_timeDefendNormal, ref data.normalDefendCompleted, ref data.normalDefendBestScore, ref data.normalDefendBonus1, ref data.normalDefendBonus2, TextLogic.instance.VictoryMessage_Defend_Normal,
						SocialManager.AchievementsName.Invasion_NormalComplete, SocialManager.AchievementsName.Invasion_NormalAltars, SocialManager.AchievementsName.Invasion_NormalTime, SocialManager.LeaderBoardsName.Invasion_Normal);
					break;
				case GameMode.DEFEND_HARD:
					Win(data, config.bonus_timeDefendHard, ref data.hardDefendCompleted, ref data.hardDefendBestScore, ref data.hardDefendBonus1, ref data.hardDefendBonus2, TextLogic.instance.VictoryMessage_Defend_Hard,
						SocialManager.AchievementsName.Invasion_HardComplete, SocialManager.AchievementsName.Invasion_HardAltars, SocialManager.AchievementsName.Invasion_HardTime, SocialManager.LeaderBoardsName.Invasion_Hard);
					break;
				case GameMode.ATTACK_NORMAL:
					Win(data, config.bonus_timeAttackNormal, ref data.normalAttackCompleted, ref data.normalAttackBestScore, ref data.normalAttackBonus1, ref data.normalAttackBonus2, TextLogic.instance.VictoryMessage_Attack_Normal,
						SocialManager.AchievementsName.Counterattack_NormalComplete, SocialManager.AchievementsName.Counterattack_NormalAltars, SocialManager.AchievementsName.Counterattack_NormalTime, SocialManager.LeaderBoardsName.Counterattack_Normal);
					break;
				case GameMode.ATTACK_HARD:
					Win(data, config.bonus_timeAttackHard, ref data.hardAttackCompleted, ref data.hardAttackBestScore, ref data.hardAttackBonus1, ref data.hardAttackBonus2, TextLogic.instance.VictoryMessage_Attack_Hard,
						SocialManager.AchievementsName.Counterattack_HardComplete, SocialManager.AchievementsName.Counterattack_HardAltars, SocialManager.AchievementsName.Counterattack_HardTime, SocialManager.LeaderBoardsName.Counterattack_Hard);
					break;
				}

				LevelLogic.instance.Pause(true, false);
				TransitionIn();
				UILogic.instance.PlaySound("win");
				// This is started after the switch, so it sees the medal flags of this game.
				StartCoroutine("PlayMedalSounds");
				ParticleLogic.instance.GetWinLight(TileLogic.instance.sageTile.transform, TileLogic.instance.sageTile.order + 2);
				UILogic.instance.CenterCamera(false);
				UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax, UILogic.instance.config.interactiveSpeedZoom);
			} else {
				// Showing false only runs the transition and undoes nothing that a win recorded.
				TransitionOut();
			}
		}

		/// <summary>
		/// Score = baseScore + bonusPerSecond for each whole second left of the mode's bonus time
		/// + bonusPerAltar for each altar kept (in attack games, where the altars are dark, each one
		/// destroyed) - penaltyPerStructureLost for each structure lost, never below 0. The altars
		/// medal needs all four; the time medal a win within the bonus time. Medals, once earned, stay.
		/// </summary>
		private void Win(SettingsData data, int bonusTime, ref bool completed, ref int bestScore, ref bool bonus1, ref bool bonus2, TextTranslation message,
			SocialManager.AchievementsName completeAchievement, SocialManager.AchievementsName altarsAchievement, SocialManager.AchievementsName timeAchievement, SocialManager.LeaderBoardsName leaderBoard)
		{
			ConfigLevel config = LevelLogic.instance.config;
			bool attack = LevelLogic.instance.IsAttackGame();
			// A fresh ConstructedStructures gives the full altar count to compare against.
			int allAltars = new ConstructedStructures().altars;
			// In an attack game with four altars of which one still stands, altars = 4 - 1 = 3.
			int altars = attack ? allAltars - LevelLogic.instance.constructed.altars : LevelLogic.instance.constructed.altars;
			float gameTime = LevelLogic.instance.gameTime;

			// Worked example with baseScore 1000, bonusPerSecond 10, bonusTime 300, gameTime
			// 250.7, bonusPerAltar 100, 3 altars, penalty 50 and 2 structures lost: 1000 +
			// 10*(300-250) + 300 - 100 = 1700. If the game runs past the bonus time, the time term
			// is 0 rather than negative.
			int score = Mathf.Max(0, config.baseScore
				+ config.bonusPerSecond * Mathf.Max(0, bonusTime - Mathf.FloorToInt(gameTime))
				+ config.bonusPerAltar * altars
				- config.penaltyPerStructureLost * LevelLogic.instance.endStats.structuresLosts);
			altarsBonus = altars >= allAltars;
			// The unfloored time is compared here. At 299.9 s the medal is earned and the score
			// gets 1 second of bonus. At 300.4 s there is no medal and no bonus.
			timeBonus = gameTime <= bonusTime;

			// This is read before completed is set, so it is true only on the mode's first win.
			bool firstWin = !completed;
			completed = true;
			// Through ref, these four lines write directly into data's fields, which
			// SaveSettingsData stores below.
			bestScore = Mathf.Max(bestScore, score);
			bonus1 = bonus1 || altarsBonus;
			bonus2 = bonus2 || timeBonus;

			// The main menu animates these unlocks the next time it shows the game modes.
			if (firstWin) {
				if (LevelLogic.instance.IsEasyDifficulty())
					LevelLogic.instance.unlockWarriorMode = true;
				if (LevelLogic.instance.IsNormalDifficulty())
					LevelLogic.instance.unlockSageMode = true;
				if (LevelLogic.instance.gameMode == GameMode.NORMAL)
					LevelLogic.instance.unlockDefenseMode = true;
				if (LevelLogic.instance.gameMode == GameMode.DEFEND_NORMAL)
					LevelLogic.instance.unlockAttackMode = true;
			}

			SaveData.SaveSettingsData(data);

			// The completion achievement is reported on every win, not only the first.
			SocialManager.instance.CompleteAchievement(completeAchievement);
			if (altarsBonus)
				SocialManager.instance.CompleteAchievement(altarsAchievement);
			if (timeBonus)
				SocialManager.instance.CompleteAchievement(timeAchievement);
			// Every win's score is submitted, not only a new best.
			SocialManager.instance.AddToLeaderBoard(leaderBoard, score);

			AnalyticsManager.WinGame(score, firstWin);

			messageText.text = message.GetText();
			// The text is Protected when altarsBonus and attack differ. A classic or defend game
			// with every altar kept is Protected, and an attack game with every altar destroyed is
			// Destroyed. Without the medal, the choice flips: Destroyed outside attack games and
			// Protected in them.
			altarsBonusText.text = (altarsBonus != attack ? TextLogic.instance.VictoryScreen_AltarsBonus_Protected : TextLogic.instance.VictoryScreen_AltarsBonus_Destroyed).GetText();
			// The score number is appended directly after the translated Score caption.
			scoreText.text = TextLogic.instance.Score.GetText() + score;
		}

		/// <summary>
		/// One sound per medal of this game: completion, then the altars and time medals if earned.
		/// </summary>
		private IEnumerator PlayMedalSounds()
		{
			// With both medals, the three sounds come after waits of 1, 0.5 and 0.5 seconds.
			yield return BaseQuick.WaitTime(1f);
			UILogic.instance.PlaySound("achievement1");
			if (altarsBonus) {
				yield return BaseQuick.WaitTime(0.5f);
				UILogic.instance.PlaySound("achievement2");
			}
			if (timeBonus) {
				yield return BaseQuick.WaitTime(0.5f);
				UILogic.instance.PlaySound("achievement3");
			}
		}

		public void ContinueButton()
		{
			InputManager.instance.uiClicked = true;
			UILogic.instance.PlaySound("click");
			// The panel hides first. skipFirstMenu, firstGame and the next mode are all set before
			// WaitInit is called.
			Show(false);
			LevelLogic.instance.skipFirstMenu = true;
			LevelLogic.instance.firstGame = true;
			LevelLogic.instance.SetNextGameMode();
			LevelLogic.instance.WaitInit(false);
		}

		public void RetryButton()
		{
			Show(false);
			LevelLogic.instance.WaitRestart();
		}
	}
}
