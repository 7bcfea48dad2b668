/*
 * Owns all units and bullets: per-type pools of inactive objects, lists of active friendlies and
 * enemies, and a queue of target-search requests. Update starts FindClosest whenever requests wait
 * and no search is running. FindClosest answers one request per wait through SetTarget. Get
 * methods reuse or create an object, Init it, list it as active and count it in spawnedUnits, and
 * Pool methods undo this. Init must run before any spawn because it creates spawnedUnits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game{
	public class UnitLogic : Base.BaseMonoBehaviour{
		/// <summary>
		/// Set in Awake, so it refers to the most recently awoken UnitLogic.
		/// </summary>
		public static UnitLogic instance = null;
		
		public GameObject prefabBullet, prefabSoldier, prefabDarkSoldier, prefabHeavy, prefabDarkHeavy;
		[HideInInspector]
		public List<GameElement> activeFriendlies = new List<GameElement>();
		[HideInInspector]
		public List<GameElement> activeEnemies = new List<GameElement>();
		[HideInInspector]
		public Queue<FindTargetElement> findTargetQueue = new Queue<FindTargetElement>();
		[HideInInspector]
		public bool lookingForTarget = false;
		public SpawnedUnits spawnedUnits;
		List<Bullet> bullets = new List<Bullet>();
		List<Soldier> soldiers = new List<Soldier>();
		List<DarkSoldier> darkSoldiers = new List<DarkSoldier>();
		List<Heavy> heavies = new List<Heavy>();
		List<DarkHeavy> darkHeavies = new List<DarkHeavy>();
		
		void Awake(){
			instance = this;
		}
		
		public void Init(){
			activeFriendlies = new List<GameElement>();
			activeEnemies = new List<GameElement>();
			// Stops an in-flight search so the new empty queue starts clean.
			StopCoroutine("FindClosest");
			lookingForTarget = false;
			findTargetQueue = new Queue<FindTargetElement>();
			// Every unit and bullet is parented here, so this destroys pooled and active objects
			// alike. The pools are cleared next because their entries are now destroyed.
			for(int i=0, max = transform.childCount;i<max;i++){
				Destroy(transform.GetChild(i).gameObject);
			}
			spawnedUnits = new SpawnedUnits();
			bullets.Clear();
			soldiers.Clear();
			darkSoldiers.Clear();
			heavies.Clear();
			darkHeavies.Clear();
		}
		
		public void PlaceLoadedUnits(List<UnitData> unitsData){
			if(unitsData != null){
				GameElement unit = null;
				// Restored units are spawned immediately live, then get their saved position, tile
				// and health. For example, maxHealth 40 with healthPercent 0.5 gives 20.
				foreach(UnitData ud in unitsData){
					if(ud.type == UnitType.SOLDIER){
						unit = GetSoldier(true);
						((Soldier)unit).time = ud.time;
					}
					if(ud.type == UnitType.DARK_SOLDIER){
						unit = GetDarkSoldier(true);
						((DarkSoldier)unit).time = ud.time;
					}
					if(ud.type == UnitType.DARK_HEAVY){
						unit = GetDarkHeavy(true);
						((DarkHeavy)unit).time = ud.time;
					}
					if(ud.type == UnitType.HEAVY){
						unit = GetHeavy(true);
						((Heavy)unit).time = ud.time;
					}
					unit.transform.position = new Vector3(ud.posX, ud.posY, unit.transform.position.z);
					unit.standingTile = TileLogic.instance.GetTile(ud.tilePosX, ud.tilePosY);
					unit.health = unit.maxHealth * ud.healthPercent;
					unit.UpdateHealthBar();
				}
			}
		}
		
		public void Update(){
			if(findTargetQueue.Count > 0 && !lookingForTarget){
				StartCoroutine("FindClosest");
			}
		}
		
		//Bullets
		public void PoolBullet(Bullet b){
			b.gameObject.SetActive(false);
			bullets.Add(b);
			b.StopAllCoroutines();
		}
		
		public Bullet GetBullet(BulletType type){
			Bullet b;
			// Takes the first pooled bullet and activates it before Init; a new bullet is
			// instantiated and parented here.
			if(bullets.Count > 0){
				b = bullets[0];
				bullets.Remove(b);
				b.gameObject.SetActive(true);
				b.Init(type);
			}else{
				b = Instantiate(prefabBullet).GetComponent<Bullet>();
				b.Init(type);
				b.transform.parent = gameObject.transform;
			}
			return b;
		}
		
		//Units
		public void PoolUnit(Unit u){
			// Dispatches on type to the matching pool, which also removes the unit from its active
			// list and decrements its count.
			switch(u.type){
				case UnitType.DARK_HEAVY: 		PoolDarkHeavy((DarkHeavy)u); 		break;
				case UnitType.DARK_SOLDIER: 	PoolDarkSoldier((DarkSoldier)u); 	break;
				case UnitType.SOLDIER: 			PoolSoldier((Soldier)u); 			break;
				case UnitType.HEAVY: 			PoolHeavy((Heavy)u); 				break;
			}
			u.StopAllCoroutines();
		}
		
		//Soldier
		public Soldier GetSoldier(bool immediate){
			Soldier s;
			// The unit is activated before Init because Init may start a coroutine, which Unity
			// refuses on an inactive object.
			if(soldiers.Count > 0){
				s = soldiers[0];
				soldiers.Remove(s);
				s.gameObject.SetActive(true);
			}else{
				s = Instantiate(prefabSoldier).GetComponent<Soldier>();
				s.transform.parent = gameObject.transform;
			}
			s.Init(immediate);
			activeFriendlies.Add(s);
			spawnedUnits.soldiers++;
			return s;
		}
		
		void PoolSoldier(Soldier s){
			s.gameObject.SetActive(false);
			soldiers.Add(s);
			activeFriendlies.Remove(s);
			spawnedUnits.soldiers--;
		}
		
		//Dark Soldier
		public DarkSoldier GetDarkSoldier(bool immediate){
			DarkSoldier s;
			if(darkSoldiers.Count > 0){
				s = darkSoldiers[0];
				darkSoldiers.Remove(s);
				s.gameObject.SetActive(true);
			}else{
				s = Instantiate(prefabDarkSoldier).GetComponent<DarkSoldier>();
				s.transform.parent = gameObject.transform;
			}
			s.Init(immediate);
			spawnedUnits.darkSoldiers++;
			activeEnemies.Add(s);
			return s;
		}
		
		void PoolDarkSoldier(DarkSoldier s){
			s.gameObject.SetActive(false);
			darkSoldiers.Add(s);
			activeEnemies.Remove(s);
			spawnedUnits.darkSoldiers--;
		}
		
		//Dark Heavy
		public DarkHeavy GetDarkHeavy(bool immediate){
			DarkHeavy s;
			if(darkHeavies.Count > 0){
				s = darkHeavies[0];
				darkHeavies.Remove(s);
				s.gameObject.SetActive(true);
			}else{
				s = Instantiate(prefabDarkHeavy).GetComponent<DarkHeavy>();
				s.transform.parent = gameObject.transform;
			}
			s.Init(immediate);
			spawnedUnits.darkHeavies++;
			activeEnemies.Add(s);
			return s;
		}
		
		void PoolDarkHeavy(DarkHeavy s){
			s.gameObject.SetActive(false);
			darkHeavies.Add(s);
			activeEnemies.Remove(s);
			spawnedUnits.darkHeavies--;
		}
		
		//Heavy
		public Heavy GetHeavy(bool immediate){
			Heavy s;
			if(heavies.Count > 0){
				s = heavies[0];
				heavies.Remove(s);
				s.gameObject.SetActive(true);
			}else{
				s = Instantiate(prefabHeavy).GetComponent<Heavy>();
				s.transform.parent = gameObject.transform;
			}
			s.Init(immediate);
			spawnedUnits.heavies++;
			activeFriendlies.Add(s);
			return s;
		}
		
		void PoolHeavy(Heavy s){
			s.gameObject.SetActive(false);
			heavies.Add(s);
			activeFriendlies.Remove(s);
			spawnedUnits.heavies--;
		}
		
		/// <summary>
		/// Drains the queue one request per wait. WaitForSeconds resumes no sooner than the next
		/// frame, so this is about one request per frame.
		/// </summary>
		IEnumerator FindClosest(){
			lookingForTarget = true;
			while(findTargetQueue.Count > 0){
				FindTargetElement q = findTargetQueue.Dequeue();
				if(q.element != null && q.element.alive){
					// Requests whose element is dead or has already been answered are skipped.
					if(q.element.lookingForTarget){
						GameElement closest = null;
						float distance = 0;
						// The candidate filters are: alive; a unit if onlyUnits is set; unblocked
						// and not heavy unless canBeBlocked is set; and within range unless range
						// is 0.
						List<GameElement> se = q.findEnemy ? activeEnemies : activeFriendlies;
						for(int i=0;i<se.Count;i++){
							GameElement e = se [i];
							if(e != null && e.alive){
								if(!q.onlyUnits || e.isUnit){
									if(q.canBeBlocked || (e.blockedBy == null && !e.isHeavy)){
										float diff = Utility.GameElementDistance(q.element, e);
										if(q.range == 0 || (diff <= q.range)){
											// A strict comparison keeps the earlier list entry on
											// equal distances.
											if(closest == null || diff < distance){
												closest = e;
												distance = diff;
											}
										}
									}
								}
							}
						}
						if(q.element != null && q.element.alive){
							// A null result still reaches SetTarget, which clears the element's
							// lookingForTarget.
							q.element.SetTarget(closest);
						}
					}
				}
				yield return new WaitForSeconds(0.01f);
			}
			lookingForTarget = false;
		}
		
		/// <summary>
		/// Called by a dying element while it is still alive. From its own side it finds three
		/// nearest replacements: any element, the nearest unit, and the nearest unblocked
		/// non-heavy. Every opponent aiming at it is then redirected: heavies to the unblocked
		/// non-heavy, non-units to the nearest unit, and units to the nearest of all. Distances are
		/// measured from the dying element, not from each attacker.
		/// </summary>
		public void ReplaceTarget(GameElement deadElement){
			if(deadElement != null && deadElement.alive){
				GameElement newTargetAll = null;
				float distanceAll = 0;
				GameElement newTargetUnit = null;
				float distanceUnit = 0;
				GameElement newTargetNotBlocked = null;
				float distanceNotBlocked = 0;
				GameElement e;
				List<GameElement> me = deadElement.tag == "Friendly" ? activeFriendlies : activeEnemies;
				for(int j=0;j<me.Count;j++){
					e = me[j];
					if(e != null && e.alive){
						if(e != deadElement){
							float diff = Utility.GameElementDistance(deadElement, e);
							if(newTargetAll == null || diff < distanceAll){
								newTargetAll = e;
								distanceAll = diff;
							}
							if(e.isUnit){
								if(newTargetUnit == null || diff < distanceUnit){
									newTargetUnit = e;
									distanceUnit = diff;
								}
							}
							if(e.blockedBy == null && !e.isHeavy){
								if(newTargetNotBlocked == null || diff < distanceNotBlocked){
									newTargetNotBlocked = e;
									distanceNotBlocked = diff;
								}
							}
						}
					}
				}
				List<GameElement> se = deadElement.tag == "Friendly" ? activeEnemies : activeFriendlies;
				for(int i=0;i<se.Count;i++){
					e = se [i];
					if(e != null && e.alive){
						if(e.target == deadElement){
							if(e.isHeavy){
								e.SetTarget(newTargetNotBlocked);
							}else if(!e.isUnit){
								e.SetTarget(newTargetUnit);
							}else{
								e.SetTarget(newTargetAll);
							}
						}
					}
				}
			}
		}
	}
}
