// Part of the host that stands in for the Unity player: a builder for each scene the game loads,
// making only the objects, components and assigned fields that the scene's scripts use (the
// scene files themselves are not part of the project).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Register maps each scene name to a builder that EngineLoop runs when that scene loads; every
    /// builder adds its own camera, because a load starts from an empty scene.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // The menu scene has a camera, the music holder and the main menu, which gets its tap
            // sound through Menu.
            Add("menu", () =>
            {
                AddCamera();
                // The music is kept across loads; a second copy removes itself in Awake.
                GameObject music = new GameObject("MenuMusic");
                music.AddComponent<AudioSource>().clip = Clip("menu_music");
                music.AddComponent<MenuMusicHandler>();
                Menu<MainMenu>("MainMenu").BallSkin = Skin("BallSkin");
            });
            // The planet menu and the help scene below use the same shape: a camera plus one menu
            // with the ball skin.
            Add("planetMenu", () => { AddCamera(); Menu<PlanetMenu>("PlanetMenu").BallSkin = Skin("BallSkin"); });
            Add("stageMenu", () =>
            {
                AddCamera();
                StageMenu menu = Menu<StageMenu>("StageMenu");
                menu.CompletedSkin = Skin("CompletedSkin");
                menu.DisabledSkin = Skin("DisabledSkin");
                menu.OpenSkin = Skin("OpenSkin");
                menu.BallSkin = Skin("BallSkin");
            });
            Add("shop", () =>
            {
                AddCamera();
                GameObject shop = new GameObject("Shop");
                shop.AddComponent<AudioSource>().clip = Clip("tap");
                shop.AddComponent<Purchaser>();
                shop.AddComponent<ShopMenu>().BallSkin = Skin("BallSkin");
            });
            Add("HelpScene", () => { AddCamera(); Menu<HelpMenu>("HelpMenu").BallSkin = Skin("BallSkin"); });
            Add("ScenePolygon", Polygon);
        }

        /// <summary>
        /// Each build first prints "scene: " and the name, so loads show up in the host's output
        /// between command results.
        /// </summary>
        private static void Add(string name, Action build)
        {
            EngineLoop.RegisterScene(name, () =>
            {
                Console.WriteLine("scene: " + name);
                build();
            });
        }

        /// <summary>
        /// The AudioSource with the tap clip goes on the same object as the menu, where HelpMenu's
        /// Start finds it with GetComponent.
        /// </summary>
        private static T Menu<T>(string name) where T : MonoBehaviour
        {
            GameObject menu = new GameObject(name);
            menu.AddComponent<AudioSource>().clip = Clip("tap");
            return menu.AddComponent<T>();
        }

        private static GameObject AddCamera()
        {
            // The MainCamera tag lets Camera.main find this camera, and FadeInOut sits on it
            // because menus such as HelpMenu fetch the fade through Camera.main in Start; z -10
            // keeps the camera in front of everything placed from z 0 to 10.
            GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<FadeInOut>();
            return camera;
        }

        private static GUISkin Skin(string name)
        {
            // The skin carries only its name, which Show prints for buttons that do not use the
            // default skin.
            return new GUISkin { name = name };
        }

        private static AudioClip Clip(string name)
        {
            // A one-sample mono clip at 44100 Hz that only carries the name.
            return AudioClip.Create(name, 1, 1, 44100, false);
        }

        private static Sprite Art(string name, float width, float height)
        {
            // The texture has 100 pixels per world unit and the sprite uses 100 pixels per unit
            // with a centred pivot, so Art("face_normal", 2, 0.6) is 200 by 60 pixels and 2 by 0.6
            // units.
            Texture2D texture = new Texture2D((int)(width * 100), (int)(height * 100)) { name = name };
            return Sprite.Create(texture, new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f), 100);
        }

        private static GameObject Place(string name, Sprite sprite, Vector3 position)
        {
            GameObject o = new GameObject(name);
            o.transform.position = position;
            o.AddComponent<SpriteRenderer>().sprite = sprite;
            return o;
        }

        private static Material StrutMaterial(string name)
        {
            // Each strut material gets a 1 by 1 texture named after the material, which tells the
            // materials apart.
            return new Material(Shader.Find("Sprites/Default")) { mainTexture = new Texture2D(1, 1) { name = name } };
        }

        /// <summary>The stage: a 40-unit ground with the chassis at its left end and the finish at its right.</summary>
        private static void Polygon()
        {
            const float groundWidth = 40f;
            Vector3 start = new Vector3(-10f, 0f, 0f);

            // The ground is 2 units tall and centred at y -2, so its top is at y -1; the collider
            // matches the sprite's size, and ground spans x -20 to 20.
            GameObject ground = Place("Ground", Art("ground", groundWidth, 2f), new Vector3(0, -2f, 0));
            ground.tag = "ground";
            ground.AddComponent<BoxCollider2D>().size = new Vector2(groundWidth, 2f);

            // The background is narrower than the ground, so it scrolls behind it.
            string planet = GameManager.Instance.Planet.ToString();
            // The background sprite is loaded from Resources under a path built from the planet's
            // enum name, then scaled 30 by 17 and placed at z 10, behind everything else.
            GameObject background = Place("Background", Resources.Load<Sprite>("Stages/BG1_" + planet), new Vector3(0, 0, 10));
            background.transform.localScale = new Vector3(30f, 17f, 1f);
            background.AddComponent<BackgroundHandler>().Foreground = ground.GetComponent<Renderer>();

            Sprite normalFace = Art("face_normal", 2f, 0.6f);
            // The name "Chassis" is the one Player.Finish looks up. The collider matches the 2 by
            // 0.6 face sprite, and every face is made at the same size, so swapping faces keeps
            // the drawn size.
            GameObject chassis = Place("Chassis", normalFace, start);
            chassis.AddComponent<Rigidbody2D>().mass = 2f;
            chassis.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.6f);
            BotScript bot = chassis.AddComponent<BotScript>();
            bot.NormalFace = normalFace;
            bot.LittlePainFace = Art("face_little_pain", 2f, 0.6f);
            bot.OuchFace = Art("face_ouch", 2f, 0.6f);
            bot.RealSufferFace = Art("face_real_suffer", 2f, 0.6f);
            bot.DeadFace = Art("face_dead", 2f, 0.6f);
            bot.BlinkFace = Art("face_blink", 2f, 0.6f);
            bot.DamageBlinkFace = Art("face_damage_blink", 2f, 0.6f);
            chassis.AddComponent<ChassisCollisionDetector>();

            GameObject camera = AddCamera();
            // The camera starts 0.6 below the chassis; Camera2DFollow then tracks the chassis and
            // is also given the ground.
            camera.transform.position = new Vector3(start.x, start.y - 0.6f, -10f);
            Camera2DFollow follow = camera.AddComponent<Camera2DFollow>();
            follow.target = chassis.transform;
            follow.Ground = ground.transform;
            // ChassisHandler lives on the camera and gets the three strut materials.
            ChassisHandler sticks = camera.AddComponent<ChassisHandler>();
            sticks.SteelMaterial = StrutMaterial("steel");
            sticks.SpringMaterial = StrutMaterial("spring");
            sticks.AnchorMaterial = StrutMaterial("anchor");

            // Fixed anchors sit just off the chassis ends, joined to it by their hinges.
            List<GameObject> anchors = new List<GameObject>();
            // The offsets are in the chassis's own frame, where it reaches 1 unit to each side and
            // 0.3 below its centre: ±1.6 puts each hinge 0.6 beyond an end, level with the
            // underside.
            Vector2[] offsets = { new Vector2(-1.6f, -0.3f), new Vector2(1.6f, -0.3f) };
            for (int i = 0; i < offsets.Length; i++)
            {
                // The two anchors are named "fixed0" and "fixed1".
                GameObject anchor = Anchor.CreateAnchor(0, 0, "fixed" + i);
                HingeJoint2D hinge = anchor.AddComponent<HingeJoint2D>();
                hinge.connectedBody = chassis.GetComponent<Rigidbody2D>();
                hinge.connectedAnchor = offsets[i];
                anchors.Add(anchor);
            }

            // The build area is 9 by 5 units centred 0.5 above the start, so it covers x -14.5 to
            // -5.5 and y -2 to 3; at z 1 it is drawn behind the chassis.
            GameObject buildArea = Place("BuildArea", Art("build_area", 9f, 5f), start + new Vector3(0, 0.5f, 1f));
            GameObject mark = Place("SelectionMark", Art("selection_mark", 1f, 1f), start);

            GameObject handlerObject = new GameObject("BuildingHandler");
            handlerObject.AddComponent<AudioSource>();
            BuildingHandler handler = handlerObject.AddComponent<BuildingHandler>();
            handler.BuildAreaRenderer = buildArea.GetComponent<Renderer>();
            handler.SelectionMark = mark.transform;
            handler.MassObj = chassis;
            handler.TrashSound = Clip("trash");
            handler.TapSound = Clip("tap");
            handler.BuildSound = Clip("build");
            // The handler starts with the two hinged anchors in its list; SaveStage stores only
            // those anchors whose IsFixed is false.
            handler.Anchors.AddRange(anchors);

            GameObject effects = new GameObject("WheelEffects");
            effects.AddComponent<AudioSource>().clip = Clip("wheels");
            effects.AddComponent<WheelEffectsHandler>();

            new GameObject("Advertisement").AddComponent<AdvertisementScript>();

            // The finish sits at x 18 (half the ground minus 2), 28 units right of the start;
            // being 3 tall and centred at y 0.5, it spans y -1 to 2 and so stands on the ground's
            // top.
            GameObject finish = Place("Finish", Art("finish", 1f, 3f), new Vector3(groundWidth / 2 - 2f, 0.5f, 0));
            // As a trigger the finish lets the rover pass through, and FinishScript gets
            // OnTriggerEnter2D instead of a collision.
            finish.AddComponent<BoxCollider2D>().isTrigger = true;
            finish.AddComponent<FinishScript>();
        }
    }
}
