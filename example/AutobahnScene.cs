// The host's part: the game's one scene, built from the game's own classes as a level designer wires
// it in Unity's editor (prefabs, fields, layers, persistent listeners). Art is blank placeholders:
// empty clips and sprites of a size.
using System.Linq;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.ItemSystem;
using Jallatia.Autobahn.News;
using Jallatia.Autobahn.Steam;
using Jallatia.Autobahn.Tutorial;
using Jallatia.Autobahn.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Splines;
using UnityEngine.UI;
using UnityStandIn;

namespace Example
{
    /// <summary>
    /// The helpers at the top create GameObjects and common components. The methods below build the
    /// prefabs: runner, police, cars, items, pickups and sections. Build puts all of these into one
    /// scene and links the UI toggles and buttons to them.
    /// </summary>
    public static class AutobahnScene
    {
        /// <summary>The road's lanes: x of the oncoming lane and of the two lanes the runner's way.</summary>
        private static readonly float[] Lanes = {-5f, 0f, 5f};

        /// <summary>
        /// The default section length. Section places its driving points at 0, half and full
        /// length, which is 0, 30 and 60 for this value.
        /// </summary>
        private const float SectionLength = 60f;

        /// <summary>The active scene object of that name, or its instance's "(Clone)".</summary>
        public static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>()
            .FirstOrDefault(c => c.name == name || c.name == name + "(Clone)");

        /// <summary>
        /// SetParent with worldPositionStays false, followed by setting localPosition, makes
        /// position relative to the parent; with a null parent the object is a root and position is
        /// in world space.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, Vector3 position = default)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        private static T Add<T>(string name, Transform parent = null, Vector3 position = default) where T : Component =>
            Go(name, parent, position).AddComponent<T>();

        /// <summary>A trigger goes on the layer that rays pass through, so that cars and the ground check ignore it.</summary>
        private static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default, bool trigger = false)
        {
            // A non-trigger box keeps the object's current layer, so solid boxes stay visible to
            // rays.
            var box = go.AddComponent<BoxCollider>();
            (box.size, box.center, box.isTrigger) = (size, center, trigger);
            if (trigger)
                go.layer = LayerMask.NameToLayer("Ignore Raycast");
            return box;
        }

        private static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// Only State and the shown GameObjects are set; with no objects passed, the toggle's
        /// GameObjects array is empty.
        /// </summary>
        private static GameplayToggle Toggle(string name, Transform parent, bool state, params GameObject[] shown)
        {
            var toggle = Add<GameplayToggle>(name, parent);
            (toggle.State, toggle.GameObjects) = (state, shown);
            return toggle;
        }

        /// <summary>
        /// The button's child label shows the button's own name, and Program's Click and
        /// AutobahnScene.Find look buttons up by that same name.
        /// </summary>
        private static Button Button(string name, Transform parent)
        {
            var button = Add<Button>(name, parent);
            Text(name + " label", button.transform, name);
            return button;
        }

        /// <summary>
        /// Each sound gets an AudioSource and a one-clip array; playOnAwake is passed on as
        /// PlayAfterAssigning.
        /// </summary>
        private static AssignRandomClipToAudioSource Sound(GameObject go, AudioClip clip, bool playOnAwake)
        {
            go.AddComponent<AudioSource>();
            var sound = go.AddComponent<AssignRandomClipToAudioSource>();
            (sound.Clips, sound.PlayAfterAssigning) = (new[] {clip}, playOnAwake);
            return sound;
        }

        /// <summary>A particle effect that removes itself once it has played.</summary>
        public static GameObject Fx(string name, float seconds)
        {
            // The DestroyAfterParticleSystemFinished component is pointed at the same
            // ParticleSystem whose duration is set to seconds.
            var fx = Host.Prefab(name);
            fx.AddComponent<ParticleSystem>().duration = seconds;
            fx.AddComponent<ParticleSystemRenderer>().renderMode = ParticleSystemRenderMode.Mesh;
            fx.AddComponent<DestroyAfterParticleSystemFinished>().System = fx.GetComponent<ParticleSystem>();
            return fx;
        }

        private static GameObject Hint(string name, string text)
        {
            var hint = Host.Prefab(name);
            hint.AddComponent<TextMeshProUGUI>().text = text;
            return hint;
        }

