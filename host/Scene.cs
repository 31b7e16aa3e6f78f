// The game's scene, built in code: the engine loads a scene file; here the host makes the same
// objects, components, serialized values and prefabs, registers the assets Resources.Load
// returns, and hands the scene to the engine. Design values the scene holds are kept together
// in Design below. Objects are made in the order their Awake/Start must run: data and managers
// first, then the player (whose Start makes the upgrade system GameManager.Start reads), then
// GameManager, then the UI.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scene
    {
        /// <summary>The scene's design values.</summary>
        static class Design
        {
            public const float PlayerSpeed = 4f;
            public const float KitLength = 40f;
            public const float ObsKitLength = 30f;
            /// <summary>
            /// Handed to DesignManager as its environmentOrder, so this array sets the sequence in
            /// which environments are listed there.
            /// </summary>
            public static readonly EnvironmentType[] Environments = { EnvironmentType.Bramble, EnvironmentType.Forest, EnvironmentType.Swamp, EnvironmentType.Farmland, EnvironmentType.Mountains };
            /// <summary>
            /// Handed to GameManager as its currencyDivisions field.
            /// </summary>
            public static readonly string[] CurrencyDivisions = { "K", "M", "B", "T" };
        }

        public static void Load()
        {
            // Everything built between BeginLoad and EndLoad belongs to one load, which ends only
            // after every root and prefab has been deserialized.
            Engine.BeginLoad();
            // Assets come first because each character loader made there points its artObj at the
            // character art prefab, which must already exist.
            RegisterAssets();
            var managers = BuildManagers();
            var player = BuildPlayer();
            var world = BuildWorld();
            // The marker prefabs are made inline. Each one carries its marker script and a
            // TextMeshPro, which the screen printout reads back.
            var gameManager = Go("GameManager").Add<GameManager>(
                ("highscorePrefab", Marker<HighscoreMarker>("HighscoreMarker")),
                ("deathPrefab", Marker<DeathMarker>("DeathMarker")),
                ("currencyDivisions", Design.CurrencyDivisions));
            var ui = BuildUI();
            var crossPromo = BuildCrossPromo();
            // Deserialize runs only after every root is built, so fields wired by hand keep their
            // values and only the empty ones get defaults. Prefabs are deserialized the same way.
            // ToList iterates over a copy of the prefab list.
            foreach (var root in new[] { managers, player, world, gameManager.gameObject, ui, crossPromo }.Concat(Prefabs.ToList())) Deserialize(root);
            Engine.EndLoad();
        }

        /// <summary>The scene's component of the class named: the one an active button calls the method on, else the active one, else any.</summary>
        public static Component Find(string className, string method = null)
        {
            // Matching is by exact class name from GetType().Name, so a subclass's components are
            // not found under the base class's name.
            var all = Engine.Objects().SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == className).ToList();
            // Collects the targets of persistent calls to the named method, but only on buttons
            // that are active, enabled and interactable. With a null method, only a call that has
            // no method name would match.
            var pressed = new HashSet<UnityEngine.Object>(Buttons().Where(b => b.isActiveAndEnabled && b.interactable)
                .SelectMany(b => b.onClick.m_PersistentCalls).Where(c => c.m_MethodName == method).Select(c => c.m_Target));
            // The order of preference is: a component an active button calls, then one whose
            // object is active in the hierarchy, then the first found. Null comes back when no
            // component has that class.
            return all.FirstOrDefault(c => pressed.Contains(c)) ?? all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault();
        }

        /// <summary>Every button of the scene, shown or not.</summary>
        public static IEnumerable<UnityEngine.UI.Button> Buttons()
        {
            // Takes one Button per object, the one GetComponent returns, including buttons on
            // objects that are not shown.
            return Engine.Objects().Select(g => g.GetComponent<UnityEngine.UI.Button>()).Where(b => b != null);
        }

        // ---------------- Assets (Resources) ----------------

        static CharacterArt characterArt;
        static GameObject torchArt;

        static void RegisterAssets()
        {
            // The character art prefab is made before the Character calls below, because each of
            // them stores it as its artObj.
            characterArt = CharacterArtPrefab();
            torchArt = TorchPrefab();
            var characters = ScriptableObject.CreateInstance<CharacterLoadOrderScriptable>();
            characters.charList = new CharList();
            // Each entry lists id, display name, rarity, localization row, purchase type and cost,
            // in that order.
            foreach (var c in new[]
            {
                Character("character_default", "Lamplighter", CharacterRarity.Common, LocIDs.Character_Default, PurchaseType.Milestone, 0),
                Character("character_bat", "Bat", CharacterRarity.Rare, LocIDs.Character_Bat, PurchaseType.Milestone, 3),
                Character("character_witch", "Witch", CharacterRarity.Rare, LocIDs.Character_Witch, PurchaseType.Milestone, 4),
                Character("character_skeleton", "Skeleton", CharacterRarity.Legendary, LocIDs.Character_Skeleton, PurchaseType.Milestone, 6),
                Character("character_knight", "Knight", CharacterRarity.Legendary, LocIDs.Character_Knight, PurchaseType.IAP, 0),
                Character("character_vip", "Vip", CharacterRarity.VIP, LocIDs.Character_VIP, PurchaseType.Subscription, 0),
            }) characters.charList.Add(c);
            // Registered under the key "CharacterList" in Engine.Assets, which serves
            // Resources.Load.
            Engine.Assets["CharacterList"] = characters;

            var torches = ScriptableObject.CreateInstance<TorchLoadOrderScriptable>();
            torches.torchList = new TorchList();
            foreach (var t in new[]
            {
                Torch("torch_default", "Torch", CharacterRarity.Common, LocIDs.Torch_Default, PurchaseType.Milestone, 0, new Color(1f, 0.95f, 0.7f)),
                Torch("torch_candle", "Candle", CharacterRarity.Rare, LocIDs.Torch_Candle, PurchaseType.Milestone, 3, new Color(1f, 0.7f, 0.3f)),
                Torch("torch_lantern", "Lantern", CharacterRarity.Rare, LocIDs.Torch_Lantern, PurchaseType.Milestone, 4, new Color(0.6f, 1f, 0.6f)),
                Torch("torch_fire", "Fire", CharacterRarity.Legendary, LocIDs.Torch_Fire, PurchaseType.Milestone, 6, new Color(1f, 0.3f, 0.1f)),
                Torch("torch_gold", "Gold", CharacterRarity.Legendary, LocIDs.Torch_Gold, PurchaseType.IAP, 0, new Color(1f, 0.85f, 0.2f)),
            }) torches.torchList.Add(t);
            Engine.Assets["TorchList"] = torches;
        }

        static CharacterLoaderScriptable Character(string id, string name, CharacterRarity rarity, LocIDs loc, PurchaseType purchase, int cost)
        {
            var c = ScriptableObject.CreateInstance<CharacterLoaderScriptable>();
            // The asset name and store_id both take the id, so the same string identifies the
            // character in the asset and in the store.
            c.name = id; c.store_id = id; c.characterName = name; c.characterRarity = rarity; c.locID = loc; c.purchaseType = purchase; c.cost = cost;
            // Every character shares the one placeholder art prefab.
            c.artObj = characterArt;
            return c;
        }

        static TorchLoadScriptable Torch(string id, string name, CharacterRarity rarity, LocIDs loc, PurchaseType purchase, int cost, Color colour)
        {
            var t = ScriptableObject.CreateInstance<TorchLoadScriptable>();
            // Built the same way as a character, plus the torch's colour. Torches get no art
            // object here.
            t.name = id; t.store_id = id; t.torchDisplayName = name; t.torchRarity = rarity; t.locID = loc; t.purchaseType = purchase; t.cost = cost; t.torchColour = colour;
            return t;
        }

        // The character art: a blank placeholder model with the parts the code drives.
        static CharacterArt CharacterArtPrefab()
        {
            var root = Prefab("CharacterArt");
            var animator = root.Add<Animator>();
            // The controller starts in the state named Idle.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Idle" };
            var rotationNode = Go("RotationNode", root.transform);
            var torch = Go("Torch", rotationNode.transform).At(0.4f, 1f, 0.3f);
            // The MeshFilter is added inside the argument list, before the Torch's fields are set,
            // so torchMesh holds the filter on the same object.
            torch.Add<Torch>(("beamRenderers", new Renderer[0]), ("glowRenderers", new SpriteRenderer[0]), ("torchMesh", torch.Add<MeshFilter>()));
            torch.Add<MeshRenderer>();
            // The beam: a trigger box tagged FlashLight reaching ahead of the player; its length is scaled by the torch.
            var beam = Go("Beam", rotationNode.transform).At(0f, 0f, 0.5f);
            beam.tag = "FlashLight";
            // The z scale of 20 stretches the trigger box. Its local centre of 0.5 and depth of 1
            // scale to a span of 0 to 20 from the Beam, so the box covers 0.5 to 20.5 ahead of the
            // rotation node.
            beam.transform.localScale = new Vector3(1f, 1f, 20f);
            beam.Add<BoxCollider>(("m_IsTrigger", true), ("m_Center", new Vector3(0f, 1f, 0.5f)), ("m_Size", new Vector3(2.5f, 2f, 1f)));
            var beamRenderer = beam.Add<MeshRenderer>();
            var highlight = Go("Highlight", root.transform);
            // The MeshFilter is read back from the torch object, so CharacterArt and the Torch
            // component share it.
            return root.Add<CharacterArt>(("rotationNode", rotationNode.transform), ("animator", animator), ("torchMesh", torch.GetComponent<MeshFilter>()),
                ("torchComponents", new[] { torch }), ("torchBeam", beam.transform), ("beamRenderers", new Renderer[] { beamRenderer }),
                ("glowRenderers", new SpriteRenderer[0]), ("characterHighlight", highlight));
        }

        static GameObject TorchPrefab()
        {
            var root = Prefab("TorchArt");
            root.Add<MeshRenderer>();
            // This torch's beam renderer is its own MeshRenderer, added on the line above.
            root.Add<Torch>(("beamRenderers", new Renderer[] { root.GetComponent<MeshRenderer>() }), ("glowRenderers", new SpriteRenderer[0]), ("torchMesh", root.Add<MeshFilter>()));
            return root;
        }

        /// <summary>A particle effect prefab that returns to PFXManager's pool when it has played.</summary>
        static GameObject Pfx(string name)
        {
            var go = Prefab(name);
            // Each effect gets a one-second particle system, which DestroyAfterPFX is given to
            // watch.
            var ps = go.Add<ParticleSystem>(("m_Duration", 1f));
            go.Add<DestroyAfterPFX>(("particlesToPlay", ps));
            return go;
        }

        static GameObject Marker<T>(string name) where T : MonoBehaviour
        {
            var go = Prefab(name);
            // The marker's textMesh is a TextMeshPro on the same object.
            go.Add<T>(("textMesh", go.Add<TMPro.TextMeshPro>()));
            return go;
        }

        // ---------------- Managers ----------------

        static GameObject BuildManagers()
        {
            // All managers sit on one object. Add returns an existing component of the same type
            // instead of adding another, so each manager type appears once.
            var root = Go("Managers");
            root.Add<DataManager>();
            root.Add<RemoteSettingsHandler>();
            // Gives three jackpot entries, one popup text per EnemyType value, three special items
            // each with its own prefab, and one tint set per EnvironmentType value. The tint sets
            // use Tint at brightness 0.3 for fog, 0.6 for effects and 0.9 for enemies, so all
            // three share a hue.
            root.Add<DesignManager>(
                ("coinPFX", Pfx("CoinPFX")), ("chestCoinPFX", Pfx("ChestCoinPFX")), ("coinPuffPFX", Pfx("CoinPuffPFX")),
                ("jackpotData", new[] { Data<JackpotData>(("chanceOfJackpot", 10f), ("jackpotMultiplier", 5f)), Data<JackpotData>(("chanceOfJackpot", 40f), ("jackpotMultiplier", 3f)), Data<JackpotData>(("chanceOfJackpot", 100f), ("jackpotMultiplier", 2f)) }),
                ("commonTorchColour", new Color(1f, 0.95f, 0.7f)), ("rareTorchColour", new Color(0.4f, 0.7f, 1f)), ("epicTorchColour", new Color(0.8f, 0.4f, 1f)),
                ("vipTorchColour", new Color(1f, 0.85f, 0.2f)), ("halloweenColour", new Color(1f, 0.5f, 0f)),
                ("allEnemyDeathText", Enum.GetValues(typeof(EnemyType)).Cast<EnemyType>().Select(t => Data<EnemyPopupData>(("type", t), ("popupText", t == EnemyType.Fairy ? "SPARKLE!" : t == EnemyType.Exploding ? "BOOM!" : "POP!"))).ToArray()),
                ("scoreColour", Color.white), ("coinColour", new Color(1f, 0.85f, 0.2f)), ("powerColour", new Color(0.4f, 0.8f, 1f)),
                ("characterPowerPFX", Pfx("CharacterPowerPFX")), ("characterCoinPFX", Pfx("CharacterCoinPFX")), ("characterScorePFX", Pfx("CharacterScorePFX")),
                ("characterItemPrefab", StoreItemPrefab<CharacterStoreItem>("CharacterStoreItem")), ("torchItemPrefab", StoreItemPrefab<TorchStoreItem>("TorchStoreItem")),
                ("environmentOrder", Design.Environments),
                ("allSpecialItems", new[] { Data<SpecialItem>(("type", SpecialType.Chest), ("itemPrefab", ChestPrefab())), Data<SpecialItem>(("type", SpecialType.CoinFrenzy), ("itemPrefab", PowerupPrefab(PowerUpType.CoinFrenzy))), Data<SpecialItem>(("type", SpecialType.SuperCharge), ("itemPrefab", PowerupPrefab(PowerUpType.SuperCharge))) }.ToList()),
                ("allTintColours", Enum.GetValues(typeof(EnvironmentType)).Cast<EnvironmentType>().Select(e => Data<EnvTintColours>(("type", e), ("fogTintColour", Tint(e, 0.3f)), ("pfxTintColour", Tint(e, 0.6f)), ("enemyTintColour", Tint(e, 0.9f)))).ToList()));
            root.Add<CurrencyManager>();
            root.Add<AdManager>();
            root.Add<IAPManager>();
            root.Add<LeaderboardsManager>();
            // doubleTapTime is set to 0.3 seconds.
            root.Add<InputHandler>(("doubleTapTime", 0.3f));
            root.Add<MinigameManager>();
            root.Add<PFXManager>();
            root.Add<PowerupManager>();
            root.Add<CheckpointManager>(("checkpointPrefab", CheckpointPrefab()));
            // The environment particles are a looping ParticleSystem on a child of the managers
            // object.
            root.Add<EnvPFXManager>(("envParticles", new[] { Go("EnvParticles", root.transform).Add<ParticleSystem>(("m_Loop", true)) }));
            return root;
        }

        static Color Tint(EnvironmentType e, float v)
        {
            // A cosine palette: h = value / 6, and each channel is v × (0.5 + 0.5 cos(2π(h +
            // offset))) with offsets 0, 0.33 and 0.66, so channels stay between 0 and v. An
            // environment of value 0 at v = 0.3 gives about (0.30, 0.08, 0.07).
            float h = (int)e / 6f;
            return new Color(v * (0.5f + 0.5f * Mathf.Cos(6.283f * h)), v * (0.5f + 0.5f * Mathf.Cos(6.283f * (h + 0.33f))), v * (0.5f + 0.5f * Mathf.Cos(6.283f * (h + 0.66f))), 1f);
        }

        static GameObject CheckpointPrefab()
        {
            var go = Prefab("Checkpoint");
            go.Add<Checkpoint>();
            return go;
        }
    }
}
