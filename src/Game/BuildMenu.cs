/*
 * Runs a screen-space build menu that sits over the selected tile. Show records the tile and sets
 * TileLogic's highlighted path. The path is cleared for connected tiles; otherwise it leads to the
 * closest friendly structure. Show then places the menu, pans the camera so the menu fits on
 * screen, and transitions it in. Update closes the menu once the tile is gone or can no longer be
 * selected, and otherwise keeps it pinned to the tile. ShowDescription passes a hovered structure
 * type to the DescriptionPanel and toggles the protector range preview. Hide clears the tile, the
 * selection, the path, the description and the preview.
 */
using UnityEngine;
using Base;
using System.Collections.Generic;

namespace Game
{
	public class BuildMenu : BaseMonoBehaviour
	{

		[HideInInspector]
		public bool inScreen = false;
		[HideInInspector]
		public Tile currentTile;
		[HideInInspector]
		public BuildMenuButton selectedButton;

		public BuildMenuButton barrackButtonObject;
		public BuildMenuButton waterButtonObject;
		public BuildMenuButton protectorButtonObject;
		public BuildMenuButton rootButtonObject;
		public BuildMenuButton seedButtonObject;
		public BuildMenuButton nutrientButtonObject;
		public GameObject backgroundObject;
		public DescriptionPanel descriptionPanel;

		public Sprite checkSprite;
		public Sprite disabledCheckSprite;
		public Sprite lockedSprite;

		public GameObject protectorRange;

		[HideInInspector]
		private RectTransform rectTransform;

		private void Update ()
		{
			// Losing the tile, or its selectability, closes the menu; otherwise the menu follows
			// the tile while shown.
			if (currentTile == null || !currentTile.CanSelect ())
				Hide ();
			else
				if (inScreen)
					SetPos ();
		}

		private void SetPos ()
		{
			Vector3 newPos = Camera.main.WorldToScreenPoint (currentTile.transform.position);
			// WorldToScreenPoint puts the camera distance in z, so the menu keeps its own depth
			// and only x and y change.
			newPos.z = transform.position.z;
			transform.position = newPos;
		}

		public void Show (Tile tile)
		{
			if (tile != null) {
				
				// The RectTransform is cached on the first Show; MoveCamera reads it, so
				// MoveCamera must not run before Show.
				if (rectTransform == null)
					rectTransform = GetComponent<RectTransform> ();

				// DescriptionPanel later uses this path for CanBuild and GetCost, so a connected
				// tile is priced without any path.
				if (tile.IsConnected (true))
					TileLogic.instance.highlightedPath = null;
				else
					TileLogic.instance.highlightedPath = TileLogic.instance.FindPathToClosestFriendlyStructure (tile);

				// currentTile must be set before SetPos and MoveCamera, because both read its
				// position.
				selectedButton = null;
				currentTile = tile;
				inScreen = true;
				SetPos ();
				MoveCamera ();
				gameObject.TransitionIn ();
				backgroundObject.TransitionIn ();
				descriptionPanel.Hide ();
				HideProtectorRange ();
			}
		}

		public void Hide ()
		{
			inScreen = false;
			currentTile = null;
			selectedButton = null;
			gameObject.TransitionOut ();
			HideDescription ();
			TileLogic.instance.highlightedPath = null;
			HideProtectorRange ();
		}

		public void ShowDescription (TileType type, List<Tile> path)
		{
			if (!LevelLogic.instance.hideUI) {
				// In a classic game the description stays hidden until the tutorial reaches GATHER.
				if (!(LevelLogic.instance.IsClassicGame () && (UILogic.instance.canvas.tutorialPanel.stepClassic < TutorialStepClassic.GATHER))) {
					if (currentTile != null) {
						if (type == TileType.PROTECTOR)
							UILogic.instance.canvas.buildMenu.ShowProtectorRange ();
						else
							UILogic.instance.canvas.buildMenu.HideProtectorRange ();
						descriptionPanel.Show (type);
					}
				}
			}
		}

		public void HideDescription ()
		{
			descriptionPanel.Hide ();
			HideProtectorRange ();
		}

        public void MoveCamera()
        {
            // Multiplying by lossyScale turns the rect size into screen pixels, the same space as
            // WorldToScreenPoint.
            Vector2 buildMenuSize = new Vector2(
                rectTransform.rect.width * rectTransform.lossyScale.x, 
                rectTransform.rect.height * rectTransform.lossyScale.y);

            Camera cam = Camera.main;
            Vector3 buildMenuPosInScreen = cam.WorldToScreenPoint(currentTile.transform.position);
            // The camera's own position maps to the screen centre; shifting that point by the
            // overflow and converting it back gives the new camera target.
            Vector3 targetCamPosInScreen = cam.WorldToScreenPoint(cam.transform.position);
            float screenWidth = cam.pixelWidth;
            float screenHeight = cam.pixelHeight;

            bool moveCamera = false;

            //left
            if (buildMenuPosInScreen.x - buildMenuSize.x / 2 < 0) {
                moveCamera = true;
                targetCamPosInScreen.x += buildMenuPosInScreen.x - buildMenuSize.x / 2;
            } else if (buildMenuPosInScreen.x + buildMenuSize.x / 2 > screenWidth) { //right
                moveCamera = true;
                targetCamPosInScreen.x += buildMenuPosInScreen.x + buildMenuSize.x / 2 - screenWidth;
            }

            if (buildMenuPosInScreen.y - buildMenuSize.y / 2 < 0) { // down
                moveCamera = true;
                targetCamPosInScreen.y += buildMenuPosInScreen.y - buildMenuSize.y / 2 ;
            } else if (buildMenuPosInScreen.y + buildMenuSize.y / 2 > screenHeight) { // up
                moveCamera = true;
                targetCamPosInScreen.y += buildMenuPosInScreen.y + buildMenuSize.y / 2 - screenHeight;
            }

            if (moveCamera) {
                UILogic.instance.cameraLogic.MoveCamera(
                    cam.ScreenToWorldPoint(targetCamPosInScreen), UILogic.instance.config.adjustSpeed);
            }
        }

		public void ShowProtectorRange ()
		{
			if (currentTile != null) {
				// Alpha is reset to 1 before the preview is moved to the tile and faded in.
				protectorRange.SetColor2DAlpha (1);
				protectorRange.SetPos (currentTile.GetPos ());
				protectorRange.TransitionIn ();
			} else
				protectorRange.TransitionOut ();
		}

		public void HideProtectorRange ()
		{
			protectorRange.TransitionOut ();
        }

    }
}
