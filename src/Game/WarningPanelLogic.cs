using UnityEngine;
using Base;

namespace Game
{
	/// <summary>
	/// Warns of an arriving dark barracks for stayWarning seconds. Hiding it (a pause) keeps the
	/// time left, so Show(true) brings back a warning that had not run out.
	/// </summary>
	public class WarningPanelLogic : BaseMonoBehaviour
	{
		private float timeLeft;

		public void Init()
		{
			timeLeft = 0;
		}

		public void Show(bool show)
		{
			if (show && timeLeft > 0) {
				TransitionIn();
			} else {
				TransitionOut();
			}
		}

		public void ShowWarning()
		{
			timeLeft = UILogic.instance.config.stayWarning;
			TransitionIn();
		}

		private void Update()
		{
			if (timeLeft > 0) {
				timeLeft -= Time.unscaledDeltaTime;
				if (timeLeft <= 0) {
					TransitionOut();
				}
			}
		}
	}
}
