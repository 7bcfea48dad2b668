/*
 * Shows a translated string in the Text component on the same object, refreshing it on every
 * enable and whenever UpdateText is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Base;

namespace Game
{
	public class TextLabel : BaseMonoBehaviour
	{
		public TextTranslation textTranslation;

		void OnEnable() {
			UpdateText ();
		}

		public void UpdateText(){
			// Does nothing until both a translation and TextLogic exist.
			if(textTranslation != null && TextLogic.instance != null) {
				GetComponent<Text>().text = textTranslation.GetText();
			}
		}
	}
}
