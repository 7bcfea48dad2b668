/*
 * Drives the game's user-interface layer. It picks a mobile or desktop canvas from saved settings,
 * starts background music by game mode, sets the volume of each AudioSource from a config object,
 * and plays named sounds. Awake publishes the static instance and finds the camera controller, so
 * it must run before Init. Init may be called repeatedly: only the first call chooses the canvas
 * and transitions it in, and later calls just reinitialise it. SetCanvas(true) swaps interfaces at
 * runtime and copies enemy markers and tutorial progress from the outgoing canvas, so switching
 * keeps that state.
 */
using UnityEngine;
using UnityEngine.UI;
using Base;

namespace Game {
	public class UILogic : BaseMonoBehaviour {

		/// <summary>
		/// Assigned in Awake. If several instances exist, the last one to wake is the one
		/// referenced.
		/// </summary>
		public static UILogic instance = null;

		public ConfigUI config;
		public CanvasLogic mobileCanvas;
		public CanvasLogic pcCanvas;
		/// <summary>
		/// Holds whichever of mobileCanvas or pcCanvas SetCanvas chose. It is null until SetCanvas
		/// runs, so UpdateColors and Init's canvas calls depend on that having happened.
		/// </summary>
		[HideInInspector] public CanvasLogic canvas;
		public ReminderLogic reminderPanel;
		public GameObject prefabEnergyFillBar;
		public GameObject prefabHealthFillBar;
		public GameObject prefabProgressFillBar;
		public GameObject prefabSeederBlast;
		
		public AudioClip backgroundMusic1;
		public AudioClip backgroundMusic2;
		public AudioClip backgroundMusic3;
		
		public AudioClip clickSound;
		public AudioClip buildSound;
		public AudioClip destroySound;
		public AudioClip unlockSound;
		public AudioClip shootSound;
		public AudioClip blastSound;
		public AudioClip eatSound;
		public AudioClip spawnBarracksSound;
		public AudioClip alertSound;
		public AudioClip expandSound;
		public AudioClip winSound;
		public AudioClip loseSound;
		public AudioClip achievement1Sound;
		public AudioClip achievement2Sound;
		public AudioClip achievement3Sound;
		public AudioClip unlockLevelSound;
		
		[HideInInspector] public LevelCameraLogic cameraLogic;
		
		/// <summary>
		/// Keeps the first-time canvas selection and main-menu TransitionIn in Init to a single
		/// run.
		/// </summary>
		private bool canvasSet = false;
				
		private void Awake(){
			instance = this;
			// Camera.main must carry a LevelCameraLogic; ResetCamera, the centering methods and
			// ZoomToMin all go through this reference.
			cameraLogic = Camera.main.GetComponent<LevelCameraLogic>();
			
			//if this is the first time they open the game on a desktop, we set no mobile
			SettingsData data = SaveData.GetSettingsData();
			// The stored interface flag is forced to desktop only when not on a mobile platform
			// and while firstPlay is set, so SetCanvas then selects pcCanvas.
			if(!Application.isMobilePlatform && data.firstPlay){
				data.mobileInterface = false;
				SaveData.SaveSettingsData(data);
			}
		}

		
		// INIT ----------------------------------------------------------------------------------------------
		
		public void Init () {
			if(!canvasSet){
				SetCanvas();
				
				//Main Menu transitions in
				canvas.Init();
				canvas.TransitionIn();
				canvasSet = true;
			
			}else{
				// Later calls reinitialise the already chosen canvas without another transition.
				canvas.Init();
			}
			
			//Loading screen begins
			canvas.loadingPanel.Show(true);
			
			cameraLogic.ResetCamera();
			
			//set mute sounds if need be
			if(SaveData.GetSettingsData().muteSounds){
				// Muting is applied from the saved setting before music starts, so the first track
				// is already muted.
				SoundManager.instance.MuteMaster(true, true);
			}
			
			PlayMusic();
			InitVolumes();
		}

		/// <summary>
		/// With change false it only assigns canvas. With change true the choice is being switched
		/// at runtime, so the old canvas is taken down and state is moved across.
		/// </summary>
		public void SetCanvas(bool change = false){
			SettingsData data = SaveData.GetSettingsData();
			CanvasLogic toBeHidden = null;
			
			if(data.mobileInterface){
				canvas = mobileCanvas;
				toBeHidden = pcCanvas;
			}else{
			    canvas = pcCanvas;
			    toBeHidden = mobileCanvas;
			}
			
			//if we just changed the settings, has to transfer data from hidden interface to current
			if(change){
				// The outgoing interface hides its menu and transitions out before the new one is
				// initialised and brought in.
				toBeHidden.mainMenuPanel.Show(false);
				toBeHidden.TransitionOut();
				
				canvas.Init();
				canvas.TransitionIn();
				
				//transfer the enemy markers
				canvas.notificationPanel.SetMarkers(toBeHidden.notificationPanel.enemyMarkers);
				
				//transfer tutorials
				canvas.tutorialPanel.stepClassic = toBeHidden.tutorialPanel.stepClassic;
				canvas.tutorialPanel.stepDefend = toBeHidden.tutorialPanel.stepDefend;
				canvas.tutorialPanel.stepAttack = toBeHidden.tutorialPanel.stepAttack;
				
				// Run after the swap so the newly active resource and description panels pick up
				// the colours.
				UpdateColors();
				
				//begin on settings menu
				canvas.mainMenuPanel.Show(true);
				// The switch is made from settings, so the new interface reopens there.
				canvas.mainMenuPanel.ShowSettingsMenu();
			}
		}

