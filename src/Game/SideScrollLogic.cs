using System;  // Enables the use of the serializable attribute
using UnityEngine;  // Allows utitlization of the Unity game engine

namespace Game {  // The beginning of our Game namespace; as the name impluies, this designates that all code beneath these curly brackets will belong to the Game namespace.

	public class SideScrollLogic : Base.BaseMonoBehaviour {  // SideScrollLogic inherits BaseMonoBehaviour

		/// <summary>
		/// Edge scrolling runs only when nothing else drives the camera: no drag lock, pause, zoom,
		/// current move or held mouse button.
		/// </summary>
		void Update () {  // The Update function, invoked each frame!

			if (LevelLogic.instance.gameStarted  // Only allow side scrolling if the game has started
			  	&& UILogic.instance.cameraLogic.canDrag  // And only if the camera logic is set to allow drags
				&& !StateManager.instance.paused  // And it's not allowed if it's paused
				&& !UILogic.instance.cameraLogic.IsZooming() // Or if it's zooming
				&& !UILogic.instance.cameraLogic.IsMoving() // Or if it's already moving
				&& !Input.GetMouseButton(0)  // Or if any of the mouse buttons were presssed
				&& !Input.GetMouseButton(1)
				&& !Input.GetMouseButton(2)

				) {

				Camera cam = UILogic.instance.cameraLogic.cam;  // The base camera associated with the UI logic

				// Scroll speed grows with zoom, so a zoomed-out view moves further per frame; e.g.
				// size 10 moves 0.5 units.
				float camMoveSpeed = cam.orthographicSize / 20.0f;  // The speed at which the camera moves (arbitrary calculation, eh?)

				var direction = new Vector2();  // The direction that the camera is moving

				// A 10-pixel band on each edge triggers scrolling; positions outside the screen
				// are excluded so a cursor off the window does not scroll.
				if (  // If the mouse is at a position where it's nearly off the screen to the left...
					Input.mousePosition.x >= 0
					&& Input.mousePosition.x < 10
				   ) {
					   direction.x = -1;  // ...then the direction is negative on the horizontal (x or left-to-right) axis
				   }

				else if (  // If the mouse is at a position where it nearly off the screen to the right...
					Input.mousePosition.x >= cam.pixelWidth - 10
					&& Input.mousePosition.x < cam.pixelWidth
				   ) {
					   direction.x = 1;  // ...then the direction is positive on the horizontal axis
				   }

				if (  // If the mouse is at a position where it's nearly off the screen to the bottom...
					Input.mousePosition.y >= 0
					&& Input.mousePosition.y < 10
				   ) {
					   direction.y = -1;  // ...then the direction is negative on the vertical (y or bottom-to-top) axis
				   }

				else if (  // If the mouse is at a position where it's nearly off the screen to the top...
					Input.mousePosition.y >= cam.pixelHeight - 10
					&& Input.mousePosition.y < cam.pixelHeight
				   ) {
					   direction.y = 1;  // ...then the direction is positive on the vertical axis
				   }

				// Diagonal moves happen when both axes trigger, moving one step on each axis at
				// once.
				if (direction.x != 0 || direction.y != 0) {  // If the camera should move along one or both of the x and y axes...
					// Moved by a fixed step per frame rather than by delta time, so speed depends
					// on frame rate.
					UILogic.instance.cameraLogic.MoveCamera ((Vector2)cam.transform.position + direction * camMoveSpeed, 0f); // Move the camera (calculated to move along the axes the direction of the mouse)
				}
			}
		}
	}
}