        /// <summary>The runner: Player beside its Character, with models, sounds and its blood effect.</summary>
        public static Player Runner(Vector3 position)
        {
            // The runner is a root object at the given world position, because Go is called
            // without a parent.
            var go = Go("Runner", null, position);
            var character = go.AddComponent<Character>();
            character.Body = go.GetComponent<Rigidbody>();
            (character.Body.mass, character.Body.constraints) = (20f, RigidbodyConstraints.FreezeRotation);
            go.AddComponent<Animator>();
            // A solid 1x2x1 box, not a trigger, so it keeps its layer.
            Box(go, new Vector3(1, 2, 1));
            character.JumpHeight = 12f;
            // The ground check uses the Default layer; Box moves triggers to Ignore Raycast, so
            // trigger volumes do not count as ground.
            character.GroundLayer = LayerMask.GetMask("Default");
            character.Models = new[] {Go("Model runner", go.transform), Go("Model robber", go.transform)};
            var blood = Fx("Blood", 2f);
            // The blood prefab carries AdjustViolenceToSetting, pointed at its own particle
            // system.
            blood.AddComponent<AdjustViolenceToSetting>().bloodFX = blood.GetComponent<ParticleSystem>();
            character.DeathFxPrefab = blood;
            // A 0.3-second pickup clip under the runner, with PlayAfterAssigning on and
            // ReassignOnAwake off.
            character.ItemPickupAudio = Sound(Go("Pickup sound", go.transform), Host.Clip("pickup", 0.3f), true);
            character.ItemPickupAudio.ReassignOnAwake = false;
            // Each footstep is a separate prefab with its own sound; LayeredAudioSource is given
            // that prefab's AssignRandomClipToAudioSource.
            var step = Host.Prefab("Footstep");
            Sound(step, Host.Clip("step", 0.2f), true);
            character.Footsteps = Add<LayeredAudioSource>("Footsteps", go.transform);
            character.Footsteps.Prefab = step.GetComponent<AssignRandomClipToAudioSource>();
            // Character is on the same object, so Player's Awake could also find it through
            // GetComponent; the assignment makes the link explicit.
            var player = go.AddComponent<Player>();
            player.Character = character;
            return player;
        }

        /// <summary>The stats and achievements, which report to the news show beside them.</summary>
        public static SteamAchievements News()
        {
            // NewsShow and SteamAchievements share one object; Build later reads the show back
            // through achievements.NewsShow for the helicopter and the ticker.
            var news = Add<NewsShow>("News");
            var achievements = news.gameObject.AddComponent<SteamAchievements>();
            achievements.NewsShow = news;
            return achievements;
        }

        public static Police Police(Character chasing, Vector3 position)
        {
            // A 2x2x4 solid box that chases the given character, with two sirens blinking at a
            // 0.25 interval.
            var police = Add<Police>("Police car", null, position);
            Box(police.gameObject, new Vector3(2, 2, 4));
            police.Chasing = chasing;
            police.Sirens = new[] {"Siren blue", "Siren red"}.Select(n => Blinker(n, police.transform, 0.25f)).ToArray();
            return police;
        }

        private static Indicator Blinker(string name, Transform parent, float interval)
        {
            // Each blinker's Light is on its own child object.
            var indicator = Add<Indicator>(name, parent);
            (indicator.Light, indicator.Interval) = (indicator.gameObject.AddComponent<Light>(), interval);
            return indicator;
        }

