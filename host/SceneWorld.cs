// The 3D part of the scene: the player, the camera rig, the environment and obstacle kits with
// their enemy spawners, the enemies, chests, powerups and the miniboss. The models are blank
// placeholders; colliders, tags and animation events are what the game's code runs on.
using System;
using System.Linq;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scene
    {
        /// <summary>
        /// Builds the player hierarchy: a node holding the art, a forward kit checker, a body
        /// collider and a death box behind it. The Player component then gets references to all of
        /// them plus its tuning data.
        /// </summary>
        static GameObject BuildPlayer()
        {
            var root = Go("Player");
            var node = Go("PlayerNode", root.transform);
            var artContainer = Go("ArtContainer", node.transform);
            // Placed 30 units ahead of the player node along z.
            var kitChecker = Go("KitChecker", node.transform).At(0f, 0f, 30f);
            var body = Go("PlayerCollider", node.transform);
            // The tag and the CollisionNotifier on this object are what the triggers of other
            // objects meet.
            body.tag = "Player";
            // The centre is 1 up and the height 2, so the box spans y 0 to 2 and x and z from -0.5
            // to 0.5.
            body.Add<BoxCollider>(("m_Center", new Vector3(0f, 1f, 0f)), ("m_Size", new Vector3(1f, 2f, 1f)));
            body.Add<CollisionNotifier>();
            // Enemies that get past the player are cleared behind it.
            var deathBox = Go("DeathBox", node.transform).At(0f, 0f, -8f);
            deathBox.tag = "DeathBox";
            // A trigger 60 wide, 10 tall and 2 deep, centred 8 behind the node, so it covers z -9
            // to -7 relative to the player.
            deathBox.Add<BoxCollider>(("m_IsTrigger", true), ("m_Size", new Vector3(60f, 10f, 2f)));
            // Goes from 1 at time 0 to 0.2 at time 1, with a tangent of -0.8 at both inner ends.
            // One curve instance serves both incrementDecreaseOverTime and
            // criticalDecreaseOverTime.
            var falloff = new AnimationCurve(new Keyframe(0f, 1f, 0f, -0.8f), new Keyframe(1f, 0.2f, -0.8f, 0f));
            // Upgrade steps are 0.1 up to 5 for damage and battery life, 0.05 up to 3 for battery
            // length, and 0.02 up to 2 for critical. torchCooldown is zero, the death milestones
            // are 1, 10 and 50, and the speed comes from Design.PlayerSpeed.
            root.Add<Player>(("playerNode", node.transform), ("artContainer", artContainer.transform), ("kitChecker", kitChecker),
                ("playerSpeed", Design.PlayerSpeed), ("torchCooldown", 0f),
                ("damageUpgradeIncrement", Data<UpgradeInfo>(("upgradeIncrement", 0.1f), ("maxUpgradeAmount", 5f))),
                ("batteryLifeUpgradeIncrement", Data<UpgradeInfo>(("upgradeIncrement", 0.1f), ("maxUpgradeAmount", 5f))),
                ("batteryLengthUpgradeIncrement", Data<UpgradeInfo>(("upgradeIncrement", 0.05f), ("maxUpgradeAmount", 3f))),
                ("criticalUpgradeIncrement", Data<UpgradeInfo>(("upgradeIncrement", 0.02f), ("maxUpgradeAmount", 2f))),
                ("incrementDecreaseOverTime", falloff), ("criticalDecreaseOverTime", falloff),
                ("playerDeathMilstones", new[] { 1, 10, 50 }));
            return root;
        }

        /// <summary>
        /// Builds the camera rig, environment kit spawner, obstacle kit spawner, enemy manager and
        /// miniboss manager under one World root, handing each its kit or prefab tables.
        /// </summary>
        static GameObject BuildWorld()
        {
            var root = Go("World");
            var rig = Go("CameraRig", root.transform);
            var parent = Go("CameraParent", rig.transform);
            // The follow camera sits 8 up and 9 behind its parent, pitched 35 degrees down.
            var cam = Go("FollowCamera", parent.transform).At(0f, 8f, -9f);
            cam.tag = "MainCamera";
            cam.transform.localRotation = Quaternion.Euler(35f, 0f, 0f);
            // The boss view moves to 11 up and 13 behind at 30 degrees; the death view moves to 5
            // up and 5 behind at 45 degrees.
            rig.Add<CameraRig>(("followCam", cam.Add<Camera>()), ("cameraParent", parent.transform),
                ("bossCameraPos", new Vector3(0f, 11f, -13f)), ("bossCameraRotation", new Vector3(30f, 0f, 0f)),
                ("deathCameraPos", new Vector3(0f, 5f, -5f)), ("deathCameraRotation", new Vector3(45f, 0f, 0f)));

            var envKits = Go("EnvironmentKits", root.transform);
            // Each environment in Design.Environments gets two kits, variants 0 and 1, and
            // Graveyard is appended with only its own kit. The transition lists hold one kit per
            // environment, built as variant 0 with kind ToGraveyard or FromGraveyard, so for an
            // environment X the prefabs are named XToGraveyard0 and XFromGraveyard0.
            envKits.Add<EnvKitSpawner>(("kitParent", envKits.transform),
                ("allKitData", Design.Environments.Concat(new[] { EnvironmentType.Graveyard })
                    .Select(e => Data<EnvKitData>(("envType", e), ("kits", e == EnvironmentType.Graveyard ? new[] { GraveyardKit() } : new[] { EnvKit(e, 0), EnvKit(e, 1) }))).ToList()),
                ("toGraveyard", Design.Environments.Select(e => Data<TransitionKit>(("envType", e), ("kit", EnvKit(e, 0, "ToGraveyard")))).ToList()),
                ("fromGraveyard", Design.Environments.Select(e => Data<TransitionKit>(("envType", e), ("kit", EnvKit(e, 0, "FromGraveyard")))).ToList()));

            var obsKits = Go("ObstacleKits", root.transform);
            // COUNT is dropped, so no kit, boss kit or speed multiplier is built for it.
            var levels = Enum.GetValues(typeof(ObsKitDifficulty)).Cast<ObsKitDifficulty>().Where(d => d != ObsKitDifficulty.COUNT).ToArray();
            // Each difficulty gets two obstacle kits, variants 0 and 1, and one boss kit.
            obsKits.Add<ObsKitSpawner>(("kitParent", obsKits.transform), ("chanceOfLowerDifficulty", 30f), ("anchorPointDistThreshold", 40f),
                ("kitAnchorPointPrefab", Prefab("KitAnchorPoint")),
                ("allKitData", levels.Select(d => Data<ObsKitData>(("kitDifficulty", d), ("kits", new[] { ObsKit(d, 0), ObsKit(d, 1) }))).ToList()),
                ("allBossKitData", levels.Select(d => Data<ObsKitData>(("kitDifficulty", d), ("kits", new[] { BossKit(d) }))).ToList()));

            var enemies = Go("Enemies", root.transform);
            enemies.Add<EnemyManager>(
                ("allEnemyData", Enum.GetValues(typeof(EnemyType)).Cast<EnemyType>().Select(t => Data<EnemyData>(("type", t), ("possiblePrefabs", new[] { EnemyPrefab(t) }))).ToList()),
                ("allSpeedMultipliers", levels.Select(d => Data<SpeedMultipliers>(("kitDifficulty", d), ("multiplier", 1f + 0.25f * (int)d))).ToList()));
            // MinibossPrefab returns the Miniboss component, which is what minibossPrefab holds.
            Go("Miniboss", root.transform).Add<MinibossManager>(("minibossPrefab", MinibossPrefab()));
            return root;
        }

        // An environment kit: its end node is where the next kit starts; a transition kit holds
        // the trigger that tells the player the environment changes.
        static GameObject EnvKit(EnvironmentType env, int variant, string kind = "")
        {
            // The prefab name joins environment, kind and variant, e.g. X with an empty kind and
            // variant 1 gives X1.
            var go = Prefab(env + kind + variant);
            var end = Go("EndNode", go.transform).At(0f, 0f, Design.KitLength);
            // Only transition kits, those with a non-empty kind, get the TransitionTrigger, 2
            // units into the kit.
            if (kind != "") Trigger(go.transform, "TransitionTrigger", 2f);
            go.Add<Kit>(("endNode", end.transform), ("type", env));
            return go;
        }

        static GameObject GraveyardKit()
        {
            var go = Prefab("Graveyard");
            var end = Go("EndNode", go.transform).At(0f, 0f, Design.KitLength);
            // The Graveyard trigger sits 4 units into the kit.
            Trigger(go.transform, "Graveyard", 4f);
            // The player stands at 20 and the miniboss at 34, 14 units further on, both on the
            // kit's centre line.
            var stand = Go("PlayerStandingPos", go.transform).At(0f, 0f, 20f);
            var boss = Go("MinibossStandingPoint", go.transform).At(0f, 0f, 34f);
            go.Add<Kit>(("endNode", end.transform), ("type", EnvironmentType.Graveyard), ("playerStandingPos", stand.transform), ("minibossStandingPoint", boss.transform));
            return go;
        }

        static void Trigger(Transform parent, string tag, float z)
        {
            // Creates a child both named and tagged with the given string, at height 1 and the
            // given depth. The box is 40 wide, 4 tall and 1 deep, so it spans y -1 to 3 locally.
            var t = Go(tag, parent).At(0f, 1f, z);
            t.tag = tag;
            t.Add<BoxCollider>(("m_IsTrigger", true), ("m_Size", new Vector3(40f, 4f, 1f)));
        }

        // An obstacle kit: enemy spawn points facing the player; harder kits hold more and
        // stranger enemies, and every kit has a spot for a chest or powerup.
        static GameObject ObsKit(ObsKitDifficulty difficulty, int variant)
        {
            // The difficulty's numeric value sets the spawner count at 2 + level, e.g. 2 at value
            // 0 and 4 at value 2.
            int level = (int)difficulty;
            var go = Prefab("ObsKit" + difficulty + variant);
            var end = Go("EndNode", go.transform).At(0f, 0f, Design.ObsKitLength);
            var reference = Go("ReferenceMesh", go.transform);
            var spawns = Go("Spawns", go.transform);
            var spawners = new EnemySpawner[2 + level];
            for (int i = 0; i < spawners.Length; i++)
            {
                // At level 2 or more the last spawner is Exploding (variant 0) or Fairy (variant
                // 1). Otherwise, at level 1 or more, every spawner with i % 3 == 2 is a Skeleton
                // or ForestBeast, and the rest are Ghosts. The last-spawner rule is checked first,
                // so it wins when both apply. For level 2, variant 0 this gives Ghost, Ghost,
                // Skeleton, Exploding.
                EnemyType type = EnemyType.Ghost;
                if (level >= 2 && i == spawners.Length - 1) type = variant == 0 ? EnemyType.Exploding : EnemyType.Fairy;
                else if (level >= 1 && i % 3 == 2) type = variant == 0 ? EnemyType.Skeleton : EnemyType.ForestBeast;
                // Ground spawning goes with the two walking types, and those types are never
                // chasing.
                bool ground = type == EnemyType.Skeleton || type == EnemyType.ForestBeast;
                // x cycles -3, 0, 3 by i % 3, and z starts at 8 and rises in steps of 18 divided
                // by the count, so four spawners sit at z 8, 12.5, 17 and 21.5. Odd-indexed
                // non-ground spawners chase, so in the level-2 variant-0 kit the Ghost at index 1
                // and the Exploding at index 3 do.
                spawners[i] = Spawner(spawns.transform, "Spawner" + i, new Vector3((i % 3 - 1) * 3f, 0f, 8f + i * (18f / spawners.Length)),
                    type, ground, i % 2 == 1 && !ground);
            }
            // A single non-chasing Ghost spawner halfway along the kit and half a unit up; it is
            // the only entry in specialSpawners.
            var special = Spawner(spawns.transform, "SpecialSpawner", new Vector3(0f, 0.5f, Design.ObsKitLength / 2f), EnemyType.Ghost, false, false);
            // enemiesToSpawn equals the spawner count, so it counts each spawn point once.
            go.Add<OBSKit>(("endNode", end.transform), ("refernceMesh", reference), ("spawnsParent", spawns.transform), ("difficulty", difficulty),
                ("spawnPoints", spawners), ("specialSpawners", new[] { special }), ("enemiesToSpawn", spawners.Length));
            return go;
        }

        static GameObject BossKit(ObsKitDifficulty difficulty)
        {
            var go = Prefab("BossKit" + difficulty);
            var end = Go("EndNode", go.transform).At(0f, 0f, Design.KitLength);
            var spawns = Go("Spawns", go.transform);
            // Three chasing Ghost spawners side by side at x -4, 0 and 4, all 32 units in. Boss
            // kits end at KitLength rather than ObsKitLength and have an empty special list.
            var spawners = Enumerable.Range(0, 3).Select(i => Spawner(spawns.transform, "BossSpawner" + i, new Vector3((i - 1) * 4f, 0f, 32f), EnemyType.Ghost, false, true)).ToArray();
            go.Add<OBSKit>(("endNode", end.transform), ("refernceMesh", Go("ReferenceMesh", go.transform)), ("spawnsParent", spawns.transform), ("difficulty", difficulty),
                ("spawnPoints", spawners), ("specialSpawners", new EnemySpawner[0]), ("isBossBattle", true), ("enemiesToSpawn", spawners.Length));
            return go;
        }

        static EnemySpawner Spawner(Transform parent, string name, Vector3 position, EnemyType type, bool ground, bool chasing)
        {
            var go = Go(name, parent);
            go.transform.localPosition = position;
            // Turned 180 degrees about y so its forward axis points along -z. Each spawner built
            // here has a timeUntilSpawn of 1.
            go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            return go.Add<EnemySpawner>(("enemyToSpawn", type), ("spawnFromGround", ground), ("isChasing", chasing), ("timeUntilSpawn", 1f));
        }

        // An enemy: a trigger box (it stuns under the FlashLight beam and kills on touching the
        // Player) and an animator whose spawn clip ends with the FinishedSpawning event.
        static GameObject EnemyPrefab(EnemyType type)
        {
            var go = Prefab(type.ToString());
            // A trigger 1.2 wide and deep and 2 tall, centred 1 up like the player body.
            go.Add<BoxCollider>(("m_IsTrigger", true), ("m_Center", new Vector3(0f, 1f, 0f)), ("m_Size", new Vector3(1.2f, 2f, 1.2f)));
            go.Add<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Movement" }
                .On("Spawn", "Spawn", (1f, "FinishedSpawning"));
            var art = Go("Art", go.transform);
            var mesh = Go("Mesh", art.transform).Add<MeshRenderer>();
            var pivot = Go("PFXPivot", go.transform).At(0f, 1f, 0f);
            var popup = Go("ScorePopupPos", go.transform).At(0f, 2.5f, 0f);
            // These values are shared by every enemy type. Only Fairy differs, with a timeToDeath
            // of 0.6 instead of 1 and a movementSpeed of 3 instead of 2.
            var values = new (string, object)[]
            {
                ("enemyStats", Data<EnemyStats>(("timeToDeath", type == EnemyType.Fairy ? 0.6f : 1f), ("burningTime", 0.4f), ("rotationSpeed", 1f), ("sightDistance", 15f), ("movementSpeed", type == EnemyType.Fairy ? 3f : 2f))),
                ("artContainer", art.transform), ("pfxPivot", pivot.transform), ("scorePopupPos", popup.transform), ("tintableMeshes", new[] { mesh }),
                ("highlightedPFX", Pfx("BurnPFX")), ("deathPFX", Pfx("EnemyDeathPFX")), ("spawnPFX", Pfx("GroundSpawnPFX")), ("minibossSpawnedPFX", Pfx("BossSpawnPFX")),
                ("speedLerpScale", 1f), ("rotationLerpSpeed", 0.5f), ("type", type), ("defaultColor", Color.white),
                ("groundSpawnAudio", "Enemy_GroundSpawn"), ("chargeAudio", "Enemy_Charge"), ("hitAudio", "Enemy_Hit"),
            };
            // Picks the component class from the type. Ghost and any type not listed fall to the
            // default Ghost, and ExplodingGhoul alone gets explosionRadius 6 appended.
            switch (type)
            {
                case EnemyType.Skeleton: go.Add<Skeleton>(values); break;
                case EnemyType.ForestBeast: go.Add<ForestBeast>(values); break;
                case EnemyType.Fairy: go.Add<GoldenFairy>(values); break;
                case EnemyType.Exploding: go.Add<ExplodingGhoul>(values.Concat(new (string, object)[] { ("explosionRadius", 6f) }).ToArray()); break;
                default: go.Add<Ghost>(values); break;
            }
            return go;
        }

        // A chest: the beam burns it open.
        static GameObject ChestPrefab()
        {
            var go = Prefab("Chest");
            // Chest and powerup share a 1.5 by 1 by 1.5 trigger centred half a unit up.
            go.Add<BoxCollider>(("m_IsTrigger", true), ("m_Center", new Vector3(0f, 0.5f, 0f)), ("m_Size", new Vector3(1.5f, 1f, 1.5f)));
            var text = Go("TextLocation", go.transform).At(0f, 2f, 0f);
            // The animator is added inline and handed over; burningTimer is 1 and the text
            // location sits 2 above the chest.
            go.Add<ChestLogic>(("animator", go.Add<Animator>()), ("deathPFX", Pfx("ChestPFX")), ("burningTimer", 1f), ("textLocation", text.transform));
            return go;
        }

        static GameObject PowerupPrefab(PowerUpType type)
        {
            // Names come from the powerup type: type T gives the prefab TPowerup and the PFX TPFX.
            var go = Prefab(type + "Powerup");
            go.Add<BoxCollider>(("m_IsTrigger", true), ("m_Center", new Vector3(0f, 0.5f, 0f)), ("m_Size", new Vector3(1.5f, 1f, 1.5f)));
            go.Add<Powerup>(("powerupType", type), ("animator", go.Add<Animator>()), ("deathPFX", Pfx(type + "PFX")));
            return go;
        }

        static Miniboss MinibossPrefab()
        {
            var go = Prefab("Miniboss");
            var animator = go.Add<Animator>();
            // Idle is the default state, and On adds a Die entry using the Death clip with a Die
            // event at 1, in the same form as the enemy animator.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Idle" }.On("Die", "Death", (1f, "Die"));
            // Returns the Miniboss component rather than its GameObject.
            return go.Add<Miniboss>(("controller", animator), ("bossSpawnPFX", Pfx("BossGroundSpawnPFX")), ("bossDeathPFX", Pfx("BossDeathPFX")),
                ("tintableMeshes", new[] { Go("Mesh", go.transform).Add<MeshRenderer>() }));
        }
    }
}
