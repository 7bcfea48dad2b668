/*
 * Each frame, decides from the game state and the active UI panels whether the camera accepts
 * presses, drags, pinches and wheel input, and whether the game is paused. It then pushes those
 * flags to the camera logic, the cursor lock and StateManager.
 */
using UnityEngine;
using Base;

namespace Game
{
    public class InputManager : BaseInputManager<InputManager>
    {
        protected override void Update()
        {
            base.Update();

            bool canDragAndZoom = true;
            bool canPress = true;
            bool pause = false;

            // Drag, pinch and wheel are blocked before the game starts and while the main menu,
            // any tutorial panel, or the victory or defeat panel is shown. The pause panel is not
            // in this list, so it alone does not block them.
            if (!LevelLogic.instance.gameStarted || UILogic.instance.canvas.mainMenuPanel.gameObject.activeSelf || UILogic.instance.canvas.tutorialPanel.introPanel.activeSelf ||
                UILogic.instance.canvas.tutorialPanel.roots1Panel.activeSelf || UILogic.instance.canvas.tutorialPanel.roots2Panel.activeSelf || UILogic.instance.canvas.tutorialPanel.roots3Panel.activeSelf ||
                UILogic.instance.canvas.tutorialPanel.waterPanel.activeSelf || UILogic.instance.canvas.tutorialPanel.nutrientsPanel.activeSelf ||
                UILogic.instance.canvas.victoryPanel.gameObject.activeSelf || UILogic.instance.canvas.defeatPanel.gameObject.activeSelf)
            {
                canDragAndZoom = false;
            }

            // Presses use a different list: the pause panel blocks them, but of the tutorial
            // panels only the intro panel does.
            if (!LevelLogic.instance.gameStarted || UILogic.instance.canvas.mainMenuPanel.gameObject.activeSelf || UILogic.instance.canvas.pausePanel.gameObject.activeSelf || UILogic.instance.canvas.tutorialPanel.introPanel.activeSelf ||
                UILogic.instance.canvas.victoryPanel.gameObject.activeSelf || UILogic.instance.canvas.defeatPanel.gameObject.activeSelf)
            {
                canPress = false;
            }

            if (UILogic.instance.canvas.mainMenuPanel.gameObject.activeSelf || UILogic.instance.canvas.pausePanel.gameObject.activeSelf)
            {
                pause = true;
            }

            // Before the game starts, the main menu does not count as a pause, so StateManager
            // stays unpaused.
            if (!LevelLogic.instance.gameStarted)
            {
                pause = false;
            }

            UILogic.instance.cameraLogic.canPress = canPress;
            UILogic.instance.cameraLogic.canDrag = canDragAndZoom;
            UILogic.instance.cameraLogic.canPinch = canDragAndZoom;
            UILogic.instance.cameraLogic.canWheel = canDragAndZoom;

            // On pc, the cursor is confined during play and released when paused or before the
            // game starts.
            if (LevelLogic.instance.pc)
                Cursor.lockState = pause || !LevelLogic.instance.gameStarted ? CursorLockMode.None : CursorLockMode.Confined;

            // Pause is only called when the wanted state differs, so it runs once per change
            // rather than every frame.
            if (StateManager.instance.paused != pause)
                StateManager.instance.Pause(pause);
        }
    }    
}
