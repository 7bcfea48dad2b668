using UnityEngine;

namespace Game{
	/// <summary>
	/// Pooled shot: flies to its target's bulletTarget at bullet_speed tiles per second, deals its
	/// damage there and returns to the pool. A target that dies or goes away first also sends it
	/// back.
	/// </summary>
	public class Bullet : Base.BaseMonoBehaviour{
		[HideInInspector]
		public BulletType type;
		[HideInInspector]
		public GameElement target;
		[HideInInspector]
		public GameElement parent;
		[HideInInspector]
		public int damage;
		
		public void Init(BulletType type){
			this.type = type;
		}
		
		void Update(){
			if(target == null || !target.alive){
				UnitLogic.instance.PoolBullet(this);
				return;
			}
			Vector2 from = transform.position;
			Vector2 to = target.bulletTarget.transform.position;
			float step = LevelLogic.instance.config.bullet_speed * UILogic.instance.config.tileSizeX * (LevelLogic.instance.gameStarted ? Time.deltaTime : 0);
			if((to - from).magnitude <= step){
				transform.position = new Vector3(to.x, to.y, transform.position.z);
				target.TakeDamage(damage);
				UnitLogic.instance.PoolBullet(this);
			}else{
				Vector2 pos = from + (to - from).normalized * step;
				transform.position = new Vector3(pos.x, pos.y, transform.position.z);
			}
		}
	}
}