        /// <summary>A car with its horn, blinkers and wheels, which explodes or breaks down into smoke.</summary>
        public static Vehicle Car(string name, float speed)
        {
            var car = Host.Prefab(name);
            var vehicle = car.AddComponent<Vehicle>();
            // The 2x1.5x4 box is centred 0.75 up, so it spans y 0 to 1.5 and its bottom sits at
            // the car's origin.
            Box(car, new Vector3(2, 1.5f, 4), new Vector3(0, 0.75f, 0));
            vehicle.Speed = speed;
            // The emergency-distance check looks only at the Default layer, which skips trigger
            // volumes.
            vehicle.AccelerationEmergencyDistanceLayerMask = LayerMask.GetMask("Default");
            // The explosion plays for 1 second; the breakdown smoke plays for 30.
            vehicle.ExplosionFxPrefab = Fx("Explosion", 1f);
            vehicle.BreakDownFxPrefab = Fx("Smoke", 30f);
            var smoke = vehicle.BreakDownFxPrefab.AddComponent<IncreaseSpawnParticleOverTime>();
            (smoke.ParticleSystem, smoke.StartRateOverTime, smoke.EndRateOverTime, smoke.RateMultiplier) = (smoke.GetComponent<ParticleSystem>(), 5, 50, 10f);
            var horn = Go("Horn", car.transform);
            // The horn clip is 0.5 seconds long and is not played after assigning; a horn on awake
            // would sound as soon as each car appears.
            Sound(horn, Host.Clip("horn", 0.5f), false);
            vehicle.Horn = horn.AddComponent<Horn>();
            horn.GetComponent<TimerEvent>().Time = 3f;
            // One blinker on each side, with a 0.5 interval, twice the siren interval.
            vehicle.LeftBlinkers = new[] {Blinker("Blinker left", car.transform, 0.5f)};
            vehicle.RightBlinkers = new[] {Blinker("Blinker right", car.transform, 0.5f)};
            // Wheels sit at ±0.8 in x and ±1.4 in z, 0.4 up, with a 0.4 radius, so their lowest
            // point is at y 0, level with the bottom of the car box.
            foreach (var (x, z) in new[] {(-0.8f, 1.4f), (0.8f, 1.4f), (-0.8f, -1.4f), (0.8f, -1.4f)})
                Add<Wheel>("Wheel", car.transform, new Vector3(x, 0.4f, z)).gameObject.AddComponent<SphereCollider>().radius = 0.4f;
            return vehicle;
        }

        /// <summary>An item prefab whose OnUse is wired to its own item component, with its hint.</summary>
        private static Item Item<T>(string name, Item.ItemUsageKind kind, string hint) where T : Component
        {
            var go = Host.Prefab(name);
            var item = go.AddComponent<Item>();
            (item.UsageKind, item.uiTexture, item.Tutorial) = (kind, Host.Sprite(name, 64, 64), Hint(name + " hint", hint));
            // The only object given to the item's GameplayToggle is the Aim child.
            var aim = Go("Aim", go.transform);
            go.GetComponent<GameplayToggle>().GameObjects = new[] {aim};
            Host.Listen(item.OnUse, go.AddComponent<T>(), "OnUse");
            return item;
        }

        /// <summary>
        /// The order is drink, grenade, plank, radio. Build's tutorial uses indexes 0 to 2, so
        /// reordering would change which item each tutorial pickup gives.
        /// </summary>
        public static Item[] Items()
        {
            // The drink has usage kind None, so Player confirms it without a target; the other
            // three are Lane items and receive the offset chosen with A and D.
            var drink = Item<EnergyDrinkItem>("Energy drink", Jallatia.Autobahn.ItemSystem.Item.ItemUsageKind.None, "The energy drink makes you fast and throws cars aside");
            var shield = Host.Prefab("Shield");
            var shieldComponent = shield.AddComponent<EnergyDrinkShield>();
            // The shield is a trigger sphere of radius 2 around its holder.
            shield.AddComponent<SphereCollider>().radius = 2f;
            shield.GetComponent<SphereCollider>().isTrigger = true;
            var glow = Add<MeshRenderer>("Glow", shield.transform);
            // The low-time toggle starts true and blinks the Glow renderer.
            shieldComponent.LowTimeToggle = Toggle("Low time blink", shield.transform, true);
            shieldComponent.LowTimeToggle.Renderers = new Renderer[] {glow};
            drink.GetComponent<EnergyDrinkItem>().Shield = shieldComponent;

            var grenade = Item<GrenadeItem>("Grenade", Jallatia.Autobahn.ItemSystem.Item.ItemUsageKind.Lane, "The grenade blows up the cars ahead in a lane");
            var drop = Host.Prefab("Grenade drop").AddComponent<GrenadeDrop>();
            // A 0.5 cube drop with an explosion radius of 10.
            Box(drop.gameObject, Vector3.one * 0.5f);
            (drop.ExplosionRadius, drop.ExplodeFx) = (10f, Fx("Grenade explosion", 1f));
            grenade.GetComponent<GrenadeItem>().GrenadePrefab = drop;

            var plank = Item<PlankItem>("Plank", Jallatia.Autobahn.ItemSystem.Item.ItemUsageKind.Lane, "The plank throws the cars in a lane off the road");
            var plankDrop = Host.Prefab("Plank drop").AddComponent<PlankDrop>();
            // A flat 4x0.2x1 plank, wide enough to cover a lane.
            Box(plankDrop.gameObject, new Vector3(4, 0.2f, 1));
            plank.GetComponent<PlankItem>().PlankPrefab = plankDrop;

            var radio = Item<TruckerRadioItem>("Trucker radio", Jallatia.Autobahn.ItemSystem.Item.ItemUsageKind.Lane, "The trucker radio calls a truck that clears a lane");
            var truck = Host.Prefab("Truck").AddComponent<TruckerRadioTruck>();
            Box(truck.gameObject, new Vector3(2, 2, 6), new Vector3(0, 1, 0));
            (truck.Speed, truck.CatchUpSpeed, truck.Direction) = (5f, 10f, DrivingPoint.DrivingPointDirection.Backwards);
            radio.GetComponent<TruckerRadioItem>().TruckPrefab = truck;
            return new[] {drink, grenade, plank, radio};
        }

