/*
 * Base behaviour for combat units. Each frame, a live and unblocked unit queues a periodic target
 * search with UnitLogic and walks along road tiles toward its target. Once in range with a direct
 * road path, it attacks once per cycle. Subclasses set stats in Init and land the hit in Shoot. A
 * heavy locks a non-heavy target by setting its blockedBy, which freezes that target's Update, and
 * snaps onto it. On death the unit passes its attackers to UnitLogic.ReplaceTarget, plays the
 * death state, and returns to the pool 0.75 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game{
	public abstract class Unit : GameElement{
		[HideInInspector]
		public UnitType type;
		
		protected int life;
		protected float speed;
		protected float range;
		/// <summary>
		/// Seconds per attack. time is compared against it, so an attack is due once time reaches
		/// cycle.
		/// </summary>
		protected int cycle;
		[HideInInspector]
		public float time;
		
		/// <summary>
		/// Seconds since the last search request. A search is queued once it reaches
		/// config.unitSearchForTargetTime.
		/// </summary>
		protected float searchTime;
		protected float moveTileTime;
		protected Animator animator;
		protected Vector2 direction = new Vector2(0,0);
		protected Vector2 toPos = new Vector2();
		protected bool updateDirection = true;
		protected Tile lastTargetTile;
		protected SpriteRenderer spriteRenderer;
		/// <summary>
		/// Interval between standing-tile refreshes while moving, randomised per unit in Init.
		/// </summary>
		float moveTime;
		/// <summary>
		/// Random per-unit displacement added to path waypoints so units on the same tile do not
		/// stack exactly.
		/// </summary>
		Vector2 offset = new Vector2();
		
		void Awake(){
			spriteRenderer = GetComponent<SpriteRenderer>();
			animator = GetComponent<Animator>();
		}
		
		public virtual void Init(bool immediate){
			alive = false;
			moved = true;
			target = null;
			time = 0;
			blockedBy = null;
			
			// moveTime falls between 0.5 and 1.0 s.
			moveTime = 0.5f + (Random.value * 0.5f);
			// Each axis is shifted by up to a quarter tile in either direction; for example, with
			// tileSizeX 1.0 the x offset lies between -0.25 and 0.25.
			offset = new Vector2(
				UILogic.instance.config.tileSizeX * Random.value / 4 * (Random.value < 0.5f ? 1 : -1),
				UILogic.instance.config.tileSizeY * Random.value / 4 * (Random.value < 0.5f ? 1 : -1)
			);
			// Setting searchTime to the full interval makes the first live Update queue a search
			// at once.
			searchTime = LevelLogic.instance.config.unitSearchForTargetTime;
			moveTileTime = 0;
			lookingForTarget = false;
			updateDirection = true;
			
			UpdateOrderOnLayer();
			
			// A pooled unit may still hold WaitToDie or WaitToShoot from its previous life;
			// stopping them prevents a stale re-pool or shot.
			StopAllCoroutines();
			// In the animator, AnimState 0 is set while spawning, 1 when idle, 2 while moving, 3
			// on attack and 4 on death. An immediate unit is live at once; otherwise it becomes
			// live after 0.75 s.
			if(immediate){
				if(animator.isInitialized && animator.runtimeAnimatorController != null){
					animator.SetInteger("AnimState", 1);
				}
				alive = true;
			}else{
				if(animator.isInitialized && animator.runtimeAnimatorController != null){
					animator.SetInteger("AnimState", 0);
				}
				StartCoroutine("WaitToLive");
			}
		}
		
		IEnumerator WaitToLive(){
			yield return new WaitForSeconds(0.75f);
			alive = true;
		}
		
		void Update(){
			// moved is true only on frames where Move refreshed the standing tile.
			moved = false;
			// A unit whose blockedBy is set, such as one held by a heavy, does nothing at all
			// until it is released.
			if(!blockedBy && alive && LevelLogic.instance.gameStarted){
				time += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
				// A friendly standing on an enemy tile loses darkTile_damage per second.
				if(standingTile != null && tag == "Friendly" && standingTile.IsEnemyTile()){
					TakeDamage(LevelLogic.instance.config.darkTile_damage * (LevelLogic.instance.gameStarted ? Time.deltaTime : 0));
				}
				if(!lookingForTarget){
					bool findTarget = true;
					// A heavy that is already clamped onto its target does not search again.
					if(isHeavy && target != null && target.blockedBy == this){
						findTarget = false;
					}
					searchTime += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
					if(findTarget && searchTime >= LevelLogic.instance.config.unitSearchForTargetTime){
						// lookingForTarget stays true until SetTarget answers, so only one request
						// per unit is queued at a time. Heavies pass canBeBlocked false, so they
						// are only offered unblocked, non-heavy targets.
						lookingForTarget = true;
						searchTime = 0;
						UnitLogic.instance.findTargetQueue.Enqueue(new FindTargetElement(this, tag == "Friendly", !isHeavy, false, 0));
					}
				}
				
				// A heavy drops a target that some other element has already clamped.
				if(isHeavy && target != null && target.blockedBy != this && target.blockedBy != null){
					target = null;
				}
				if(target != null && target.alive){
					float dist = Utility.GameElementDistance(this, target);
					if(dist <= range && TileLogic.instance.FindDirectPathInRoad(standingTile, target.standingTile, new List<Tile>())){
						if(time >= cycle){
							// Faces the sprite toward the target.
							spriteRenderer.flipX = target.bulletTarget.transform.position.x > bulletTarget.transform.position.x;
							if(isHeavy){
								// The heavy claims the target and moves onto its bulletTarget
								// point. UpdateOrderOnLayer then draws it 3 above the target's
								// tile.
								target.blockedBy = this;
								SetCenter2D(new Vector3(target.bulletTarget.transform.position.x, target.bulletTarget.transform.position.y));
								UpdateOrderOnLayer();
							}
							if(animator.isInitialized && animator.runtimeAnimatorController != null){
								animator.SetInteger("AnimState", 3);
							}
							// Restarting WaitToShoot keeps at most one pending hit.
							StopCoroutine("WaitToShoot");
							StartCoroutine("WaitToShoot");
							// Subtracting the cycle keeps any overshoot. For example, with cycle 2
							// and time 2.3, the next attack comes 1.7 s later.
							time -= cycle;
						}
					}else{
						Move();
						// Time is capped at one cycle while walking, so a long approach cannot
						// bank several attacks. For example, with cycle 2 and time 5 on arrival,
						// the unit attacks once and time drops to 0.
						if(time > cycle){
							time = cycle;
						}
					}
				}else{
					if(time > cycle){
						time = cycle;
					}
					// With no live target the search interval counts as elapsed, so a new search
					// is queued on the next frame.
					searchTime = LevelLogic.instance.config.unitSearchForTargetTime;
					if(animator.isInitialized && animator.runtimeAnimatorController != null){
						animator.SetInteger("AnimState", 1);
					}
					target = null;
				}
			}
		}
		
		IEnumerator WaitToShoot(){
			// The hit lands 0.38 s after the attack state starts, and only if the target is still
			// alive. Non-heavies return to idle 1 s later, while heavies stay in the attack state.
			yield return new WaitForSeconds(0.38f);
			if(target != null && target.alive){
				Shoot();
			}
			if(!isHeavy){
				yield return new WaitForSeconds(1f);
				if(animator.isInitialized && animator.runtimeAnimatorController != null){
					animator.SetInteger("AnimState", 1);
				}
			}
		}
		
		void UpdateOrderOnLayer(){
			if(spriteRenderer != null){
				// A clamped heavy sorts by its target's tile; any other unit sorts by its own y
				// position.
				if(isHeavy && target != null && target.blockedBy == this){
					spriteRenderer.sortingOrder = target.standingTile.order + 3;
				}else{
					spriteRenderer.sortingOrder = Utility.GetSortingOrder(transform.position.y);
				}
			}
		}
		
		void Move(){
			// The path is recomputed only when updateDirection was set by Init, SetTarget or a
			// standing-tile change, or when the target's tile differs from lastTargetTile.
			if(updateDirection || target.standingTile != lastTargetTile){
				updateDirection = false;
				
				List<Tile> path = TileLogic.instance.FindPathInRoad(standingTile, target.standingTile);
				if(path != null && path.Count > 0 && path[0] != null){
					// Heads for the first tile of the path plus this unit's offset.
					toPos = path[0].GetPosXY() + offset;
					direction = Utility.GetDirection(transform.position, toPos);
					spriteRenderer.flipX = direction.x > 0;
					// The step is scaled per axis by the absolute direction component, speed and
					// tile size. MoveTowards then moves each axis independently without
					// overshooting toPos.
					direction.x = Mathf.Abs(direction.x) * speed * UILogic.instance.config.tileSizeX;
					direction.y = Mathf.Abs(direction.y) * speed * UILogic.instance.config.tileSizeY;
				}else{
					// With no path the unit stands still at its own position.
					direction = Vector2.zero;
					toPos = GetPosXY();
				}
			}
			
			Vector2 newPos = new Vector2();
			
			newPos.x = Mathf.MoveTowards(transform.position.x, toPos.x, direction.x * (LevelLogic.instance.gameStarted ? Time.deltaTime : 0));
			newPos.y = Mathf.MoveTowards(transform.position.y, toPos.y, direction.y * (LevelLogic.instance.gameStarted ? Time.deltaTime : 0));
			transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
			
			moveTileTime += LevelLogic.instance.gameStarted ? Time.deltaTime : 0;
			// The standing tile is refreshed every moveTime seconds by raycast rather than every
			// frame.
			if(moveTileTime > moveTime){
				moved = true;
				UpdateStandingTile();
				moveTileTime = 0;
			}
			
			if(animator.isInitialized && animator.runtimeAnimatorController != null){
				animator.SetInteger("AnimState", 2);
			}
			
			UpdateOrderOnLayer();
		}
		
		protected virtual void Shoot(){
			
		}
		
		/// <summary>
		/// A null target or a non-live unit is ignored, but lookingForTarget is always cleared so
		/// the unit can queue another search. A heavy takes only non-heavy targets, and only while
		/// it is not clamped onto its current target. Switching targets cancels any pending hit.
		/// </summary>
		public override void SetTarget(GameElement t){
			if(alive && t != null){
				if(t != target || target == null || !target.alive){
					if(!isHeavy || (!t.isHeavy && (target == null || target.blockedBy != this))){
						StopCoroutine("WaitToShoot");
						target = t;
						updateDirection = true;
					}
				}
			}
			lookingForTarget = false;
		}
		
		public override void TakeDamage(float damage){
			// Damage to a dead unit, or one already at 0 health, is ignored.
			if(alive && health > 0){
				health -= damage;
				if(health <= 0){
					health = 0;
					// ReplaceTarget must run before alive is cleared, because it only acts on a
					// live element. It redirects everything that was targeting this unit.
					UnitLogic.instance.ReplaceTarget(this);
					alive = false;
					// A dying heavy releases the unit it was clamping, and this unit's own block
					// is cleared.
					if(isHeavy && target != null && target.blockedBy == this){
						target.blockedBy = null;
					}
					blockedBy = null;
					
					// Cancels any pending shot or spawn delay before the death state.
					StopAllCoroutines();
					if(animator.isInitialized && animator.runtimeAnimatorController != null){
						animator.SetInteger("AnimState", 4);
					}
					StartCoroutine("WaitToDie");
				}
				UpdateHealthBar();
				UpdateProgressBar();
			}
		}
		
		IEnumerator WaitToDie(){
			yield return new WaitForSeconds(0.75f);
			// After the 0.75 s death state the unit goes back to UnitLogic's pool.
			UnitLogic.instance.PoolUnit(this);
		}
		
		void UpdateStandingTile(){
			// A raycast with a zero direction acts as a point query at the unit's position. No hit
			// leaves the standing tile unchanged.
			RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero);
			if(hit){
				Tile t = hit.transform.gameObject.GetComponent<Tile>();
				if(t != null){
					if(t != standingTile){
						updateDirection = true;
						standingTile = t;
					}
				}else{
					// Hitting something other than a Tile while having no standing tile costs 100
					// health.
					if(standingTile == null){
						TakeDamage(100);
					}
				}
			}
		}
	}
}
