/*
 * Runs weapons, enemy brains, bosses and traps through stepped frames and checks their numbers and
 * timing against values traced from the settings each test gives them. The static helpers build
 * each subject the way the game does: a weapon parented to the player and initialized, fixed
 * damage and speed ratios, a two-state enemy brain, or a trap loaded from the level prefabs and
 * armed. Time moves only through EngineLoop steps, Seconds and At, so every expected position,
 * angle or on/off state follows from the configured speeds, delays and durations. Each test begins
 * with StartRun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using Xunit;

public class WeaponsAiBossTrapTests : CombatTest
{
    /// <summary>The weapon of that data entry in the player's hands, set up as a skill's copy of it
    /// is: owner, then Initialization.</summary>
    static T Equip<T>(int weaponData) where T : Weapon
    {
        // The cast needs the data entry to hold a weapon of type T, or it throws; the copy becomes
        // a child of the player.
        var weapon = UnityEngine.Object.Instantiate((T)WeaponManager.GetWeaponData(weaponData).EquippableWeapon, Player.transform);
        weapon.SetOwner(Player, Player.CharacterHandleWeapon);
        weapon.Initialization();
        return weapon;
    }

    /// <summary>The ratios an artifact, a skill and the character put on a weapon.</summary>
    static void Boost(Weapon weapon)
    {
        // The two damage ratios add to 1 and the skill ratio multiplies the sum, while the attack
        // speed ratio shortens the delay between uses, as the tests below work out.
        weapon.DamageCausedRatio = 0.2f;
        weapon.SkillDamageCausedRatio = 1.2f;
        weapon.AttackSpeedRatio = 0.2f;
        Player.CharacterHandleWeapon.DamageCausedRatio = 0.1f;
    }

    [Fact]
    public void TheLaserGunFiresAScaledBeamAndWeakShotsWhenEmpty()
    {
        StartRun();
        var gun = Equip<ScaleLaserWeapon>(6);
        Boost(gun);

        // Damage 8 x (1 + 0.2 + 0.1) x 1.2 = 12.48, one shot each 0.45 x (1 - 0.2) s.
        gun.WeaponInputStart();
        // One frame lets the shot spawn, and Single fails unless exactly one beam exists.
        EngineLoop.Step();
        var beam = UnityEngine.Object.FindObjectsOfType<ScaleLaser>().Single();
        var touch = beam.GetComponent<DamageOnTouch>();
        // DamageCaused is a whole number, so 12.48 is stored as 12.
        Assert.Equal((12, Player.gameObject), (touch.DamageCaused, touch.Owner));
        // 0.45 x 0.8 = 0.36, compared to four decimals.
        Assert.Equal(0.36f, gun.TimeBetweenUses, 4);
        Assert.Equal(74, gun.WeaponAmmo.CurrentAmmoAvailable);
        // Nothing in its way: the beam reaches 43 units and widens along its curve.
        Assert.Equal(new Vector2(43, 1), beam.GetComponent<BoxCollider2D>().size);
        Seconds(0.1f);
        // At 0.1 s the width is mid-curve, somewhere between 0.3 and 0.7.
        Assert.InRange(beam.Scaler_Center.localScale.y, 0.3f, 0.7f);
        Seconds(0.15f);
        Assert.Equal(new Vector3(43, 1, 1), beam.Scaler_Center.localScale);
        // Each burst lasts 0.3 s.
        Seconds(0.06f);
        // 0.31 s after the shot, past the 0.3 s burst.
        Assert.False(beam.gameObject.activeSelf);

        // Empty, it shows the mark and fires the pool's plain bullets at half damage, half as often.
        gun.WeaponAmmo.CurrentAmmoAvailable = 0;
        // Ammo is emptied directly, and up to 50 frames are allowed for the mark to show.
        Assert.True(EngineLoop.StepUntil(() => Player.CharacterHandleWeapon.NoAmmo.activeSelf, 50));
        // Exactly one plain bullet sits in the pool, with 12.48 / 2 = 6.24 stored as 6.
        var bullet = LevelManager.Instance.GamePool.GetComponentsInChildren<Projectile>().Single();
        Assert.Equal(6, bullet.GetComponent<DamageOnTouch>().DamageCaused);
        // Half as often doubles the delay: 0.36 x 2 = 0.72.
        Assert.Equal(0.72f, gun.TimeBetweenUses, 4);
        gun.WeaponInputStop();
        Seconds(1);
        Assert.Equal(Weapon.WeaponStates.WeaponIdle, gun.WeaponState.CurrentState);
    }

    [Fact]
    public void TheLaserCannonHoldsItsBeamUntilReleasedOrThePlayerDies()
    {
        StartRun();
        var cannon = Equip<LaserWeapon>(41);
        Boost(cannon);
        // The laser object is taken from the cannon's pooler up front, so the test watches the
        // object the cannon turns on.
        var beam = cannon.GetComponent<MMSimpleObjectPooler>().GetPooledGameObject().GetComponent<Laser>();

        // Damage 10 x (1 + 0.2 + 0.1) x 1.2 = 15.6; the beam stays on, 43 units long, while held.
        cannon.WeaponInputStart();
        Seconds(0.5f);
        Assert.True(beam.gameObject.activeSelf);
        // 15.6 becomes 16, so damage is rounded rather than cut off.
        Assert.Equal(16, beam.GetComponent<DamageOnTouch>().DamageCaused);
        Assert.Equal(new Vector2(43, 1), beam.GetComponent<BoxCollider2D>().size);
        Assert.Equal(new Vector3(43, 1, 1), beam.Scaler.localScale);
        Assert.Equal(Weapon.WeaponStates.WeaponContinuousAttacking, cannon.WeaponState.CurrentState);
        cannon.WeaponInputStop();
        // Two frames after release are enough for the beam to go off and the weapon to go idle.
        EngineLoop.Step(2);
        Assert.False(beam.gameObject.activeSelf);
        Assert.Equal(Weapon.WeaponStates.WeaponIdle, cannon.WeaponState.CurrentState);

        cannon.WeaponInputStart();
        EngineLoop.Step();
        Assert.True(beam.gameObject.activeSelf);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.PlayerDeath);
        // No frame is stepped, so the death event turns the beam off while the event is handled.
        Assert.False(beam.gameObject.activeSelf);
    }

    /// <summary>An enemy with a brain: it lurks unseen and wanders until the player is within 5 and
    /// in sight, then shows itself and walks at them.</summary>
    static (Character enemy, AIBrain brain) Hunter(Vector3 at)
    {
        var enemy = SpawnEnemy(0, at);
        var go = enemy.gameObject;
        // The stealth and show-up actions act on this Model child: the test later finds its
        // SpriteRenderer disabled and the shadow under it active.
        var model = new GameObject("Model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<SpriteRenderer>();
        new GameObject("AdventurerShadow").transform.SetParent(model.transform, false);
        go.AddComponent<CharacterMovement>().WalkSpeed = 3;
        var sees = go.AddComponent<AIDecisionDistanceToTargetAndHitRadius>();
        sees.Distance = 5;
        sees.ComparisonMode = AIDecisionDistanceToTargetAndHitRadius.ComparisonModes.LowerThan;
        var brain = go.GetComponent<AIBrain>();
        brain.Target = Player.transform;
        // Builds one state with its actions and a single transition.
        AIState State(string name, AITransition transition, params AIAction[] actions)
        {
            var state = new AIState { StateName = name };
            foreach (var action in actions) state.Actions.Add(action);
            state.Transitions.Add(transition);
            return state;
        }
        var wander = go.AddComponent<AIActionMoveRandomlySpeedBase2D>();
        wander.SpeedBase = 2;
        var chase = go.AddComponent<AIActionMoveTowardsTargetSpeedBase2D>();
        chase.SpeedBase = 4;
        // Lurk wanders at speed base 2 while hidden and moves to Chase when the decision is true;
        // Chase walks at speed base 4 while showing itself and goes back to Lurk when it is false.
        brain.States.Add(State("Lurk", new AITransition { Decision = sees, TrueState = "Chase" }, wander, go.AddComponent<AIActionStealth2D>()));
        brain.States.Add(State("Chase", new AITransition { Decision = sees, FalseState = "Lurk" }, chase, go.AddComponent<AIActionShowUpFromStealth2D>()));
        // The brain is reset once both states are in place, so it starts from them with Lurk
        // first.
        brain.ResetBrain();
        EngineLoop.Step();
        return (enemy, brain);
    }

    [Fact]
    public void AnEnemyBrainChasesThePlayerItSeesNearAndLosesThemWhenTheyDie()
    {
        StartRun();
        // 8 units away, beyond the decision's distance of 5.
        var (enemy, brain) = Hunter(Player.transform.position + new Vector3(8, 0));
        var start = enemy.transform.position;
        Seconds(1);
        Assert.Equal("Lurk", brain.CurrentState.StateName);
        Assert.True(brain.IsStealth);
        Assert.False(enemy.transform.Find("Model").GetComponent<SpriteRenderer>().enabled);
        // Wandering has moved it away from where it spawned.
        Assert.NotEqual(start, enemy.transform.position);

        // Within 5, with nothing in the way: it shows itself and closes in.
        enemy.transform.position = Player.transform.position + new Vector3(3, 3);
        EngineLoop.Step();
        Assert.Equal("Chase", brain.CurrentState.StateName);
        Assert.False(brain.IsStealth);
        Assert.True(enemy.transform.Find("Model/AdventurerShadow").gameObject.activeSelf);
        float distance = Vector3.Distance(enemy.transform.position, Player.transform.position);
        Seconds(0.3f);
        // It must close more than 1 unit in 0.3 s.
        Assert.True(Vector3.Distance(enemy.transform.position, Player.transform.position) < distance - 1);

        // A dying player is seen by no one.
        GameManager.IsDying = true;
        EngineLoop.Step();
        Assert.Equal("Lurk", brain.CurrentState.StateName);
        GameManager.IsDying = false;
    }

    [Fact]
    public void AShooterKeepsToItsRangeUnlessItsWeaponIsBusy()
    {
        StartRun();
        var enemy = SpawnEnemy(0, Player.transform.position + new Vector3(8, 0));
        var gun = new GameObject("Gun").AddComponent<Weapon>();
        gun.transform.SetParent(enemy.transform, false);
        // The enemy gets a bare Weapon as its current weapon, which the decision reads the state
        // of.
        enemy.gameObject.AddComponent<CharacterHandleWeapon>().CurrentWeapon = gun;
        var inRange = enemy.gameObject.AddComponent<AIDecisionDistanceToTargetByWeaponState>();
        inRange.Distance = 5;
        inRange.ComparisonMode = AIDecisionDistanceToTargetByWeaponState.ComparisonModes.LowerThan;
        var brain = enemy.GetComponent<AIBrain>();
        brain.Target = Player.transform;
        var state = new AIState { StateName = "Aim" };
        // The transition has no target states, and the test calls Decide directly.
        state.Transitions.Add(new AITransition { Decision = inRange });
        brain.States.Add(state);
        brain.ResetBrain();
        EngineLoop.Step();

        // At 8 with an idle weapon, the distance alone decides: false.
        Assert.False(inRange.Decide());
        gun.WeaponInputStart();
        EngineLoop.Step();
        Assert.Equal(Weapon.WeaponStates.WeaponDelayBetweenUses, gun.WeaponState.CurrentState);
        // While the weapon waits between uses, the decision holds true even at 8, so a busy
        // shooter does not give chase.
        Assert.True(inRange.Decide());
        gun.WeaponInputStop();
        Seconds(1);
        // After release and a second the weapon is idle again, and the decision falls back to
        // distance.
        Assert.False(inRange.Decide());
        enemy.transform.position = Player.transform.position + new Vector3(3, 0);
        // At 3, inside 5, it is true.
        Assert.True(inRange.Decide());
    }

    [Fact]
    public void Boss10NeverRepeatsAnAttackAndItsAnimationEventsRunThem()
    {
        StartRun();
        // The prefab at index 9 carries Boss10, placed 10 above the player.
        var boss = Spawn(Map.BossPrefabs[9], Player.transform.position + new Vector3(0, 10)).GetComponent<Boss10>();
        var animation = boss.GetComponentInChildren<BossAnimationEvent>();
        var animator = boss.GetComponent<Character>()._animator;
        var types = new List<int>();
        // Twelve attacks are enough to see every attack type.
        for (int i = 0; i < 12; i++)
        {
            boss.Attack();
            Assert.True(boss._isAttacking);
            // The animator's AttackingType float is the attack type plus one.
            Assert.Equal(boss._attackingType + 1, animator.GetFloat("AttackingType"));
            animation.OnAttacking();
            // OnAttacking spawns the effect numbered by that same 1-based type.
            Assert.NotNull(GameObject.Find("prefab_fx_boss10_attack" + (boss._attackingType + 1) + "(Clone)"));
            animation.OnAttackFinished();
            Assert.False(boss._isAttacking);
            types.Add(boss._attackingType);
        }
        // All three types, 0 to 2, appear, and no attack follows one of the same type.
        Assert.Equal(new[] { 0, 1, 2 }, types.Distinct().OrderBy(t => t));
        Assert.All(types.Zip(types.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));

        // Dying, it takes back the attack under way.
        boss.Attack();
        animation.OnAttacking();
        // Reads the boss's private currentLauncher while the attack is under way.
        var launcher = Field<GameObject>(boss, "currentLauncher");
        Assert.NotNull(launcher);
        animation.OnDieStarted();
        // A destroyed object goes away at the end of the frame, hence the step.
        EngineLoop.Step();
        // Unity's == reports a destroyed object as null while the C# reference is still set, so
        // Assert.Null would fail here.
        Assert.True(launcher == null);
        Assert.False(boss._isAttacking);
    }

    [Fact]
    public void Boss09SwaysAimsItsGunAndFiresItsSideGunsOnItsOwnTimer()
    {
        StartRun();
        float x = Player.transform.position.x;
        var boss = Spawn(Map.BossPrefabs[8], Player.transform.position + new Vector3(0, 6)).GetComponent<Boss09>();
        // left and right start at the player's x and track the farthest the boss reaches each way.
        float armed = Time.time, left = x, right = x;
        // Two of these effects at once mark a side-gun volley.
        int Belchers() => UnityEngine.Object.FindObjectsOfType<FxCharbelcher>().Length;

        // The side guns fire after 2 s, then every 8 to 10 s, whatever else it does; it slides 10 to
        // the left in 2.5 s and sways 20 back and forth since.
        var volleys = new List<float>();
        bool firing = false;
        // 12.5 s takes in the volley at 2 s and the next one 8 to 10 s later, but not a third,
        // which comes at 18 s at the earliest.
        while (Time.time - armed < 12.5f)
        {
            EngineLoop.Step();
            // A volley lasts several frames, so only the frame it starts on is counted.
            if (Belchers() == 2 && !firing) volleys.Add(Time.time - armed);
            firing = Belchers() == 2;
            left = Mathf.Min(left, boss.transform.position.x);
            right = Mathf.Max(right, boss.transform.position.x);
        }
        Assert.Equal(2, volleys.Count);
        Assert.Equal(2, volleys[0], 1);
        // The upper bound leaves a little room for frame steps.
        Assert.InRange(volleys[1] - volleys[0], 8, 10.05f);
        // It slides 10 to the left and then sways 20 units, so its path reaches x + 10.
        Assert.Equal(x - 10, left, 1);
        Assert.Equal(x + 10, right, 1);

        var gun = boss.primaryGun.GetComponent<BossAnimationEvent>();
        var types = new List<int>();
        // Attacks go on until three different types have been seen.
        while (types.Distinct().Count() < 3)
        {
            boss.Attack();
            types.Add(boss._attackingType);
            if (boss._attackingType == 0)
            {
                // The gatlings fire for 5 s.
                Assert.All(boss.gatlingMuzzle, m => Assert.True(m.activeSelf));
                Seconds(5.1f);
                Assert.All(boss.gatlingMuzzle, m => Assert.False(m.activeSelf));
            }
            else
            {
                // The main gun turns at the player, 45 degrees at most, fires, and turns back.
                Seconds(0.2f);
                // Read 0.2 s in, while the gun is turned toward the player.
                var angle = boss.primaryGun.transform.localEulerAngles.z;
                gun.OnAttacking();
                gun.OnAttackFinished();
                Seconds(0.2f);
                // localEulerAngles runs from 0 to 360, so DeltaAngle maps 360 to 0 before the
                // comparison.
                Assert.Equal(0, Mathf.DeltaAngle(0, boss.primaryGun.transform.localEulerAngles.z), 3);
                // Only type 1 is held to the 45 degree limit.
                if (boss._attackingType == 1) Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, angle)) <= 45.01f);
                Assert.NotNull(GameObject.Find(boss._attackingType == 1 ? "prefab_fx_boss09_shot(Clone)" : "prefab_fx_boss09_volley(Clone)"));
            }
            Assert.False(boss._isAttacking);
        }
        // The types seen are 0, 1 and 3.
        Assert.Equal(new[] { 0, 1, 3 }, types.Distinct().OrderBy(t => t));
        Assert.All(types.Zip(types.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
    }

    /// <summary>A trap of the level's prefab set up as the generator sets it, armed as the trap room
    /// arms it when the player first comes in.</summary>
    static T Trap<T>(string prefab, Action<T> setup) where T : TrapBase
    {
        // Placed at (100, 100); the target positions in the setups are measured from there.
        var trap = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Level/" + prefab), new Vector3(100, 100), Quaternion.identity).GetComponent<T>();
        // The setup is applied before any frame runs, and the trap is armed only after one frame.
        setup(trap);
        EngineLoop.Step();
        trap.Initialization();
        return trap;
    }

    /// <summary>Plays frames until t seconds after armed.</summary>
    static void At(float armed, float t) => EngineLoop.StepUntil(() => Time.time - armed >= t - 1e-4f);

    [Fact]
    public void MovingTrapsGoToTheirEndAndBackWaitingAtEachEnd()
    {
        StartRun();
        var saw = Trap<TrapSaw>("prefab_trap_saw", t =>
        {
            // The saw waits its 1 s initTime, then needs 1 s to cover 4 units at speed 4.
            t.initTime = 1; t.targetPos = new Vector3(104, 100); t.direction = TrapDirection.TrapDirection_Horizontal;
            t.speed = 4; t.startDelayTime = 0.5f; t.finishDelayTime = 1;
        });
        float armed = Time.time;
        var roller = Trap<TrapRoller>("prefab_trap_roller", t =>
        {
            t.targetPos = new Vector3(100, 96); t.direction = TrapDirection.TrapDirection_Vertical;
            t.speed = 4; t.startDelayTime = 0.5f; t.finishDelayTime = 1;
        });
        var rolling = roller.transform.Find("model").GetComponent<Animator>();
        // rollspeed is 1 on the way out and -1 on the way back.
        Assert.Equal(1, rolling.GetFloat("rollspeed"));

        // The saw waits its first second; the roller sets off at once, reaching its end in about 1 s.
        At(armed, 0.9f);
        Assert.Equal(100, saw.transform.position.x, 3);
        // The roller starts at once: 0.9 s x 4 = 3.6 down, so y is about 96.4.
        Assert.InRange(roller.transform.position.y, 96.2f, 96.7f);
        At(armed, 1.9f);
        // The saw has moved for 0.9 s: 100 + 3.6 = 103.6.
        Assert.InRange(saw.transform.position.x, 103.4f, 104);
        Assert.InRange(roller.transform.position.y, 95.7f, 96.3f);
        // Each waits at its end, then comes back, turned round.
        At(armed, 2.6f);
        // The roller reaches its end at 1 s and waits 1 s, so by 2.6 s it is 0.6 x 4 = 2.4 back,
        // at about 98.4.
        Assert.InRange(roller.transform.position.y, 97.5f, 99.5f);
        Assert.Equal(-1, rolling.GetFloat("rollspeed"));
        // The saw reaches its end at about 2 s and waits until 3 s, so it has not left yet.
        Assert.InRange(saw.transform.position.x, 103.7f, 104.3f);
        Assert.Equal(Vector3.zero, saw.transform.Find("model").localEulerAngles);
        At(armed, 3.3f);
        // Going back, the model is flipped and the spark moves to the other side.
        Assert.Equal(new Vector3(0, 180, 0), saw.transform.Find("model").localEulerAngles);
        Assert.Equal(-1, saw.transform.Find("spark").localPosition.x);
        At(armed, 4.3f);
        // It leaves at 3 s and is back at 100 by 4 s, then waits its 0.5 s start delay.
        Assert.InRange(saw.transform.position.x, 99.7f, 100.5f);

        // A step that jumps past the end in one frame still counts as arriving there.
        var fastSaw = Trap<TrapSaw>("prefab_trap_saw", t =>
        {
            t.initTime = 0; t.targetPos = new Vector3(104, 100); t.direction = TrapDirection.TrapDirection_Horizontal;
            // At speed 60 the 4 units are covered in a few frames.
            t.speed = 60; t.startDelayTime = 0.5f; t.finishDelayTime = 1;
        });
        var fastRoller = Trap<TrapRoller>("prefab_trap_roller", t =>
        {
            t.targetPos = new Vector3(100, 96); t.direction = TrapDirection.TrapDirection_Vertical;
            t.speed = 60; t.startDelayTime = 0.5f; t.finishDelayTime = 1;
        });
        EngineLoop.Step(10);
        // An overshoot of up to 1 unit is allowed, but falling short of the end is not.
        Assert.InRange(fastSaw.transform.position.x, 104, 105);
        Assert.InRange(fastRoller.transform.position.y, 95, 96);
    }

    [Fact]
    public void TimedTrapsStabBurnAndTurnInTheirCycles()
    {
        StartRun();
        // The thorn stabs at 0.5 s, stays 1 s, and after a 2 s delay stabs again at 3.5 s.
        var thorn = Trap<TrapThorn>("prefab_trap_thorn", t => { t.initTime = 0.5f; t.stayTime = 1; t.delayTime = 2; });
        // The flame burns from 1 s to 3 s and, after a 1 s wait, again from 4 s.
        var flame = Trap<TrapFlameThrower>("prefab_trap_flamethrower", t => { t.initTime = 1; t.length = 4; t.lastingTime = 2; t.waitTime = 1; });
        // The windmill turns at 90 degrees a second for 1 s, stops for 1 s, then turns the other
        // way.
        var windmill = Trap<TrapWindmill>("prefab_trap_windmill", t => { t.speed = 90; t.lastingTime = 1; t.waitTime = 1; t.forward = true; t.reverse = true; });
        float armed = Time.time;
        // The thorn counts as stabbing only when its hitbox and its animator flag are both on.
        bool Stabbing() => thorn.GetComponent<BoxCollider2D>().enabled && thorn.transform.Find("model").GetComponent<Animator>().GetBool("stab");
        var fire = flame.transform.Find("fire").GetComponent<BoxCollider2D>();
        bool Burning() => fire.enabled && flame.transform.Find("model").GetComponent<Animator>().GetBool("fire");
        var blades = windmill.transform.Find("model");
        // The flame's hitbox runs 1.5 past its 4 units.
        Assert.Equal((new Vector2(0, 2.75f), new Vector2(0.75f, 5.5f)), (fire.offset, fire.size));

        At(armed, 0.4f);
        Assert.False(Stabbing());
        At(armed, 0.6f);
        Assert.True(Stabbing());       // the first stab hurts as the later ones do
        Assert.False(Burning());
        At(armed, 1.1f);
        Assert.True(Burning());
        Assert.InRange(Mathf.DeltaAngle(0, blades.localEulerAngles.z), -93, -87);   // forward turns clockwise for 1 s
        At(armed, 1.7f);
        Assert.False(Stabbing());
        var stopped = blades.localEulerAngles.z;
        At(armed, 1.9f);
        // Between 1 s and 2 s the blades do not move.
        Assert.Equal(stopped, blades.localEulerAngles.z);
        At(armed, 2.5f);
        // Turning back from 2 s, by 2.5 s they have covered about 45 degrees.
        Assert.InRange(Mathf.DeltaAngle(stopped, blades.localEulerAngles.z), 40, 50);   // then the other way round
        Assert.True(Burning());
        At(armed, 3.1f);
        Assert.False(Burning());
        At(armed, 3.8f);
        Assert.True(Stabbing());
        Assert.False(Burning());
        At(armed, 4.2f);
        Assert.True(Burning());
    }

    [Fact]
    public void TheLaserTrapFiresItsMuzzlesInTurnAfterItsWarmUp()
    {
        StartRun();
        var trap = Trap<TrapLaser>("prefab_trap_laser", t =>
        {
            t.initTime = 0.3f; t.direction = TrapDirection.TrapDirection_Nothing; t.lastingTime = 1; t.waitTime = 1;
            t.operationMode = TrapLaserOperationMode.TrapLaserOperationMode_HorizontalOrVertical;
        });
        float armed = Time.time;
        var lasers = trap.transform.Find("Lasers");
        // Lists the indices of the active muzzles among the first four children, giving "02" when
        // the first and third are on.
        string Firing() => string.Concat(Enumerable.Range(0, 4).Select(i => lasers.GetChild(i).gameObject.activeSelf ? i.ToString() : ""));

        // The warm-up (its time and 0.7 s), the 1 s fire animation, then top and bottom fire.
        At(armed, 1.9f);
        // 0.3 + 0.7 + 1 = 2.0 s, so nothing is firing yet at 1.9 s.
        Assert.Equal("", Firing());
        At(armed, 2.1f);
        Assert.Equal("02", Firing());
        Assert.Equal(new Vector2(43, 0.25f), trap.Collider2D[0].size);
        // The visual scale is the collider's 43 units times 5.33.
        Assert.Equal(new Vector3(43 * 5.33f, 1, 1), trap.Scaler[0].localScale);
        // 1 s on, 1 s off, then the right and left ones, and so on.
        At(armed, 3.1f);
        Assert.Equal("", Firing());
        At(armed, 4.1f);
        // The first pair stops at 3 s, and after the 1 s pause the other pair fires at 4 s.
        Assert.Equal("13", Firing());
        At(armed, 6.1f);
        // The second pair stops at 5 s, and after the pause the first pair fires again at 6 s.
        Assert.Equal("02", Firing());
    }
}
