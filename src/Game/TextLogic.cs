/*
 * Holds the current language and translation assets for structure panels, game-mode objectives,
 * controls, pause and settings text, tutorials, victory messages and the score label. Awake
 * publishes the component as the static instance and then applies the configured language, which
 * asks every TextLabel found in the scene to update its text. TextTranslation.GetText reads
 * currentLanguage through that static instance and falls back to English while no instance exists.
 * Switching language means calling ChangeLanguage, which stores the new value before any label
 * refreshes.
 */
using UnityEngine;

namespace Game
{
    public class TextLogic : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, and each Awake overwrites it, so TextTranslation reads whichever component
        /// woke most recently.
        /// </summary>
        public static TextLogic instance = null;

        /// <summary>
        /// Serialized, so the inspector value is the starting language that Init applies on Awake.
        /// </summary>
        public TextLanguage currentLanguage;

        /// <summary>
        /// Each field references a TextTranslation asset. This class only stores them, and code
        /// that needs a string calls GetText on the asset.
        /// </summary>
        [Header("Translations")]
        public TextTranslation DescriptionPanel_Title_Barracks;
        public TextTranslation DescriptionPanel_Title_Nutrients_Extractor;
        public TextTranslation DescriptionPanel_Title_Protector;
        public TextTranslation DescriptionPanel_Title_Seeder;
        public TextTranslation DescriptionPanel_Title_Water_Extractor;
        public TextTranslation DescriptionPanel_Title_Roots;

        public TextTranslation DescriptionPanel_Description_Barracks;
        public TextTranslation DescriptionPanel_Description_Nutrients_Extractor;
        public TextTranslation DescriptionPanel_Description_Protector;
        public TextTranslation DescriptionPanel_Description_Seeder;
        public TextTranslation DescriptionPanel_Description_Water_Extractor;
        public TextTranslation DescriptionPanel_Description_Roots;

        public TextTranslation DescriptionPanel_Requirement_Barracks;
        public TextTranslation DescriptionPanel_Requirement_Nutrients_Extractor;
        public TextTranslation DescriptionPanel_Requirement_Protector;
        public TextTranslation DescriptionPanel_Requirement_Seeder;
        public TextTranslation DescriptionPanel_Requirement_Water_Extractor;
        public TextTranslation DescriptionPanel_Requirement_Roots;

        public TextTranslation GameMode_Objective_Classic_Main;
        public TextTranslation GameMode_Objective_Classic_Bonus_1;
        public TextTranslation GameMode_Objective_Classic_Bonus_2;

        public TextTranslation GameMode_Objective_Defend_Main;
        public TextTranslation GameMode_Objective_Defend_Bonus_1;
        public TextTranslation GameMode_Objective_Defend_Bonus_2;

        public TextTranslation GameMode_Objective_Attack_Main;
        public TextTranslation GameMode_Objective_Attack_Bonus_1;
        public TextTranslation GameMode_Objective_Attack_Bonus_2;

        public TextTranslation GameMode_Locked_Warrior;
        public TextTranslation GameMode_Locked_Sage;

        public TextTranslation ControlsDescription_Mobile;
        public TextTranslation ControlsDescription_PC;

        public TextTranslation PausePanel_GameTime;

        public TextTranslation Settings_Sound_On;
        public TextTranslation Settings_Sound_Off;

        public TextTranslation TutorialIntro_Classic_Easy_Message_1;
        public TextTranslation TutorialIntro_Classic_Easy_Message_2;
        public TextTranslation TutorialIntro_Classic_Normal_Message_1;
        public TextTranslation TutorialIntro_Classic_Normal_Message_2;
        public TextTranslation TutorialIntro_Classic_Hard_Message_1;
        public TextTranslation TutorialIntro_Classic_Hard_Message_2;

        public TextTranslation TutorialIntro_Defend_Normal_Message_1;
        public TextTranslation TutorialIntro_Defend_Normal_Message_2;
        public TextTranslation TutorialIntro_Defend_Hard_Message_1;
        public TextTranslation TutorialIntro_Defend_Hard_Message_2;

        public TextTranslation TutorialIntro_Attack_Normal_Message_1;
        public TextTranslation TutorialIntro_Attack_Normal_Message_2;
        public TextTranslation TutorialIntro_Attack_Hard_Message_1;
        public TextTranslation TutorialIntro_Attack_Hard_Message_2;

        public TextTranslation TutorialSeeder_Dialog_Message;
        public TextTranslation TutorialSeeder_Message;

        public TextTranslation VictoryMessage_Classic_Easy;
        public TextTranslation VictoryMessage_Classic_Normal;
        public TextTranslation VictoryMessage_Classic_Hard;
        public TextTranslation VictoryMessage_Defend_Normal;
        public TextTranslation VictoryMessage_Defend_Hard;
        public TextTranslation VictoryMessage_Attack_Normal;
        public TextTranslation VictoryMessage_Attack_Hard;

        public TextTranslation VictoryScreen_AltarsBonus_Protected;
        public TextTranslation VictoryScreen_AltarsBonus_Destroyed;

        public TextTranslation Score;

        public void Awake()
        {
            // Assigned before Init so that any GetText call made while labels refresh sees this
            // component, not null or an older instance.
            instance = this;
            Init();
        }

        /// <summary>
        /// Reapplies currentLanguage and refreshes every label even when the language is unchanged,
        /// so it can be called again after labels are created.
        /// </summary>
        public void Init()
        {
            ChangeLanguage(currentLanguage);
        }

        /// <summary>
        /// The language must be stored before the loop, otherwise labels would update using the old
        /// value. FindObjectsOfType returns only active objects, so labels inactive at this moment
        /// keep their old text until something else updates them.
        /// </summary>
        public void ChangeLanguage(TextLanguage newLanguage)
        {
            currentLanguage = newLanguage;
            TextLabel[] textLabels = FindObjectsOfType<TextLabel>();
            foreach (TextLabel tl in textLabels)
            {
                tl.UpdateText();
            }
        }
    }
}