        /// <summary>
        /// A pickup with its one-time hint: a toggle that shows the hint while the runner is in front of the
        /// pickup, and marks the hint seen.
        /// </summary>
        public static ItemPickup Pickup(Transform section, Vector3 position, Item[] items)
        {
            var pickup = Add<ItemPickup>("Item pickup", section, position);
            // A 2x2x2 trigger centred 1 up, so it spans y 0 to 2 around the pickup.
            Box(pickup.gameObject, new Vector3(2, 2, 2), Vector3.up, true);
            pickup.ItemPrefabs = items;
            var box = Add<Spin>("Pickup box", pickup.transform, Vector3.up);
            (box.Speed, box.Directions) = (90f, new Unity.Mathematics.bool3(false, true, false));
            box.gameObject.AddComponent<Hover>().Magnitude = 0.25f;
            var text = Text("Pickup hint text", pickup.transform, "Run into the box to pick up an item");
            pickup.Hint = Toggle("Pickup hint", pickup.transform, true, text.gameObject);
            // The hint starts hidden, shows on player enter and hides on exit; its State starts
            // true.
            pickup.Hint.ActionInitial = GameplayToggle.Action.Disable;
            (pickup.Hint.ActionOnPlayerEnter, pickup.Hint.ActionOnPlayerExit) = (GameplayToggle.Action.Enable, GameplayToggle.Action.Disable);
            // The 4x4x20 trigger is centred 10 behind the pickup, so it covers local z -20 to 0,
            // the stretch the runner crosses while approaching.
            Box(pickup.Hint.gameObject, new Vector3(4, 4, 20), new Vector3(0, 1, -10), true);
            // Any change of the hint toggle calls the pickup's CompleteTutorial.
            Host.Listen(pickup.Hint.OnChanged, pickup, "CompleteTutorial");
            return pickup;
        }

        /// <summary>
        /// A section prefab: ground, and driving points at its start, middle and end in each lane, the
        /// oncoming lane driven backwards; the middle points of the runner's lanes may change lanes.
        /// </summary>
        public static Section Section(string name, float length = SectionLength)
        {
            var go = Host.Prefab(name);
            var section = go.AddComponent<Section>();
            section.Length = length;
            // The ground is 40 wide and 1 thick. It is placed at half length and centred 0.5 down,
            // so its top face is at y 0 and it spans z 0 to length.
            Box(Go("Ground", go.transform, new Vector3(0, 0, length / 2)), new Vector3(40, 1, length), new Vector3(0, -0.5f, 0));
            // Builds lanes[lane][point]: one row per x in Lanes, each with points at 0, half and
            // full length. The first point is the vehicle entry and the last is the exit. With
            // length 60, lane 2 has points at (5, 0), (5, 30) and (5, 60).
            var lanes = Lanes.Select(x => new[] {0f, length / 2, length}.Select(z =>
            {
                var point = Add<DrivingPoint>($"Point {x} {z}", go.transform, new Vector3(x, 0, z));
                point.Flags = z == 0 ? DrivingPoint.DrivingPointFlags.VehicleEntry
                    : z == length ? DrivingPoint.DrivingPointFlags.VehicleExit : DrivingPoint.DrivingPointFlags.None;
                return point;
            }).ToArray()).ToArray();
            // Each point links to the next one in its lane; end points get no next points here.
            foreach (var lane in lanes)
                for (var i = 0; i < 2; i++)
                    lane[i].NextDrivingPoints = new[] {lane[i + 1]};
            // Only lanes 1 and 2 (x 0 and 5) branch at their middle point into either lane's end;
            // lane 0 only runs straight.
            lanes[1][1].NextDrivingPoints = new[] {lanes[1][2], lanes[2][2]};
            lanes[2][1].NextDrivingPoints = new[] {lanes[2][2], lanes[1][2]};
            // On each side at x ±20 there is a RandomPrefab with three tree children: Oak, Pine
            // and Birch.
            foreach (var x in new[] {-20f, 20f})
            {
                var trees = Add<RandomPrefab>("Trees", go.transform, new Vector3(x, 0, length / 2));
                foreach (var tree in new[] {"Oak", "Pine", "Birch"})
                    Go(tree, trees.transform);
            }

            // A cloud 40 up at the middle of the section, with DirectionMax (2, 0, 1).
            Add<Move>("Cloud", go.transform, new Vector3(0, 40, length / 2)).DirectionMax = new Vector3(2, 0, 1);
            return section;
        }

