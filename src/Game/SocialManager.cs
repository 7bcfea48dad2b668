/*
 * Sends achievement unlocks and leaderboard scores to the platform's social service. Google Play
 * Games is set up on Android, Unity's Social API is used on iOS, and Steamworks is used on desktop
 * players. Activate fills two maps that turn the game's enum values into platform-specific ID
 * strings, and every report looks its ID up there. Non-PC builds go straight through Social once
 * the local user is authenticated. On PC, InitSteam registers the Steam callbacks, creates the
 * score queue and then activates. After that, achievements are set locally and flagged for
 * storing, scores are queued, and Update drives the stats request, the store and the leaderboard
 * uploads one at a time.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using UnityEngine.UI;
using Steamworks;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Game
{
    public class SocialManager : Base.BaseSingleton<SocialManager>
    {
        /// <summary>
        /// Keys for the achievement map. There are three achievements (Complete, Altars, Time) for
        /// each of the seven modes and difficulties, making 21 values that start at 0.
        /// </summary>
        public enum AchievementsName
        {
            Easy_Complete=0,
            Easy_Altars,
            Easy_Time,
            Normal_Complete,
            Normal_Altars,
            Normal_Time,
            Hard_Complete,
            Hard_Altars,
            Hard_Time,
            Invasion_NormalComplete,
            Invasion_NormalAltars,
            Invasion_NormalTime,
            Invasion_HardComplete,
            Invasion_HardAltars,
            Invasion_HardTime,
            Counterattack_NormalComplete,
            Counterattack_NormalAltars,
            Counterattack_NormalTime,
            Counterattack_HardComplete,
            Counterattack_HardAltars,
            Counterattack_HardTime,
        }

        /// <summary>
        /// Keys for the leaderboard map, one per mode and difficulty (seven in all), in the same
        /// order as the achievement groups.
        /// </summary>
        public enum LeaderBoardsName
        {
            Easy = 0,
            Normal,
            Hard,
            Invasion_Normal,
            Invasion_Hard,
            Counterattack_Normal,
            Counterattack_Hard
        }

        /// <summary>
        /// One pending Steam score upload. It waits in leaderboardQueue until Steam confirms the
        /// upload.
        /// </summary>
        private class LeaderBoardUnit
        {
            public LeaderBoardsName leaderboard;
            public int score;

            public LeaderBoardUnit(LeaderBoardsName l, int s)
            {
                leaderboard = l;
                score = s;
            }
        }

        /// <summary>
        /// Becomes true once the ID maps are filled and the platform service is usable. On PC it
        /// stays false while Steam is disabled or not initialized, so the reporting methods do
        /// nothing.
        /// </summary>
        bool activated = false;

        /// <summary>
        /// Filled by Activate with the platform's own ID strings. A lookup before that throws
        /// KeyNotFoundException, which is why the callers check activation or authentication first.
        /// </summary>
        private Dictionary<AchievementsName, string> achievementsList = new Dictionary<AchievementsName, string>();
        private Dictionary<LeaderBoardsName, string> leaderBoardsList = new Dictionary<LeaderBoardsName, string>();
        
        /// <summary>
        /// Set from the Steam app ID in InitSteam. Each stats callback compares against it and
        /// ignores results that belong to another game ID.
        /// </summary>
        private CGameID gameId;
        /// <summary>
        /// Update keeps retrying RequestCurrentStats until it returns true.
        /// </summary>
        private bool requestedStats;
        /// <summary>
        /// Set only by a successful stats-received callback. StoreStats is never attempted before
        /// this is true.
        /// </summary>
        private bool statsValid;
        /// <summary>
        /// Raised by CompleteAchievement and cleared only once StoreStats reports success, so a
        /// failed store is retried on the next frame.
        /// </summary>
        private bool storeStats;
        protected Callback<UserStatsReceived_t> userStatsReceived;
        protected Callback<UserStatsStored_t> userStatsStored;
        protected Callback<UserAchievementStored_t> userAchievementStored;
        private CallResult<LeaderboardFindResult_t> leaderboardFindResult;
        private CallResult<LeaderboardScoreUploaded_t> leaderboardScoreUploaded;
        private SteamLeaderboard_t currentLeaderboardHandle;
        /// <summary>
        /// True while one leaderboard find-and-upload round trip is in flight. This keeps Update
        /// from starting a second request for the same queue head.
        /// </summary>
        private bool uploadingScore;
        /// <summary>
        /// FIFO of scores waiting for Steam. Only the head entry is ever being uploaded, and it is
        /// removed only after a confirmed upload. The list is created in InitSteam.
        /// </summary>
        private List<LeaderBoardUnit> leaderboardQueue;

        /// <summary>
        /// Fills the ID maps and starts the platform service the first time it succeeds. Exceptions
        /// are caught and logged, which leaves activated unchanged so a later call can try again.
        /// </summary>
        private void Activate()
        {
            try
            {
                if(!activated)
                {
                    #region android
                    // Android maps the enums to Play Games resource IDs. It also initializes and
                    // activates PlayGamesPlatform, so the later Social calls are served by Play
                    // Games.
                    if(Application.platform == RuntimePlatform.Android)
                    {
                        achievementsList.Add(AchievementsName.Easy_Complete, "ACHIEVEMENT_ID_EASY_COMPLETE");
                        achievementsList.Add(AchievementsName.Easy_Altars, "ACHIEVEMENT_ID_EASY_ALTARS");
                        achievementsList.Add(AchievementsName.Easy_Time, "ACHIEVEMENT_ID_EASY_TIME");
                        achievementsList.Add(AchievementsName.Normal_Complete, "ACHIEVEMENT_ID_NORMAL_COMPLETE");
                        achievementsList.Add(AchievementsName.Normal_Altars, "ACHIEVEMENT_ID_NORMAL_ALTARS");
                        achievementsList.Add(AchievementsName.Normal_Time, "ACHIEVEMENT_ID_NORMAL_TIME");
                        achievementsList.Add(AchievementsName.Hard_Complete, "ACHIEVEMENT_ID_HARD_COMPLETE");
                        achievementsList.Add(AchievementsName.Hard_Altars, "ACHIEVEMENT_ID_HARD_ALTARS");
                        achievementsList.Add(AchievementsName.Hard_Time, "ACHIEVEMENT_ID_HARD_TIME");

                        achievementsList.Add(AchievementsName.Invasion_NormalComplete, "ACHIEVEMENT_ID_INVASION_NORMAL_COMPLETE");
                        achievementsList.Add(AchievementsName.Invasion_NormalAltars, "ACHIEVEMENT_ID_INVASION_NORMAL_ALTARS");
                        achievementsList.Add(AchievementsName.Invasion_NormalTime, "ACHIEVEMENT_ID_INVASION_NORMAL_TIME");

                        achievementsList.Add(AchievementsName.Invasion_HardComplete, "ACHIEVEMENT_ID_INVASION_HARD_COMPLETE");
                        achievementsList.Add(AchievementsName.Invasion_HardAltars, "ACHIEVEMENT_ID_INVASION_HARD_ALTARS");
                        achievementsList.Add(AchievementsName.Invasion_HardTime, "ACHIEVEMENT_ID_INVASION_HARD_TIME");

                        achievementsList.Add(AchievementsName.Counterattack_NormalComplete, "ACHIEVEMENT_ID_COUNTERATTACK_NORMAL_COMPLETE");
                        achievementsList.Add(AchievementsName.Counterattack_NormalAltars, "ACHIEVEMENT_ID_COUNTERATTACK_NORMAL_ALTARS");
                        achievementsList.Add(AchievementsName.Counterattack_NormalTime, "ACHIEVEMENT_ID_COUNTERATTACK_NORMAL_TIME");

                        achievementsList.Add(AchievementsName.Counterattack_HardComplete, "ACHIEVEMENT_ID_COUNTERATTACK_HARD_COMPLETE");
                        achievementsList.Add(AchievementsName.Counterattack_HardAltars, "ACHIEVEMENT_ID_COUNTERATTACK_HARD_ALTARS");
                        achievementsList.Add(AchievementsName.Counterattack_HardTime, "ACHIEVEMENT_ID_COUNTERATTACK_HARD_TIME");


                        leaderBoardsList.Add(LeaderBoardsName.Easy, "LEADERBOARD_ID_EASY");
                        leaderBoardsList.Add(LeaderBoardsName.Normal, "LEADERBOARD_ID_NORMAL");
                        leaderBoardsList.Add(LeaderBoardsName.Hard, "LEADERBOARD_ID_HARD");
                        leaderBoardsList.Add(LeaderBoardsName.Invasion_Normal, "LEADERBOARD_ID_INVASION_NORMAL");
                        leaderBoardsList.Add(LeaderBoardsName.Invasion_Hard, "LEADERBOARD_ID_INVASION_HARD");
                        leaderBoardsList.Add(LeaderBoardsName.Counterattack_Normal, "LEADERBOARD_ID_COUNTERATTACK_NORMAL");
                        leaderBoardsList.Add(LeaderBoardsName.Counterattack_Hard, "LEADERBOARD_ID_COUNTERATTACK_HARD");

                        //Mobile
                        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                            .Build();

                        PlayGamesPlatform.InitializeInstance(config);
                        PlayGamesPlatform.Activate();
                        activated = true;
                    }
                    #endregion
                    #region ios
                    else if(Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        // iOS needs no extra setup here; filling the maps is enough before
                        // activation.
                        achievementsList.Add(AchievementsName.Easy_Complete, "Apprentice_Complete");
                        achievementsList.Add(AchievementsName.Easy_Altars, "Apprentice_Altars");
                        achievementsList.Add(AchievementsName.Easy_Time, "Apprentice_Time");
                        achievementsList.Add(AchievementsName.Normal_Complete, "Warrior_Complete");
                        achievementsList.Add(AchievementsName.Normal_Altars, "Warrior_Altars");
                        achievementsList.Add(AchievementsName.Normal_Time, "Warrior_Time");
                        achievementsList.Add(AchievementsName.Hard_Complete, "Sage_Complete");
                        achievementsList.Add(AchievementsName.Hard_Altars, "Sage_Altars");
                        achievementsList.Add(AchievementsName.Hard_Time, "Sage_Time");

                        achievementsList.Add(AchievementsName.Invasion_NormalComplete, "Invasion_WarriorWin");
                        achievementsList.Add(AchievementsName.Invasion_NormalAltars, "Invasion_WarriorAltars");
                        achievementsList.Add(AchievementsName.Invasion_NormalTime, "Invasion_WarriorTime");

                        achievementsList.Add(AchievementsName.Invasion_HardComplete, "Invasion_SageWin");
                        achievementsList.Add(AchievementsName.Invasion_HardAltars, "Invasion_SageAltars");
                        achievementsList.Add(AchievementsName.Invasion_HardTime, "Invasion_SageTime");

                        achievementsList.Add(AchievementsName.Counterattack_NormalComplete, "Counterattack_WarriorWin");
                        achievementsList.Add(AchievementsName.Counterattack_NormalAltars, "Counterattack_WarriorAltars");
                        achievementsList.Add(AchievementsName.Counterattack_NormalTime, "Counterattack_WarriorTime");

                        achievementsList.Add(AchievementsName.Counterattack_HardComplete, "Counterattack_SageWin");
                        achievementsList.Add(AchievementsName.Counterattack_HardAltars, "Counterattack_SageAltars");
                        achievementsList.Add(AchievementsName.Counterattack_HardTime, "Counterattack_SageTime");


                        leaderBoardsList.Add(LeaderBoardsName.Easy, "Apprentice_LB");
                        leaderBoardsList.Add(LeaderBoardsName.Normal, "Warrior_LB");
                        leaderBoardsList.Add(LeaderBoardsName.Hard, "Sage_LB");
                        leaderBoardsList.Add(LeaderBoardsName.Invasion_Normal, "Invasion_Warrior");
                        leaderBoardsList.Add(LeaderBoardsName.Invasion_Hard, "Invasion_Sage");
                        leaderBoardsList.Add(LeaderBoardsName.Counterattack_Normal, "Counterattack_Warrior");
                        leaderBoardsList.Add(LeaderBoardsName.Counterattack_Hard, "Counterattack_Sage");

                        activated = true;
                    }
                    #endregion
                    #region pc
                    else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer)
                    {
                        // On PC activation can fail and be retried on a later call. This guard
                        // stops a retry from adding the same keys again, which would make
                        // Dictionary.Add throw.
                        if(achievementsList.Count == 0 && leaderBoardsList.Count == 0)
                        {
                            achievementsList.Add(AchievementsName.Easy_Complete, "ApprenticeWin");
                            achievementsList.Add(AchievementsName.Easy_Altars, "ApprenticeAltars");
                            achievementsList.Add(AchievementsName.Easy_Time, "ApprenticeTime");
                            achievementsList.Add(AchievementsName.Normal_Complete, "WarriorWin");
                            achievementsList.Add(AchievementsName.Normal_Altars, "WarriorAltars");
                            achievementsList.Add(AchievementsName.Normal_Time, "WarriorTime");
                            achievementsList.Add(AchievementsName.Hard_Complete, "SageWin");
                            achievementsList.Add(AchievementsName.Hard_Altars, "SageAltars");
                            achievementsList.Add(AchievementsName.Hard_Time, "SageTime");

                            achievementsList.Add(AchievementsName.Invasion_NormalComplete, "InvasionWarriorWin");
                            achievementsList.Add(AchievementsName.Invasion_NormalAltars, "InvasionWarriorAltars");
                            achievementsList.Add(AchievementsName.Invasion_NormalTime, "InvasionWarriorTime");

                            achievementsList.Add(AchievementsName.Invasion_HardComplete, "InvasionSageWin");
                            achievementsList.Add(AchievementsName.Invasion_HardAltars, "InvasionSageAltars");
                            achievementsList.Add(AchievementsName.Invasion_HardTime, "InvasionSageTime");

                            achievementsList.Add(AchievementsName.Counterattack_NormalComplete, "CounterattackWarriorWin");
                            achievementsList.Add(AchievementsName.Counterattack_NormalAltars, "CounterattackWarriorAltars");
                            achievementsList.Add(AchievementsName.Counterattack_NormalTime, "CounterattackWarriorTime");

                            achievementsList.Add(AchievementsName.Counterattack_HardComplete, "CounterattackSageWin");
                            achievementsList.Add(AchievementsName.Counterattack_HardAltars, "CounterattackSageAltars");
                            achievementsList.Add(AchievementsName.Counterattack_HardTime, "CounterattackSageTime");

                            leaderBoardsList.Add(LeaderBoardsName.Easy, "Apprentice");
                            leaderBoardsList.Add(LeaderBoardsName.Normal, "Warrior");
                            leaderBoardsList.Add(LeaderBoardsName.Hard, "Sage");
                            leaderBoardsList.Add(LeaderBoardsName.Invasion_Normal, "InvasionWarrior");
                            leaderBoardsList.Add(LeaderBoardsName.Invasion_Hard, "InvasionSage");
                            leaderBoardsList.Add(LeaderBoardsName.Counterattack_Normal, "CounterattackWarrior");
                            leaderBoardsList.Add(LeaderBoardsName.Counterattack_Hard, "CounterattackSage");
                        }

                        //Steam
                        activated = LevelLogic.instance.steamEnabled && SteamManager.Initialized;
                    }
                    #endregion
                }
            }
            catch(System.Exception e)
            {
                Debug.Log("Error activating socials");
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Activates first and does nothing more if that fails; in that case the callback is never
        /// invoked. On non-PC builds with no signed-in user it starts sign-in and calls the
        /// callback whatever the outcome, so callbacks must check authentication themselves.
        /// Otherwise the callback runs at once.
        /// </summary>
        public void Authenticate(System.Action callback = null)
        {
            Activate();
            if(activated)
            {
                if (!LevelLogic.instance.pc && !Social.localUser.authenticated)
                {
                    // authenticate user:
                    Social.localUser.Authenticate((bool success) => {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                else if(callback != null)
                {
                    callback();
                }
            }
        }
        
        /// <summary>
        /// Runs the Steam side each frame, only on PC and after activation. It requests stats until
        /// the request is accepted, stores pending achievements once stats are valid, and starts
        /// the next leaderboard upload when none is in flight.
        /// </summary>
        void Update()
        {
            if(LevelLogic.instance.pc)
            {
                if(activated)
                {
                    if (!requestedStats)
                    {
                        requestedStats = SteamUserStats.RequestCurrentStats();
                    }
                    if (statsValid && storeStats)
                    {
                        storeStats = !SteamUserStats.StoreStats();
                    }
                    // Starts the chain FindLeaderboard, then SteamOnLeaderboardFindResult, then
                    // UploadLeaderboardScore, then SteamOnLeaderboardScoreUploaded for the queue
                    // head. For example, with two queued scores the second is only looked up after
                    // the first is removed on success.
                    if (leaderboardQueue.Count > 0 && !uploadingScore)
                    {
                        SteamAPICall_t handle = SteamUserStats.FindLeaderboard(leaderBoardsList[leaderboardQueue[0].leaderboard]);
                        leaderboardFindResult.Set(handle);
                        uploadingScore = true;
                    }
                }
            }
        }

        #region achievements
        /// <summary>
        /// Only non-PC builds have an achievements UI here. The callback rechecks authentication,
        /// because Authenticate calls it even when sign-in failed.
        /// </summary>
        public void ShowAchievements()
        {
            if (!LevelLogic.instance.pc)
            {
                // Check if local user is authenticated:
                System.Action callback = () => {
                    if (Social.localUser.authenticated)
                    {
                        // Show achievements UI:
                        Social.ShowAchievementsUI();
                    }
                };
                if (!Social.localUser.authenticated)
                {
                    Authenticate(callback);
                }else
                {
                    callback();
                }             
            }
        }
        
        /// <summary>
        /// On PC the achievement is set in Steam's local copy, and Update pushes it to the server
        /// on a later frame through storeStats. On other builds it is reported as 100 percent
        /// progress, which unlocks it; the result is ignored.
        /// </summary>
        public void CompleteAchievement(AchievementsName name)
        {
            if(LevelLogic.instance.pc)
            {
                if(activated)
                {
                    SteamUserStats.SetAchievement(achievementsList[name]);
                    storeStats = true;
                }
            }
            else
            {
                if (Social.localUser.authenticated)
                {
                    // Unlock achievement:
                    Social.ReportProgress(achievementsList[name], 100.0, (bool success) => {});
                }
            }                       
        }
        #endregion

        #region leaderboards
        /// <summary>
        /// Same pattern as ShowAchievements: sign in if needed, then open the UI only if the user
        /// is actually authenticated.
        /// </summary>
        public void ShowLeaderBoards()
        {
            if (!LevelLogic.instance.pc)
            {
                // Check if local user is authenticated:
                System.Action callback = () => {
                    if (Social.localUser.authenticated)
                    {
                        Social.ShowLeaderboardUI();
                    }
                };
                if (!Social.localUser.authenticated)
                {
                    Authenticate(callback);
                }
                else
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// On PC the score is queued for Update to upload. On other builds it is sent immediately
        /// to the mapped leaderboard ID, and scores from users who are not signed in are dropped.
        /// </summary>
        public void AddToLeaderBoard(LeaderBoardsName name, int value)
        {
            if(LevelLogic.instance.pc)
            {
                if(activated)
                {
                    leaderboardQueue.Add(new LeaderBoardUnit(name, value));
                }
            }
            else
            {
                if (Social.localUser.authenticated)
                {
                    Social.ReportScore(value, leaderBoardsList[name], (bool success) => {});
                }
            }            
        }
        #endregion

        #region steam
        /// <summary>
        /// Must run before Steam reporting can work. It registers the stats, achievement and
        /// overlay callbacks and the two leaderboard call results, resets the progress flags and
        /// creates the queue, and only then activates so Update finds everything in place.
        /// </summary>
        public void InitSteam()
        {
            if (LevelLogic.instance.pc && LevelLogic.instance.steamEnabled && SteamManager.Initialized)
            {
                gameId = new CGameID(SteamUtils.GetAppID());
                userStatsReceived = Callback<UserStatsReceived_t>.Create(SteamOnUserStatsReceived);
                userStatsStored = Callback<UserStatsStored_t>.Create(SteamOnUserStatsStored);
                userAchievementStored = Callback<UserAchievementStored_t>.Create(SteamOnUserAchievementStored);
                m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(SteamOnGameOverlayActivated);

                leaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(SteamOnLeaderboardFindResult);
                leaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(SteamOnLeaderboardScoreUploaded);

                requestedStats = false;
                statsValid = false;
                uploadingScore = false;
                leaderboardQueue = new List<LeaderBoardUnit>();
                Activate();
            }
        }
        
        /// <summary>
        /// Marks stats as valid for this game once Steam delivers them with an OK result, which
        /// unblocks StoreStats in Update.
        /// </summary>
        private void SteamOnUserStatsReceived(UserStatsReceived_t callbackReceived)
        {
            if (!activated || (ulong)gameId != callbackReceived.m_nGameID)
            {
                return;
            }

            if (callbackReceived.m_eResult == EResult.k_EResultOK)
            {
                statsValid = true;
            }
        }

        /// <summary>
        /// Logs the store outcome. On InvalidParam it builds an OK stats-received result for this
        /// game ID and passes it to the received handler, which sets statsValid again.
        /// </summary>
        private void SteamOnUserStatsStored(UserStatsStored_t callbackReceived)
        {
            if (!activated || (ulong)gameId != callbackReceived.m_nGameID)
            {
                return;
            }

            if (callbackReceived.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("StoreStats - success");
            }
            else if (callbackReceived.m_eResult == EResult.k_EResultInvalidParam)
            {
                Debug.Log("StoreStats - some failed to validate");
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)gameId;
                SteamOnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + callbackReceived.m_eResult);
            }
        }

        /// <summary>
        /// Logging only. A max progress of 0 is logged as an unlock, and anything else is logged as
        /// progress current/max.
        /// </summary>
        private void SteamOnUserAchievementStored(UserAchievementStored_t callbackReceived)
        {
            if (!activated || (ulong)gameId != callbackReceived.m_nGameID)
            {
                return;
            }
            if (0 == callbackReceived.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + callbackReceived.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + callbackReceived.m_rgchAchievementName +
                    "' progress callback (" + callbackReceived.m_nCurProgress + "/" +
                    callbackReceived.m_nMaxProgress + ")");
            }
        }

        /// <summary>
        /// On a missing board or an IO failure it only clears uploadingScore, so the same queue
        /// head is looked up again on the next frame. Otherwise it uploads that head's score with
        /// KeepBest, so Steam keeps the player's better score, and sends no extra detail data.
        /// </summary>
        private void SteamOnLeaderboardFindResult(LeaderboardFindResult_t param, bool bIOFailure)
        {
            if(param.m_bLeaderboardFound == 0 || bIOFailure)
            {
                Debug.Log("Leaderboard could not be found");
                uploadingScore = false;
            }
            else
            {
                currentLeaderboardHandle = param.m_hSteamLeaderboard;
                SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(currentLeaderboardHandle, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, leaderboardQueue[0].score, null, 0);
                leaderboardScoreUploaded.Set(handle);
            }
        }

        /// <summary>
        /// Removes the queue head only on a confirmed upload. On failure the entry stays in place
        /// and is retried. Both paths clear uploadingScore so Update can continue.
        /// </summary>
        private void SteamOnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t param, bool bIOFailure)
        {
            if (param.m_bSuccess == 0 || bIOFailure)
            {
                Debug.Log("Score could not be uploaded to Steam leaderboard");
                uploadingScore = false;
            }
            else
            {
                leaderboardQueue.RemoveAt(0);
                uploadingScore = false;
            }
        }

        /// <summary>
        /// Kept as a field so the overlay callback registered in InitSteam stays referenced.
        /// </summary>
        protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
        /// <summary>
        /// When the Steam overlay opens during a started game that is not already paused, either by
        /// the pause panel or by StateManager, it pauses the level. Closing the overlay is only
        /// logged.
        /// </summary>
        private void SteamOnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            if (pCallback.m_bActive != 0)
            {
                // The Steam Overlay is open
                bool isPauseActive = UILogic.instance.canvas.pausePanel.gameObject.activeSelf || StateManager.instance.paused;
                if (LevelLogic.instance.gameStarted && !isPauseActive)
                {
                    LevelLogic.instance.Pause(true, true);
                }
            }
            else
            {
                Debug.Log("Steam Overlay has been closed");
            }
        }
        #endregion
    }
}
