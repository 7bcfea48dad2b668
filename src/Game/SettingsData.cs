/*
 * Serializable player settings and progress. It holds the language, sound and interface choices
 * and the games started, won and lost. Each difficulty and mode has a completion flag, a best
 * score and two bonus flags. A new instance counts as a first play, with the mobile interface on
 * and sound not muted.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class SettingsData
    {
        public TextLanguage language;
        public bool firstPlay = true;
        public bool muteSounds;
        public bool mobileInterface = true;
        public bool easyCompleted;
        public int easyBestScore;
        public bool easyBonus1;
        public bool easyBonus2;
        public bool normalCompleted;
        public int normalBestScore;
        public bool normalBonus1;
        public bool normalBonus2;
        public bool hardCompleted;
        public int hardBestScore;
        public bool hardBonus1;
        public bool hardBonus2;
        public int gamesStarted;
        public int gamesWon;
        public int gamesLost;
        /// <summary>
        /// Defend and attack entries exist only for normal and hard. The unprefixed set also has an
        /// easy entry.
        /// </summary>
        public bool normalDefendCompleted;
        public int normalDefendBestScore;
        public bool normalDefendBonus1;
        public bool normalDefendBonus2;

        public bool hardDefendCompleted;
        public int hardDefendBestScore;
        public bool hardDefendBonus1;
        public bool hardDefendBonus2;

        public bool normalAttackCompleted;
        public int normalAttackBestScore;
        public bool normalAttackBonus1;
        public bool normalAttackBonus2;

        public bool hardAttackCompleted;
        public int hardAttackBestScore;
        public bool hardAttackBonus1;
        public bool hardAttackBonus2;
    }
}
