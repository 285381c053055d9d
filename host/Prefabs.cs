/*
 * Registers every pooled template and shared prefab under a Resources path made of a folder plus
 * the class name, all inside an engine prefab scope. Grid objects share one shape (collider,
 * static body, sorting group, coloured "Sprite" child). Powerups build on that, while add-ons,
 * game modes and misc pool items get only the children their components are given here. Each
 * template goes through Placeholders.Fill once its component is added, and Powerup runs Fill again
 * after adding parts. Register needs Assets.Create to have run first, because templates reference
 * its sprites and tutorial visuals.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The prefab templates PoolManager loads by class name from Resources ("Pool/GridObjects/…",
    /// "Pool/BubbleAddons/…", "Pool/GameModes/…", "Pool/Misc/…"), and the other prefabs scenes point at.
    /// Templates get no lifecycle; the pool clones them.
    /// </summary>
    static class Prefabs
    {
        /// <summary>
        /// Layer 0 is Unity's Default layer, which both slingshot ray masks in GameScene include.
        /// </summary>
        public const int GridLayer = 0;
        /// <summary>
        /// The single wind tunnel instance that BoardManager receives for both of its tunnel
        /// fields.
        /// </summary>
        public static GameObject WindLeafTunnel;

        /// <summary>
        /// Each colour bubble's tint, which goes to its Sprite child's colour and to the grid
        /// object's mainColor.
        /// </summary>
        static readonly (Type type, Color color)[] bubbles =
        {
            (typeof(RedBubble), new Color(0.9f, 0.2f, 0.2f)), (typeof(YellowBubble), new Color(1f, 0.85f, 0.2f)),
            (typeof(BlueBubble), new Color(0.2f, 0.5f, 1f)), (typeof(PinkBubble), new Color(1f, 0.5f, 0.8f)),
            (typeof(EastereggBubble), Color.white),
        };

        public static void Register()
        {
            // Everything built below, up to and including WindLeafTunnel, is created inside the
            // prefab scope that the using block closes.
            using (Engine.PrefabScope())
            {
                foreach (var (type, color) in bubbles) GridObject(type, color);
                // Powerups share one green tint rather than a colour per type.
                foreach (var type in new[] { typeof(TornadoBubble), typeof(SunBubble), typeof(SnowBubble), typeof(ThunderBubble) })
                    Powerup(type);
                // Barrels and portals use trigger colliders, so they report overlaps instead of
                // stopping a body.
                GridObject(typeof(BarrelGridObj), Color.white, trigger: true);
                GridObject(typeof(PortalGridObj), Color.white, trigger: true);
                GridObject(typeof(LockGridObj), Color.white);
                GridObject(typeof(KeyGridObj), Color.white);
                GridObject(typeof(MagpieGridObj), Color.black);

                // The ladybug's LadybugAnimation reads a body transform and two wing transforms,
                // all under an "Animation" child.
                var ladybug = Template("Pool/BubbleAddons/", typeof(LadybugAddon));
                var wings = Obj("Animation", ladybug.transform);
                var anim = wings.AddComponent<LadybugAnimation>();
                anim.body = Obj("Body", wings.transform).transform;
                anim.wings = new[] { Obj("WingLeft", wings.transform).transform, Obj("WingRight", wings.transform).transform };
                Template("Pool/BubbleAddons/", typeof(ConnectorAddon));

                // Each mode's brief key comes from its class name: SaveTheBirdMode gives
                // "brief_savethebird" and DestroyAllBubblesMode gives "brief_destroyallbubbles".
                foreach (var mode in new[] { typeof(DestroyAllBubblesMode), typeof(SaveTheBirdMode), typeof(MagpieMode) })
                    Template("Pool/GameModes/", mode).GetComponent<GameMode>().briefLocalizationKey = "brief_" + mode.Name.Replace("Mode", "").ToLower();

                var dot = Template("Pool/Misc/", typeof(AimDot));
                dot.GetComponent<AimDot>().spriteTrans = Child<SpriteRenderer>(dot.transform, "Sprite").transform;
                var circle = Template("Pool/Misc/", typeof(AimIndicatorCircle));
                circle.AddComponent<SpriteRenderer>();
                circle.GetComponent<AimIndicatorCircle>().loopAnimators = new LoopingAnimatorBase[]
                    { circle.AddComponent<LoopingAlphaAnimator>(), circle.AddComponent<LoopingScaleAnimator>() };
                Template("Pool/Misc/", typeof(AimIndicatorSpinner));
                // ScoreParticle and FlyingStar need a RectTransform, so their roots are created
                // with one and passed to Register directly instead of through Template, which
                // makes a plain object.
                var score = new GameObject("ScoreParticle", typeof(RectTransform));
                score.AddComponent<TMPro.TextMeshProUGUI>();
                Register("Pool/Misc/", score, typeof(ScoreParticle));
                var colibri = new GameObject("Colibri");
                colibri.AddComponent<Animator>().runtimeAnimatorController = Animators.Colibri();
                Register("Pool/Misc/", colibri, typeof(Colibri));
                Register("Pool/Misc/", new GameObject("FlyingStar", typeof(RectTransform)), typeof(FlyingStar));
                Template("Pool/Misc/", typeof(PoolableAudioSource));
                Template("Pool/Misc/", typeof(FlyingUnlockKey));

                // The animated hint the match-bubbles tip shows; with it the tip stays on as the tiny tutorial button.
                Assets.TutorialVisuals.visuals.Add(new TutorialVisualsDict.TutorialVisual { popupId = "tutorial_basics_matchbubbles", prefab = Obj("MatchBubblesVisual") });

                // WindLeafTunnel is not registered under Resources. Scenes reference it through
                // the static field, and Fill supplies its empty fields.
                WindLeafTunnel = Obj("WindLeafTunnel");
                WindLeafTunnel.AddComponent<ParticleSystem>();
                WindLeafTunnel.AddComponent<Looker>();
                Placeholders.Fill(WindLeafTunnel);
            }
        }

        /// <summary>
        /// The root is named after the class and returned, so callers can still attach children
        /// after Fill has run.
        /// </summary>
        static GameObject Template(string folder, Type type) => Register(folder, new GameObject(type.Name), type);

        static GameObject Register(string folder, GameObject root, Type type)
        {
            // The component is added before Fill, so Fill can see that component's serialized
            // fields.
            root.AddComponent(type);
            Placeholders.Fill(root);
            // The key is the folder plus the class name, e.g. "Pool/GridObjects/RedBubble", which
            // is the path PoolManager loads by.
            Resources.Register(folder + type.Name, root);
            return root;
        }

        /// <summary>A grid object: a 1-wide circle collider on the grid layer, a static body, a sorting group and its "Sprite" child.</summary>
        static GameObject GridObject(Type type, Color color, bool trigger = false)
        {
            var root = new GameObject(type.Name) { layer = GridLayer };
            Circle(root, 0.5f, trigger);
            root.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            root.AddComponent<SortingGroup>();
            // Other code finds this child by its name: Powerup hangs the face under it, and
            // portals fetch it back with Find("Sprite").
            Child<SpriteRenderer>(root.transform, "Sprite").color = color;
            // Only types that derive from BubbleGridObj get the Interactable tag; the other grid
            // objects keep the default tag.
            if (typeof(BubbleGridObj).IsAssignableFrom(type)) root.tag = "Interactable";
            // Register adds the component and fills blanks first. The assignments below then
            // replace any placeholder assets or empty arrays that Fill made for these fields.
            Register("Pool/GridObjects/", root, type);
            var gridObject = root.GetComponent<GridObject>();
            gridObject.mainColor = color;
            gridObject.hasCameraFocus = true;
            // The lock shares the one KeyAndLockSprites asset with keys. Its unlock sound is named
            // "Lock_unlock_pop".
            if (gridObject is LockGridObj lockObj) { lockObj.keyAndLockSprites = Assets.KeyAndLockSprites; lockObj.unlockSQ = RandomSound("Lock_unlock"); }
            if (gridObject is KeyGridObj key) key.keyAndLockSprites = Assets.KeyAndLockSprites;
            if (gridObject is PortalGridObj portal)
            {
                portal.portalAppearances = Assets.PortalAppearances;
                // spriteRends[0] is the existing Sprite child and [1] a new Ring child, in the
                // same order as each appearance's sprites.
                portal.spriteRends = new[] { root.transform.Find("Sprite").GetComponent<SpriteRenderer>(), Child<SpriteRenderer>(root.transform, "Ring") };
            }
            // One sound serves pop, drop and end-of-level, named after the type: "<Type>_pop",
            // holding the single effect "<Type>_pop_1".
            if (gridObject is ColorBubble bubble)
                bubble.bubblePopSQ = bubble.bubbleDropSQ = bubble.bubbleEndOfLevelSQ = RandomSound(type.Name);
            return root;
        }

        /// <summary>A powerup bubble: a grid object with a face of eyes and mouth under its sprite.</summary>
        static void Powerup(Type type)
        {
            var root = GridObject(type, new Color(0.6f, 0.9f, 0.4f));
            // The face hangs under the Sprite child, so it moves and tints with it.
            var face = Obj("Face", root.transform.Find("Sprite"));
            foreach (var part in new[] { "Eye_left", "Eye_right", "Mounth" }) Child<SpriteRenderer>(face.transform, part);
            // Only ThunderBubble gets a Rail child, which holds a ThunderBubbleRail and a
            // LineRenderer.
            if (root.GetComponent<ThunderBubble>() is ThunderBubble thunder) { thunder.rail = Child<ThunderBubbleRail>(root.transform, "Rail"); thunder.rail.gameObject.AddComponent<LineRenderer>(); }
            // Fill runs again because the face, the rail and its line renderer were added after
            // Register's pass. Fields that are already set are left alone.
            Placeholders.Fill(root);
        }

        static RandomSound RandomSound(string name)
        {
            // The asset names follow one pattern: RandomSound("Lock_unlock") gives
            // "Lock_unlock_pop" holding "Lock_unlock_pop_1".
            var sound = Asset<RandomSound>(name + "_pop");
            sound.soundEffects = new[] { Asset<SoundEffect>(name + "_pop_1") };
            // FillAsset gives the single effect its empty asset fields, such as its clip.
            Placeholders.FillAsset(sound.soundEffects[0]);
            return sound;
        }
    }
}
