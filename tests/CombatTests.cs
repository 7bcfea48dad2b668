/*
 * Combat and decay tests that start from a developer-booted attack or classic game and then lay
 * out structures at fixed grid cells with key-held taps through Place. Barracks spawns are driven
 * by key presses and counted through UnitLogic. Damage, decay and regeneration are checked against
 * ConfigLevel values. BulletOf finds the live bullet fired by a given unit or structure, and
 * several tests poll it with Play.Until.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Game;
using Xunit;

namespace Tests
{
    public class CombatTests
    {
        static ConfigLevel Config => LevelLogic.instance.config;
        static UnitLogic Units => UnitLogic.instance;
        /// <summary>
        /// Takes grid coordinates, which the summaries tie to the sage positions of each mode.
        /// </summary>
        static Tile At(int x, int y) => TileLogic.instance.GetTile(x, y);

        /// <summary>An attack normal game (sage 3,3, dark sage 6,6 ringed by dark altars) past its dialogs.</summary>
        static void Attack()
        {
            Play.Boot(developer: true);
            Play.Do("key F5", "key F6");
            Play.StartGame("Attack", "Normal");
            Play.Do("press IntroContinue", "press DarkSageContinue");
        }

        /// <summary>A classic normal game (sage 6,6) past its intro.</summary>
        static void Classic()
        {
            Play.Boot(developer: true);
            Play.Do("key F5");
            Play.StartGame("Classic", "Normal");
            Play.Do("press IntroContinue");
        }

        static Tile Place(string key, int x, int y)
        {
            // The key is held only for the tap and then released, so it affects just this one
            // placement; the tile at that spot is returned.
            Play.Do("down " + key, "tap " + x + " " + y, "up " + key);
            return At(x, y);
        }

        /// <summary>
        /// Only active bullets count, so a pooled bullet from an earlier shot is not taken for a
        /// new one.
        /// </summary>
        static Bullet BulletOf(GameElement parent) => UnityEngine.Object.FindObjectsOfType<Bullet>().FirstOrDefault(b => b.parent == parent && b.gameObject.activeSelf);

        [Fact]
        public void InAttackGamesEveryThirdBarracksSpawnIsAHeavyThatGrabsAndEatsItsTarget()
        {
            Attack();
            Place("Alpha7", 4, 3);
            // By the counts asserted next, four presses give two soldiers and no heavy.
            Play.Do("key N", "key N", "key N", "key N");
            Assert.Equal(2, Units.spawnedUnits.soldiers);
            Assert.Equal(0, Units.spawnedUnits.heavies);
            // After the waits, key V and two more presses, the next spawn is a heavy and the
            // soldier count reads 0.
            Play.Do("wait 1", "key V", "wait 1", "key N", "key N");
            Assert.Equal(0, Units.spawnedUnits.soldiers);
            Heavy heavy = Units.activeFriendlies.OfType<Heavy>().Single();
            Vector3 start = heavy.transform.position;

            // Polls until the heavy has a target that it is blocking, which is the grab.
            Assert.True(Play.Until(() => heavy.target != null && heavy.target.blockedBy == heavy, 20));
            GameElement prey = heavy.target;
            Assert.NotEqual(start, heavy.transform.position);
            float health = prey.health;
            Assert.True(Play.Until(() => prey.health < health, 3));
            Assert.Equal(health - Config.heavy_damagePerCycle, prey.health);
            // The heavy does its damage without firing any bullet.
            Assert.Null(BulletOf(heavy));
        }

        [Fact]
        public void ASoldierWalksTheRoadsToTheNearestEnemyAndShootsIt()
        {
            Attack();
            Place("Alpha7", 2, 2);
            Play.Do("key N", "key N");
            Soldier soldier = Units.activeFriendlies.OfType<Soldier>().Single();
            Vector3 start = soldier.transform.position;

            Bullet bullet = null;
            Assert.True(Play.Until(() => (bullet = BulletOf(soldier)) != null, 20));
            GameElement target = soldier.target;
            Assert.Equal(BulletType.SOLDIER, bullet.type);
            Assert.Same(target, bullet.target);
            Assert.NotEqual(start, soldier.transform.position);
            float health = target.health;
            Assert.True(Play.Until(() => !bullet.gameObject.activeSelf, 3));
            Assert.Equal(health - Config.soldier_damagePerCycle, target.health);
        }

        [Fact]
        public void OutsideAttackGamesTheHeavyTurnSpawnsASoldier()
        {
            Classic();
            Place("Alpha7", 6, 5);
            // Six presses give three soldiers and no heavy, so outside attack games the third
            // spawn stays a soldier.
            Play.Do("key N", "key N", "key N", "key N", "key N", "key N");
            Assert.Equal(3, Units.spawnedUnits.soldiers);
            Assert.Equal(0, Units.spawnedUnits.heavies);
        }

        [Fact]
        public void ADarkProtectorShootsFriendlyUnitsInRange()
        {
            Classic();
            Tile tower = Place("Alpha9", 9, 6);
            Place("Alpha7", 6, 5);
            Play.Do("key N", "key N");
            Soldier soldier = Units.activeFriendlies.OfType<Soldier>().Single();

            Bullet bullet = null;
            Assert.True(Play.Until(() => (bullet = BulletOf(tower)) != null, 20));
            Assert.Equal(BulletType.DARK_PROTECTOR, bullet.type);
            Assert.Same(soldier, bullet.target);
            float health = soldier.health;
            Assert.True(Play.Until(() => !bullet.gameObject.activeSelf, 3));
            // Allows up to half a point of loss beyond one dark protector hit during the wait.
            Assert.InRange(health - soldier.health, Config.darkProtector_damagePerCycle, Config.darkProtector_damagePerCycle + 0.5f);
        }

        [Fact]
        public void StructuresDecayWhenCutOffOrOnEnemyGroundAndRegenerateOnceReconnected()
        {
            Classic();
            Place("Alpha1", 6, 7);
            Tile cut = Place("Alpha2", 6, 8);
            Place("Alpha1", 6, 5);
            Tile besieged = Place("Alpha2", 6, 4);
            Play.Do("wait 3");
            Assert.Equal(cut.maxHealth, cut.health);
            Assert.Equal(besieged.maxHealth, besieged.health);

            Place("Delete", 6, 7);
            Place("Alpha8", 7, 4);
            Play.Do("wait 2.1");
            // Two decay ticks, each taking decay_amount of max health: with max health 100 and
            // decay 0.05 the loss is 10, for both the cut-off tile and the besieged one.
            float lost = 2 * Config.decay_amount * cut.maxHealth;
            Assert.Equal(cut.maxHealth - lost, cut.health, 3);
            Assert.Equal(besieged.maxHealth - lost, besieged.health, 3);

            Place("Alpha1", 6, 7);
            float health = cut.health;
            // Waiting just short of regeneration_wait leaves health unchanged; the next 1.5 s must
            // start the regeneration.
            Play.Do("wait " + (Config.regeneration_wait - 0.2f).ToString(CultureInfo.InvariantCulture));
            Assert.Equal(health, cut.health);
            Play.Do("wait 1.5");
            Assert.True(cut.health > health);
            Play.Do("wait 3");
            Assert.Equal(cut.maxHealth, cut.health);
            // The besieged structure keeps decaying because it still stands on enemy ground.
            Assert.True(besieged.health < besieged.maxHealth - lost);
        }

        [Fact]
        public void FriendlyUnitsLoseHealthEachSecondOnDarkGround()
        {
            Classic();
            Place("Alpha8", 9, 4);
            Tile barracks = Place("Alpha7", 9, 3);
            Assert.True(barracks.IsEnemyTile());
            Play.Do("key N", "key N");
            Soldier soldier = Units.activeFriendlies.OfType<Soldier>().Single();
            // The new soldier is given up to a second to become alive before its health is read.
            Assert.True(Play.Until(() => soldier.alive, 1));
            float health = soldier.health;

            Play.Do("wait 2");

            // Two seconds on dark ground should cost twice darkTile_damage, with a tolerance of
            // 0.1.
            Assert.InRange(health - soldier.health, 2 * Config.darkTile_damage - 0.1f, 2 * Config.darkTile_damage + 0.1f);
        }

        [Fact]
        public void HittingTheDarkSageAtFullHealthBlastsAwayEveryFriendlyUnit()
        {
            Attack();
            Place("Alpha7", 4, 3);
            Play.Do("key N", "key N", "key N", "key N", "wait 1");
            Assert.Equal(2, Units.activeFriendlies.Count(u => u.isUnit && u.alive));
            Tile darkSage = At(6, 6);

            // Two direct hits stand in for soldier shots at the dark sage, which the summary gives
            // as starting at full health.
            darkSage.TakeDamage(Config.soldier_damagePerCycle);
            darkSage.TakeDamage(Config.soldier_damagePerCycle);
            Play.Do("wait 0.1");
            SeederBlast blast = UnityEngine.Object.FindObjectsOfType<SeederBlast>().Single();
            Assert.True(blast.dark);
            Play.Do("wait 3.5");

            Assert.DoesNotContain(Units.activeFriendlies, u => u.isUnit);
            // Only units are blasted away; the barracks and the sage tile keep their types.
            Assert.Equal(TileType.BARRACKS, At(4, 3).type);
            Assert.Equal(TileType.SAGE, At(3, 3).type);
        }
    }
}