		public void UpdateColors(){
			canvas.resourcePanel.UpdateColors();
			canvas.buildMenu.descriptionPanel.UpdateColors();
		}
		
		
		// CALLBACKS -----------------------------------------------------------------------------------------
		
		public void PauseButton () {
			// Marks the click as handled by the UI for InputManager before the game is paused.
			InputManager.instance.uiClicked = true;
			PlaySound("click");
			LevelLogic.instance.Pause(true, true);
		}



		// HELPER --------------------------------------------------------------------------------------------
		
		public void CenterCamera(bool immediate){
			// Does nothing while there is no centre tile. The camera keeps its own z, and
			// immediate passes a duration of 0 instead of config.interactiveSpeed.
			if(TileLogic.instance.centerTile != null){
				cameraLogic.MoveCamera(new Vector3(
					TileLogic.instance.centerTile.transform.position.x, 
					TileLogic.instance.centerTile.transform.position.y, 
					Camera.main.transform.position.z),
					immediate?0:config.interactiveSpeed);
			}
		}
		
		public void CenterOnSage(bool immediate){
			if(TileLogic.instance.sageTile != null){
				cameraLogic.MoveCamera(new Vector3(
					TileLogic.instance.sageTile.transform.position.x, 
					TileLogic.instance.sageTile.transform.position.y, 
					Camera.main.transform.position.z),
					immediate?0:config.interactiveSpeed);
			}
		}
		
		public void ZoomToMin(bool immediate){
			// Zooms to the camera's own zoomMin; immediate gives a duration of 0.
			cameraLogic.ZoomCamera(cameraLogic.zoomMin, immediate?0:config.interactiveSpeedZoom);
		}

		/// <summary>
		/// Exactly one track is chosen by game mode. If none of the three mode checks is true, no
		/// music is started.
		/// </summary>
		public void PlayMusic(){
			//play music
			if(LevelLogic.instance.IsClassicGame()){
				SoundManager.instance.PlayMusic(backgroundMusic1, config.musicVolume, true);
				
			}else if(LevelLogic.instance.IsDefendGame()){
				SoundManager.instance.PlayMusic(backgroundMusic2, config.musicVolume, true);
				
			}else if(LevelLogic.instance.IsAttackGame()){
				SoundManager.instance.PlayMusic(backgroundMusic3, config.musicVolume, true);
			}
		}
		
		public void InitVolumes(){
			// Each of the four objects must have an AudioSource. Sounds in PlaySound are routed to
			// these same objects, so these group volumes apply to them.
			this.gameObject.GetComponent<AudioSource>().volume = config.UIVolume;
			TileLogic.instance.gameObject.GetComponent<AudioSource>().volume = config.tileVolume;
			UnitLogic.instance.gameObject.GetComponent<AudioSource>().volume = config.unitVolume;
			LevelLogic.instance.gameObject.GetComponent<AudioSource>().volume = config.alertVolume;
		}
		
		/// <summary>
		/// Maps a sound name to a clip and an emitting object. Interface sounds use this object,
		/// while destruction, end-of-game and achievement sounds use TileLogic. Spawn, expand and
		/// alert use LevelLogic, and shoot and eat use UnitLogic. Only shoot, eat and alert go
		/// through PlaySound rather than PlayOneShotSound. An unknown name only logs a message.
		/// </summary>
		public void PlaySound(string sound){
			//2D sounds
			switch(sound){
				case "click":
					SoundManager.instance.PlayOneShotSound(this.gameObject, clickSound, -1);
					break;
					
				case "build":
					SoundManager.instance.PlayOneShotSound(this.gameObject, buildSound, -1);
					break;
					
				case "destroy":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, destroySound, -1);
					break;
					
				case "unlock":
					SoundManager.instance.PlayOneShotSound(this.gameObject, unlockSound, -1);
					break;
				
				case "shoot":
					SoundManager.instance.PlaySound(UnitLogic.instance.gameObject, shootSound, -1, false);
					break;
					
				case "blast":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, blastSound, -1);
					break;
					
				case "eat":
					SoundManager.instance.PlaySound(UnitLogic.instance.gameObject, eatSound, -1, false);
					break;
					
				case "spawnBarracks":
					SoundManager.instance.PlayOneShotSound(LevelLogic.instance.gameObject, spawnBarracksSound, -1);
					break;
					
				case "expand":
					SoundManager.instance.PlayOneShotSound(LevelLogic.instance.gameObject, expandSound, -1);
					break;
					
				case "alert":
					SoundManager.instance.PlaySound(LevelLogic.instance.gameObject, alertSound, -1, false);
					break;
					
				case "win":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, winSound, -1);
					break;
					
				case "lose":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, loseSound, -1);
					break;

				case "achievement1":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, achievement1Sound, -1);
					break;

				case "achievement2":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, achievement2Sound, -1);
					break;

				case "achievement3":
					SoundManager.instance.PlayOneShotSound(TileLogic.instance.gameObject, achievement3Sound, -1);
					break;

				case "unlockLevel":
					SoundManager.instance.PlayOneShotSound(this.gameObject, unlockLevelSound, -1);
					break;
					
			 	default:
			 		Debug.Log("Can't find sound");
			 		break;
			 }

		}
		
		public void PanMap(string s){
			switch(s){
				case "up":
				break;
				case "down":
				break;
				case "right":
				break;
				case "left":
				break;
			}
		}
		
	}
}
