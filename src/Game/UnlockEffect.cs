/*
 * Plays a two-part reveal on UI Images. An effect image grows from zero to its original scale and
 * then fades out, while a main image fades in from transparent after a delay. Start captures the
 * original and starting states of both. Prepare hides both, and StartTransition resets the shared
 * timer and arms both tracks. Update then advances both tracks each frame from that one timer, and
 * each ends on its own once its total duration has passed.
 */
using Base;
using UnityEngine;
using UnityEngine.UI;

namespace Game{
	public class UnlockEffect : MonoBehaviour {

	    #region Inner
 
		/// <summary>
		/// Snapshot of a transform and alpha, used as the start, original or end point of an
		/// interpolation.
		/// </summary>
		protected class ObjectData {
			public Vector3 angle = Vector3.zero;
			public Vector3 pos = Vector3.zero;
			public Vector3 scale = Vector3.one;
			public float alpha = 1f;
		}
		
		#endregion
	
	
		/// <summary>
		/// True advances with Time.deltaTime, so the effect follows Time.timeScale. False uses
		/// unscaled time, so it keeps running while the game is paused.
		/// </summary>
		public bool useScaledTime = false;
		
		public Image image;
		public Image effect;
		
		/// <summary>
		/// All durations are seconds. The effect waits, grows over effectIn, holds through
		/// effectOutWait, then fades over effectOut. With the defaults it grows during 0–0.5 s and
		/// fades during 0.5–1.0 s.
		/// </summary>
		public float effectWait = 0f;
		public float effectIn = 0.5f;
		public float effectOutWait = 0f;
		public float effectOut = 0.5f;
		public float effectAlpha = 0.15f;
		
		/// <summary>
		/// The image stays transparent for imageWait, then fades in over imageIn. With the defaults
		/// that is 0.5–1.0 s.
		/// </summary>
		public float imageWait = 0.5f;
		public float imageIn = 0.5f;
	
		
		private bool inTransitionImage = false;
		private bool inTransitionEffect = false;
		/// <summary>
		/// Grows every frame, even when idle. Only StartTransition resets it, and both tracks read
		/// it.
		/// </summary>
		private float time = 0f;
		
		private ObjectData imageOriginalData = new ObjectData();
		private ObjectData imageStartData = new ObjectData();
		private ObjectData effectOriginalData = new ObjectData();
		private ObjectData effectStartData = new ObjectData();
		private ObjectData effectEndData = new ObjectData();
		
		
		private void Start(){
			SaveOriginalData();
			InitStartData();
		}
		
		public void Prepare(){
			image.gameObject.SetActive(false);
			effect.gameObject.SetActive(false);
			
			inTransitionImage = false;
			inTransitionEffect = false;
		}
		
		public void StartTransition(){
			effect.gameObject.SetColor2DAlpha(effectAlpha, false);
			effect.gameObject.SetActive(true);
			// Scale starts at zero so the in phase grows it from nothing.
			effect.gameObject.SetScale(0, 0, 0, false);
			
			image.gameObject.SetActive(true);
			image.gameObject.SetColor2DAlpha(0, false);

		
			time = 0;
			
			inTransitionImage = true;
			inTransitionEffect = true;
		}
		
		private void Update (){
			time += useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
			
			//in transition for image
			if(inTransitionImage){
				//end transition
				if(time > imageIn + imageWait){
					// Snaps to the exact original alpha, because the last interpolated frame may
					// stop short of it.
					inTransitionImage = false;
					image.gameObject.SetColor2DAlpha(imageOriginalData.alpha, false);
				
				//in transition
				}else{
					// Before imageWait the image keeps the alpha of 0 set by StartTransition.
					if(time > imageWait){
						//in
						float ratio = Mathf.SmoothStep(0f, 1f, (time - imageWait)/imageIn);
						image.gameObject.SetColor2DAlpha(
							Mathf.Lerp(imageStartData.alpha, imageOriginalData.alpha, ratio),
							false
					 	);
					}
				}
			}
			
			//in transition for effect
			if(inTransitionEffect){
				//end transition
				if(time > effectWait + effectIn + effectOutWait + effectOut){
					inTransitionEffect = false;
				
				//in transition
				}else{
					// Out phase: the scale is pinned to the original and alpha goes from
					// effectAlpha toward 0. For example, at t = 0.75 with the defaults the ratio
					// is SmoothStep of 0.5, which gives alpha 0.075.
					if(time > effectWait + effectIn + effectOutWait){
						//out
						effect.gameObject.SetScale(effectOriginalData.scale, false);
						float ratio = Mathf.SmoothStep(0f, 1f, (time - effectWait - effectIn - effectOutWait)/effectOut);
						effect.gameObject.SetColor2DAlpha(
							Mathf.Lerp(effectOriginalData.alpha, effectEndData.alpha, ratio),
							false
					 	);
					 	
					 }else if(time > effectWait && time < effectWait + effectIn){
						//in
						float ratio = Mathf.SmoothStep(0f, 1f, (time - effectWait)/effectIn);
						effect.gameObject.SetScale(
							Vector3.Lerp(effectStartData.scale, effectOriginalData.scale, ratio),
							false
					 	);
					}
				}
			}
		}

		protected virtual void SaveOriginalData(){
			//image
			imageOriginalData.angle = 1f * image.transform.localEulerAngles;
			imageOriginalData.pos = 1f * image.transform.position;
			imageOriginalData.scale = 1f * image.transform.localScale;
			imageOriginalData.alpha = image.gameObject.GetColorAlpha();
			// A hidden or transparent image would make the fade-in target 0 and stay invisible, so
			// any alpha of 0 or less becomes 1.
			imageOriginalData.alpha = imageOriginalData.alpha <= 0 ? 1f : imageOriginalData.alpha;
			
			//effect
			effectOriginalData.angle = 1f * effect.transform.localEulerAngles;
			effectOriginalData.pos = 1f * effect.transform.position;
			effectOriginalData.scale = 1f * effect.transform.localScale;
			// The effect's peak alpha comes from effectAlpha, not from its current colour.
			effectOriginalData.alpha = effectAlpha;
		}
		
		protected virtual void InitStartData(){
			//image
			imageStartData.angle = 1f * image.transform.localEulerAngles;
			imageStartData.pos = 1f * image.transform.position;
			imageStartData.scale = 1f * image.transform.localScale;
			imageStartData.alpha = 0;
			
			//effect
			effectStartData.angle = 1f * effect.transform.localEulerAngles;
			effectStartData.pos = 1f * effect.transform.position;
			// Zero scale is the grow-in starting point, matching what StartTransition applies.
			effectStartData.scale = new Vector3(0, 0, 0);
			effectStartData.alpha = effectAlpha;
			
			effectEndData.angle = 1f * effect.transform.localEulerAngles;
			effectEndData.pos = 1f * effect.transform.position;
			effectEndData.scale = effect.transform.localScale;
			// The fade-out ends at fully transparent.
			effectEndData.alpha = 0;
		}

	}

}