        /// <summary>A car of that prefab in the section, starting at the driving point in that lane and place.</summary>
        public static Vehicle PlaceCar(Section section, Vehicle prefab, int lane, int point, bool oncoming = false)
        {
            var car = Object.Instantiate(prefab, section.transform);
            // The index depends on the points being the section's only DrivingPoints, in creation
            // order: three per lane, lane by lane. Lane 2, point 0 gives 2 * 3 + 0 = 6, the point
            // at (5, 0).
            var start = section.GetComponentsInChildren<DrivingPoint>(true)[lane * 3 + point];
            car.transform.localPosition = start.transform.localPosition;
            // An oncoming car is turned 180 degrees and set to Backwards, for lane 0's traffic.
            if (oncoming)
                (car.Direction, car.transform.rotation) = (DrivingPoint.DrivingPointDirection.Backwards, Quaternion.Euler(0, 180, 0));
            // The car's starting driving point is passed through this named field, the same point
            // it was moved to.
            Host.Set(car, "_inspectorOnlyInitialDrivingPoint", start);
            return car;
        }

        /// <summary>The whole scene: camera, menus, runner, police, road, news and the game's screens.</summary>
        public static void Build()
        {
            var achievements = News();
            var player = Runner(new Vector3(0, 1, 0));
            var runner = player.Character;
            // Only this runner is allowed to grant achievements.
            runner.CanGrantAchievements = true;
            // The police start 15 behind the runner's start.
            var police = Police(runner, new Vector3(0, 1, -15));

            var items = Items();
            // One car prefab with speed 8, reused by every PlaceCar below.
            var car = Car("Car", 8f);
            var normal = new[] {"Section city", "Section forest"}.Select(n => Section(n)).ToArray();
            // Lane 1, point 1 is index 4, the point at (0, 30) in the city section.
            PlaceCar(normal[0], car, 1, 1);
            // Lane 0, point 2 is index 2, the oncoming lane's exit point at (-5, 60), turned
            // around.
            PlaceCar(normal[0], car, 0, 2, true);
            // Lane 2, point 0 is index 6, the point at (5, 0) in the forest section.
            PlaceCar(normal[1], car, 2, 0);
            Pickup(normal[0].transform, new Vector3(0, 0, 50), items);
            Pickup(normal[1].transform, new Vector3(5, 0, 40), items);
            // A billboard in the forest section with a 4x4x4 trigger raised 2, so it spans y 0 to
            // 4, and a Thing child holding the board.
            var blop = Add<Blop>("Billboard", normal[1].transform, new Vector3(15, 0, 30));
            Box(blop.gameObject, new Vector3(4, 4, 4), Vector3.up * 2, true);
            blop.Thing = Go("Billboard sign", blop.transform);
            Go("Billboard board", blop.Thing.transform);

            // At 240 long, the tutorial section's driving points are at 0, 120 and 240.
            var tutorial = Section("Section tutorial", 240f);
            // Three pickups 50 apart, each offering one item: drink, then grenade, then plank.
            Pickup(tutorial.transform, new Vector3(0, 0, 40), new[] {items[0]});
            Pickup(tutorial.transform, new Vector3(0, 0, 90), new[] {items[1]});
            Pickup(tutorial.transform, new Vector3(0, 0, 140), new[] {items[2]});
            // The end trigger spans the 40-wide road at z 230, 10 before the section ends.
            Box(Add<EndTutorialTrigger>("End of tutorial", tutorial.transform, new Vector3(0, 0, 230)).gameObject, new Vector3(40, 4, 2), Vector3.up * 2, true);

            // The world generator uses the two normal sections; the tutorial generator sits on the
            // same object and uses the tutorial section.
            var world = Add<WorldGenerator>("World");
            (world.Character, world.SectionPrefabs) = (runner, normal.ToList());
            var tutorialGenerator = world.gameObject.AddComponent<TutorialWorldGenerator>();
            (tutorialGenerator.WorldGenerator, tutorialGenerator.TutorialSectionPrefabs) = (world, new[] {tutorial}.ToList());

            // The camera: an opening flight through the garage doors, then the spline behind the runner.
            var camera = Add<SplineFollower>("Main Camera", null, new Vector3(0, 3, -90));
            // The camera starts at (0, 3, -90), the opening spline's first knot.
            camera.gameObject.AddComponent<Camera>();
            // The Rigidbody lets trigger contacts, such as the camera passing the garage trigger,
            // be reported.
            camera.gameObject.AddComponent<Rigidbody>();
            Box(camera.gameObject, Vector3.one);
            var opening = Add<SplineContainer>("Opening spline");
            // The middle knot is the garage's position. The last knot has the same coordinates as
            // the game spline's first knot.
            opening.Knots = new[] {new Vector3(0, 3, -90), new Vector3(0, 3, -50), new Vector3(0, 10, -25)};
            opening.gameObject.AddComponent<SplineContainerFollowerExtensions>().FinishedLookTarget = runner.transform;
            var rig = Add<Follow>("Camera rig");
            (rig.Target, rig.Fixed) = (runner.transform, new Unity.Mathematics.bool3(true, true, false));
            var game = Add<SplineContainer>("Game spline", rig.transform);
            game.Knots = new[] {new Vector3(0, 10, -25), new Vector3(0, 6, -12)};
            var gameEnd = game.gameObject.AddComponent<SplineContainerFollowerExtensions>();
            (gameEnd.FinishedLookTarget, gameEnd.Speed, gameEnd.RotationSpeed) = (runner.transform, 0.5f, 90f);
            (camera.Spline, camera.Speed, camera.RotationSpeed) = (opening, 0.1f, 45f);
            // The garage sits at the opening spline's middle knot, so the camera flies through its
            // 6x6x4 trigger. Its doors move along a straight 0 to 1 curve.
            var garage = Add<OpeningSequenceOpenDoors>("Garage", null, new Vector3(0, 3, -50));
            Box(garage.gameObject, new Vector3(6, 6, 4), default, true);
            (garage.Left, garage.Right) = (Go("Door left", garage.transform).transform, Go("Door right", garage.transform).transform);
            garage.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

            // The news helicopter circles over the runner.
            var heliRig = Add<Follow>("Helicopter rig");
            // The helicopter rig follows the runner, and the helicopter starts at (10, 20, 10)
            // relative to the rig.
            heliRig.Target = runner.transform;
            var heli = Add<NewsHelicopter>("News helicopter", heliRig.transform, new Vector3(10, 20, 10));
            (heli.Tracking, heli.Show, heli.Speed) = (runner, achievements.NewsShow, 5f);
            heli.SearchLight = Add<Light>("Search light", heli.transform);
            // The helicopter gets two cameras as children.
            heli.Cameras = new[] {"Helicopter camera", "Door camera"}.Select(n => Add<Camera>(n, heli.transform)).ToList();
            (heli.OffsetInterval, heli.MinOffset, heli.MaxOffset) = (5f, new Vector3(-15, 15, -10), new Vector3(15, 25, 20));
            (heli.FovInterval, heli.MinFov, heli.MaxFov) = (4f, 20f, 60f);
            (heli.CamerasInterval, heli.StoryInterval) = (8f, 30f);

            var canvas = Go("Canvas").transform;
            Add<AdjustMixerVolumeToSetting>("Audio").Mixer = Host.Asset<AudioMixer>("Mixer");

            // The main menu, and the toggle that starts the game: the runner, the police and the
            // helicopter wake up, the menu goes and the game's screens come.
            var menu = Add<MainMenuUIController>("Main menu", canvas);
            // The game screens start hidden; the menu is the first visible screen.
            var gameUI = Go("Game UI", canvas);
            gameUI.SetActive(false);
            // Off at first; it is given both the menu and the game UI objects.
            var running = Toggle("Game running", null, false, menu.gameObject, gameUI);
            running.Behaviours = new Behaviour[] {runner, player, police, heli};
            // The runner, Player input, the police and the helicopter start disabled, so Update
            // runs on none of them until the game starts.
            foreach (var behaviour in running.Behaviours)
                behaviour.enabled = false;

            var singleplayer = Button("Singleplayer", menu.transform);
            // Singleplayer sends the camera onto the game spline and enables the Game running
            // toggle.
            var toSpline = singleplayer.gameObject.AddComponent<ButtonToSplineUIController>();
            (toSpline.Camera, toSpline.Spline) = (camera, game);
            var start = singleplayer.gameObject.AddComponent<ButtonGameplayToggleUIController>();
            (start.GameplayToggle, start.Action) = (running, GameplayToggle.Action.Enable);
            var skip = menu.gameObject.AddComponent<InitialCutsceneSkip>();
            (skip.SingleplayerButton, skip.Camera) = (singleplayer, camera);
            var skipButton = Button("Skip", canvas);
            var skipController = skipButton.gameObject.AddComponent<SkipCutsceneUIController>();
            (skipController.Button, skipController.Camera) = (skipButton, camera);
            // The Cutscene toggle starts on and holds the Skip button.
            camera.ToggleWhileFollowing = Toggle("Cutscene", null, true, skipButton.gameObject);

            var achievementsButton = Button("Achievements", menu.transform);
            achievementsButton.gameObject.AddComponent<ButtonAchievementsUIController>().Text = Text("Achievements text", menu.transform);
            var statsButton = Button("Stats", menu.transform);
            statsButton.gameObject.AddComponent<ButtonStatsUIController>().Text = Text("Stats text", menu.transform);
            var quit = Button("Quit", menu.transform);
            quit.gameObject.AddComponent<QuitGameUIController>().Button = quit;

            // The settings screen, opened from the menu.
            var settings = Add<SettingsUIController>("Settings screen", canvas);
            settings.gameObject.SetActive(false);
            var settingsToggle = Toggle("Settings shown", null, false, settings.gameObject);
            // Settings in the menu and Close settings on the screen both drive the one Settings
            // shown toggle.
            foreach (var (name, parent) in new[] {("Settings", menu.transform), ("Close settings", settings.transform)})
            {
                var open = Button(name, parent).gameObject.AddComponent<ButtonGameplayToggleUIController>();
                open.GameplayToggle = settingsToggle;
            }

            // These add UI Toggles and Sliders, not GameplayToggles. Their names, some with
            // spaces, are what Program's set command looks up.
            Toggle SettingsToggle(string name) => Add<Toggle>(name, settings.transform);
            Slider SettingsSlider(string name) => Add<Slider>(name, settings.transform);
            (settings.ToggleSirenLights, settings.ToggleBlood) = (SettingsToggle("No flashing lights"), SettingsToggle("Reduced violence"));
            (settings.ToggleDisableCutscenes, settings.ToggleInvertItemScroll) = (SettingsToggle("No cutscenes"), SettingsToggle("Invert item scroll"));
            (settings.SliderVolume, settings.SliderGameMusic, settings.SliderGameSounds) = (SettingsSlider("Volume"), SettingsSlider("Music"), SettingsSlider("Sounds"));
            (settings.SliderHornSounds, settings.SliderItemSounds) = (SettingsSlider("Horns"), SettingsSlider("Item sounds"));
            (settings.SliderFootstepSounds, settings.SliderWeatherEffectSounds) = (SettingsSlider("Footsteps"), SettingsSlider("Weather"));
            (settings.ButtonTutorial, settings.ButtonReset) = (Button("Reset tutorials", settings.transform), Button("Reset settings", settings.transform));
            var scroll = settings.gameObject.AddComponent<FixedSizeScrollRect>();
            (scroll.content, scroll.viewport) = (Add<RectTransform>("Settings list", settings.transform), settings.GetComponent<RectTransform>());
            // The list content is 100x400, with a vertical scrollbar and a fixed vertical size.
            scroll.content.sizeDelta = new Vector2(100, 400);
            (scroll.verticalScrollbar, scroll.FixVerticalSize) = (Add<Scrollbar>("Settings scrollbar", settings.transform), true);

            // The game's screens: item icons and hints, the lane picker, pause.
            var gameScreen = gameUI.AddComponent<GameUIController>();
            // The game screen and the lane picker both get the Player.
            gameScreen.Player = player;
            (gameScreen.ItemSelectedPrefab, gameScreen.ItemPreparingPrefab) = (Host.Prefab("Selected frame"), Host.Prefab("Preparing frame"));
            gameScreen.ItemIconLayouter = Add<CircleLayouter>("Item icons", gameUI.transform);
            gameScreen.ItemIconLayouter.Radius = 1f;
            gameScreen.PrepareItemTutorialPrefab = Hint("Prepare item hint", "Hold the left mouse button to get an item ready");
            gameScreen.ChangeItemTutorialPrefab = Hint("Change item hint", "Scroll to pick another item");
            gameScreen.TooManyItemsPrefab = Hint("Too many items hint", "Your pockets are full");
            gameScreen.SelectLaneTutorialPrefab = Hint("Select lane hint", "A or D picks the lane, release the mouse button to throw");
            gameScreen.UseItemTutorialPrefab = Hint("Use item hint", "Release the mouse button to use the item");
            gameScreen.StaggeredPrefab = Hint("Staggered hint", "Ouch! Staggered runners are slow");
            var lanePicker = gameUI.AddComponent<ItemUsageLanePickerUIController>();
            lanePicker.Player = player;
            lanePicker.ItemUsageLaneHighlight = Add<TweenPosition>("Lane highlight", gameUI.transform);
            (lanePicker.ItemUsageLaneHighlight.Type, lanePicker.ItemUsageLaneHighlight.Speed) = (TweenPosition.TweenType.LocalPosition, 20f);
            // The lane highlight starts hidden. It tweens its local position at speed 20 and
            // pulses between scale 1 and 1.2 at speed 4.
            lanePicker.ItemUsageLaneHighlight.gameObject.SetActive(false);
            var pulse = lanePicker.ItemUsageLaneHighlight.gameObject.AddComponent<Pulse>();
            (pulse.Min, pulse.Max, pulse.Speed) = (Vector3.one, Vector3.one * 1.2f, 4f);
            lanePicker.ItemUsageSprite = Add<SpriteRenderer>("Item in use", gameUI.transform);

            var pausePanel = Go("Pause screen", canvas);
            pausePanel.AddComponent<PauseGameUIController>();
            // The pause screen starts hidden; Pause in the game UI and Resume on the pause screen
            // share the Paused toggle.
            pausePanel.SetActive(false);
            var paused = Toggle("Paused", null, false, pausePanel);
            foreach (var (name, parent) in new[] {("Pause", gameUI.transform), ("Resume", pausePanel.transform)})
                Button(name, parent).gameObject.AddComponent<ButtonGameplayToggleUIController>().GameplayToggle = paused;

            // The news ticker and the game over screen listen from objects that stay active.
            var ticker = Add<NewsUIController>("News ticker", canvas);
            var tickerPanel = Go("Ticker", ticker.transform);
            var stripes = tickerPanel.AddComponent<Image>();
            (stripes.sprite, stripes.rectTransform.sizeDelta) = (Host.Sprite("Ticker stripes", 16, 64), new Vector2(1920, 48));
            tickerPanel.AddComponent<RepeatingImage>().Image = stripes;
            (ticker.Show, ticker.TickerSpeed, ticker.NewsText) = (achievements.NewsShow, 400f, Text("News text", tickerPanel.transform));
            ticker.NewsGameplayToggle = Toggle("Ticker shown", ticker.transform, true, tickerPanel);
            var gameOver = Add<GameOverUIController>("Game over", canvas);
            var gameOverPanel = Go("Game over screen", gameOver.transform);
            // The game over panel starts hidden, under the Dead toggle that starts off.
            gameOverPanel.SetActive(false);
            (gameOver.Player, gameOver.Score) = (player, Text("Final score", gameOverPanel.transform));
            gameOver.DeathGameplayToggle = Toggle("Dead", gameOver.transform, false, gameOverPanel);
            // Play again is a child of the hidden panel, so Find and click can only reach it once
            // the panel is shown.
            Button("Play again", gameOverPanel.transform).gameObject.AddComponent<ButtonReloadSceneUIController>();
        }
    }
}
