using System;  // Enables the use of the serializable attribute
using UnityEngine;  // Allows utitlization of the Unity game engine

namespace Game {  // The beginning of our Game namespace; as the name impluies, this designates that all code beneath these curly brackets will belong to the Game namespace.

	public class LevelCameraLogic : Base.BaseCamera2D {  // LevelCameraLogic derives from BaseCamera2D.

		/// <summary>
		/// Fits the camera to the level grid read from LevelLogic and UILogic config, so both
		/// singletons must exist before this Awake runs.
		/// </summary>
		protected override void Awake() {  // Sets up the camera for the level when the component wakes up

			base.Awake();  // Invoke the Awake function of the BaseCamera2D base class.

			// Camera movement ignores time scale, so it keeps working while the game is paused.
			useScaledTime = false;  // Set variables defining starting x and y position, as well as the left, right, bottom, and top bounds of the camera.
			// Starts centred on the grid, e.g. 10 tiles of width 1 gives startPosX 5.
			startPosX = LevelLogic.instance.config.tilesX * UILogic.instance.config.tileSizeX / 2;  
			startPosY = LevelLogic.instance.config.tilesY * UILogic.instance.config.tileSizeY / 2;
			// Bounds allow 2.5 tiles of margin past each edge, e.g. 10 tiles of width 1 gives -2.5
			// to 12.5.
			leftBound = -2.5f * UILogic.instance.config.tileSizeX;  
			rightBound = (LevelLogic.instance.config.tilesX + 2.5f) * UILogic.instance.config.tileSizeX;	
			bottomBound = -2.5f * UILogic.instance.config.tileSizeY;  
			topBound = (LevelLogic.instance.config.tilesY + 2.5f) * UILogic.instance.config.tileSizeY;
			zoomMin = UILogic.instance.config.tileSizeY * UILogic.instance.config.zoomMinFactor;  // The mininum zoom for the camera
			// Max zoom is half the grid height plus an extra, since orthographic size is half the
			// view height; e.g. 8 tiles, extra 2, tile height 1 gives 5.
			zoomMax = ((LevelLogic.instance.config.tilesY + UILogic.instance.config.zoomMaxExtra) / 2f) * UILogic.instance.config.tileSizeY;  // The maximum zoom for the camera
			zoomStart = zoomMax; // Start zoom is at its maximum initially
			// Steps split the zoom range into equal parts, so zoomStepFactor and pinchStepFactor
			// must be non-zero.
			zoomStep = (zoomMax - zoomMin) / UILogic.instance.config.zoomStepFactor;  // The level of camera zoom for each scroll of the mouse or level of a tilt gesture
			pinchStep = (zoomMax - zoomMin) / UILogic.instance.config.pinchStepFactor;  // The level of camera zoom for each step of a pinch gesture
		}

		protected override void Press (RaycastHit2D hit, int mouseButton) {  // Determines the resulting tile that is tapped or clicked

			// Values below -1 are ignored; -1 and real mouse buttons are handled.
			if ((mouseButton >= -1) && hit) {  // Only do something if the button value is -1 or higher, and a tap or mouse button registered a hit

				Tile pressedTile = hit.transform.gameObject.GetComponent <Tile>();  // Declares a variable and assigns to it in one step: the Tile component of the GameObject that was hit (i.e., a tile)
					
				// Tiles take priority; the back plane is only tried when the hit object carries no
				// Tile.
				if (pressedTile != null) {  // If the hit GameObject has a Tile component (i.e., it's a tile game element)

					pressedTile.Press();  // Invoke the Tile's Press method.
				} 
				
				else {  // The hit element did not have a tile component, must be the backplane

					BackPlane backPlane = hit.transform.gameObject.GetComponent <BackPlane>();  // Declares a variable and assigns to it in one step: the BackPlane component of the GameObject that was hit (i.e., the backplane)

					if (backPlane != null) {  // If the hit GameObject has a Bcakplane component

						backPlane.Press();  // Invoke the Backplane's Press method.
					}
				}
			}
		}
	}
}
