/*
 * Closes the build menu with a click sound when the backdrop is pressed, but only while
 * interactive is true and the menu is showing.
 */
using UnityEngine;
using Base;

namespace Game
{
    public class BackPlane : BaseMonoBehaviour
    {
        [HideInInspector] public bool interactive = true;

        public void Press()
        {
            if (interactive && UILogic.instance.canvas.buildMenu.gameObject.activeSelf)
            {
                UILogic.instance.canvas.buildMenu.Hide();
                UILogic.instance.PlaySound("click");
            }
        }
    }
}
