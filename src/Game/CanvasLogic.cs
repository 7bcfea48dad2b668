/*
 * Holds references to the game canvas panels and, in Init, puts them in their starting state. The
 * notification, tutorial and warning panels are initialised, then every listed panel is hidden,
 * the pause button transitions out and the build menu is closed.
 */
using Base;
using UnityEngine;

namespace Game
{
	public class CanvasLogic : BaseMonoBehaviour
	{

		public GameObject pauseButton;
		public PausePanelLogic pausePanel;
		public DefeatPanelLogic defeatPanel;
		public VictoryPanelLogic victoryPanel;
		public ResourcePanelLogic resourcePanel;
		public NotificationPanelLogic notificationPanel;
		public LoadingPanelLogic loadingPanel;
		public SpawnPanelLogic spawnPanel;
		public BuildMenu buildMenu;
		public MainMenuPanelLogic mainMenuPanel;
		public TutorialPanelLogic tutorialPanel;
		public WarningPanelLogic warningPanel;

		public void Init ()
		{
			loadingPanel.Show (false);

			// These three panels are initialised before their Show(false) calls below.
			notificationPanel.Init ();
			tutorialPanel.Init ();
			warningPanel.Init ();

			pausePanel.Show (false);
			defeatPanel.Show (false);
			victoryPanel.Show (false);
			tutorialPanel.Show (false);
			spawnPanel.Show (false);
			resourcePanel.Show (false);
			mainMenuPanel.Show (false);
			notificationPanel.Show (false);
			warningPanel.Show (false);
			pauseButton.TransitionOut ();
			buildMenu.Hide ();
		}
   }
}
