/*
 * Shows a pulsing marker at the edge of the notification panel that points toward a tile lying
 * outside the camera view. SetTarget stores the tile, reads the display time from config, caches
 * the camera and the panel's rect, starts the pulse, and runs Update once so the marker is placed
 * before its first frame. Each Update counts the timer down while the level is running and
 * destroys the marker when the timer runs out. Until then it maps the tile's offset from the
 * camera into panel coordinates and clamps the result to the panel edges. The image is shown only
 * when clamping occurred, meaning the tile is off screen.
 */
using UnityEngine;
using Base;
using UnityEngine.UI;

namespace Game
{
	public class AlertMarker : BaseMonoBehaviour
	{
		[HideInInspector]
		public Tile tile;
		public Image image;

		private float time;

		private Rect notificationPanelRect;
		private RectTransform rtrans;
		private Camera cam;

		public BaseSimpleEffectsUI effect;

		public void SetTarget (Tile t)
		{
			tile = t;
			time = UILogic.instance.config.stayDamageNotification;
			cam = Camera.main;
			notificationPanelRect = UILogic.instance.canvas.notificationPanel.GetComponent<RectTransform>().rect;
			rtrans = GetComponent<RectTransform>();
			effect.StartEffect(BaseSimpleEffectsUI.EffectUIType.pulse, 1, 0.3f);
			Update ();
		}

		void Update ()
		{

			if (tile != null) {
				
				// The timer does not advance until the game has started, so the marker's lifetime
				// counts only time spent in play.
				time -= LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
				if (time <= 0) {

					Destroy (gameObject);

				} else {
					
					Vector2 approxDir = (Vector2)tile.transform.position - (Vector2)cam.transform.position;
					Vector2 approxAbsDir = new Vector2 ( Mathf.Abs (approxDir.x), Mathf.Abs (approxDir.y) );
					// Converts world units to panel units: orthographicSize is half the view
					// height in world units, so a panel 1000 high with size 5 gives 100 panel
					// units per world unit.
					float approxFactor = notificationPanelRect.height / 2 / cam.orthographicSize;
					Vector2 approxAbsDirInScreen = new Vector2 (approxAbsDir.x * approxFactor, approxAbsDir.y * approxFactor);

					float approxAngle = Mathf.Atan2 (approxDir.y, approxDir.x);
					// The absolute components take their sign back from cos and sin of the angle,
					// which also scales each axis; for example, offset (3,4) with a factor of 1
					// gives (1.8, 3.2).
					Vector2 approxPos = new Vector2 ( approxAbsDirInScreen.x * Mathf.Cos(approxAngle), approxAbsDirInScreen.y * Mathf.Sin(approxAngle) );
				
					bool isInScreen = true;
					// Each of the four checks keeps the whole marker inside one panel edge, and
					// any clamp means the tile is off screen.
					if ( (approxPos.x) > (notificationPanelRect.width / 2 - rtrans.rect.width / 2) ) {
						approxPos.x = notificationPanelRect.width / 2 - rtrans.rect.width / 2;
						isInScreen = false;
					}
					if ( (approxPos.x) < (-notificationPanelRect.width / 2 + rtrans.rect.width / 2) ) {
						approxPos.x = -notificationPanelRect.width / 2 + rtrans.rect.width / 2;
						isInScreen = false;
					}
					if ( (approxPos.y) > (notificationPanelRect.height / 2 - rtrans.rect.height / 2) ) {
						approxPos.y = notificationPanelRect.height / 2 - rtrans.rect.height / 2;
						isInScreen = false;
					}
					if ( (approxPos.y) < (-notificationPanelRect.height / 2 + rtrans.rect.height / 2) ) {
						approxPos.y = -notificationPanelRect.height / 2 + rtrans.rect.height / 2;
						isInScreen = false;
					}

					if (isInScreen) {
						image.enabled = false;
						effect.Stop();
					} else {
						// The pulse restarts only when the marker changes from hidden to shown,
						// not on every frame it stays visible.
						if (!image.enabled)
							effect.StartEffect(BaseSimpleEffectsUI.EffectUIType.pulse, 1, 0.3f);
						image.enabled = true;
						rtrans.anchoredPosition = approxPos;
					}

				}
			}
		}
	}
}
