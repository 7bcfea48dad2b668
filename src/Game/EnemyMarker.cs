/*
 * Shows a flashing edge-of-screen marker with a counter for enemies at a tile. SetTarget stores an
 * id, the tile and a starting count, caches the camera and the notification panel rect, flashes,
 * and runs Update once. AddToMarker adds one to the count and flashes again. In classic games,
 * Update maps the tile's offset into panel coordinates, clamps it to the panel edges and moves the
 * marker there. In other modes the position is left unchanged and the tile counts as on screen, so
 * the marker stays hidden.
 */
using UnityEngine;
using Base;
using UnityEngine.UI;

namespace Game
{
	public class EnemyMarker : BaseMonoBehaviour
	{
		[HideInInspector]
		public Tile tile;
		[HideInInspector]
		public int id;
		[HideInInspector]
		public int count;

		public Image image;
		public Text countText;

		private Rect notificationPanelRect;
		private RectTransform rtrans;
		private Camera cam;

		public BaseSimpleEffectsUI effect;

		public void SetTarget (int id, Tile t, int count)
		{
			this.id = id;
			this.count = count;
			tile = t;
			cam = Camera.main;
			notificationPanelRect = UILogic.instance.canvas.notificationPanel.GetComponent<RectTransform>().rect;
			rtrans = GetComponent<RectTransform>();
			effect.StartEffect(BaseSimpleEffectsUI.EffectUIType.flash, 2, 0.3f);
			Update ();
		}

		public void AddToMarker(){
			count++;
			effect.StartEffect(BaseSimpleEffectsUI.EffectUIType.flash, 2, 0.3f);
		}

		void Update ()
		{
			
			if (tile != null) {
			
				bool isInScreen = true;

				// Outside classic games isInScreen stays true, so the branch below always hides
				// the marker.
				if (LevelLogic.instance.IsClassicGame ()) {
					Vector2 approxDir = (Vector2)tile.transform.position - (Vector2)cam.transform.position;
					Vector2 approxAbsDir = new Vector2 ( Mathf.Abs (approxDir.x), Mathf.Abs (approxDir.y) );
					// Panel units per world unit: half the panel height over the camera's
					// half-height in world units.
					float approxFactor = notificationPanelRect.height / 2 / cam.orthographicSize;
					Vector2 approxAbsDirInScreen = new Vector2 (approxAbsDir.x * approxFactor, approxAbsDir.y * approxFactor);

					float approxAngle = Mathf.Atan2 (approxDir.y, approxDir.x);
					// Same mapping as AlertMarker: with an offset of (3,4) and a factor of 1 this
					// gives (1.8, 3.2).
					Vector2 approxPos = new Vector2 ( approxAbsDirInScreen.x * Mathf.Cos(approxAngle), approxAbsDirInScreen.y * Mathf.Sin(approxAngle) );

					isInScreen = true;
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

					rtrans.anchoredPosition = approxPos;
				}

				// A marker with no enemies counted stays hidden even when its tile is off screen.
				if (isInScreen || count == 0) {
					effect.Stop();
					image.enabled = false;
					countText.text = string.Empty;
				} else {
					image.enabled = true;
					// The display is capped at one digit: counts of 9 and above show "9".
					if (count < 9) {
						countText.text = count.ToString ();
					} else {
						countText.text = "9";
					}
				}
			}
		}
	}
}
