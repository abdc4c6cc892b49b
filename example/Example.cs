// Does Unity's part: registers the build list, fills each scene's objects as the Unity scenes
// would (art, clips and materials are blank placeholders with a name), starts at scene 0 and
// reads commands from standard input, one a line.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public static class Example
{
    /// <summary>
    /// Names the "click" command accepts. The case guard in Run lets only these reach the
    /// reflective Call on the menu; any other word drops to the unknown-command branch.
    /// </summary>
    static readonly string[] buttons = { "next", "Bck", "BuyYes", "WatchVideoYes", "Play", "MainMenu", "Volume", "RateUs", "MoreGames", "ExitGame" };
    /// <summary>
    /// The Enemy methods the "animal" command may call the same way. The animal's name is the
    /// second word and the method the third, as in "animal Fox XRayOn".
    /// </summary>
    static readonly string[] animalCalls = { "AttackRun", "Dead", "ActiveBodyParts", "XRayOn", "XRayOff", "DummyFunction", "GroundChecking" };

    public static void Main()
    {
        Boot();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
        Debug.Log("end");
    }

    public static void Boot() =>
        Engine.Start(("Loading", () => Add<Loading>("Loading")), ("Menu", Menu), ("LevelSelection", () => { }), ("MainScene", MainScene));

    public static void Run(string line)
    {
        Debug.Log("> " + line);
        // Two empty words are appended so that word[1] and word[2] always exist. "show" becomes
        // ["show", "", ""], and "click" alone gives word[1] "", which is no button name and falls
        // to the unknown-command branch instead of throwing.
        var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").Append("").ToArray();
        try
        {
            switch (word[0])
            {
                case "frames":
                    // A missing or non-numeric count makes int.Parse throw, which the catch below
                    // logs; a count of zero or less runs no frame.
                    for (int i = int.Parse(word[1]); i > 0 && !Engine.quit; i--) Engine.Frame();
                    break;
                case "click" when buttons.Contains(word[1]):
                    Call(Find<inappurchase>("Menu"), word[1]);
                    break;
                case "slide" when word[1] == "music" || word[1] == "sound":
                    var menu = Find<inappurchase>("Menu");
                    (word[1] == "music" ? menu.music_sldr : menu.soundClick_sldr).value = float.Parse(word[2]);
                    break;
                case "hold":
                    // Enum.Parse takes one of the four KeyCode names. The set keeps a held key
                    // only once, so holding it twice needs only one "release".
                    Engine.keys.Add(Enum.Parse<KeyCode>(word[1]));
                    break;
                case "release":
                    Engine.keys.Remove(Enum.Parse<KeyCode>(word[1]));
                    break;
                case "animal" when animalCalls.Contains(word[2]):
                    Call(Find<Enemy>(word[1]), word[2]);
                    break;
                case "collide":
                    // Every component of the named object is offered OnCollisionEnter with a
                    // Collision that carries no contact data.
                    Find<Transform>(word[1]).gameObject.SendMessage("OnCollisionEnter", new Collision());
                    break;
                case "load":
                    // This only queues the load; it happens at the load step of a later Frame, so
                    // a "frames" command is needed before the new scene shows.
                    SceneManager.LoadScene(word[1]);
                    break;
                case "show":
                    Debug.Log($"scene {SceneManager.GetActiveScene().name}, time {Time.time:F2}, AudioListener volume {AudioListener.volume}");
                    foreach (var g in Engine.objects)
                        Debug.Log($"  {g.name}{(g.activeSelf ? "" : " (inactive)")}: {string.Join(", ", g.GetComponents<Component>().AsEnumerable())}");
                    break;
                default:
                    Debug.Log("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            // A script's exception arrives from Invoke wrapped in a TargetInvocationException, so
            // the inner one is shown; parse and lookup errors come unwrapped.
            Debug.Log("error: " + (e.InnerException ?? e).Message);
        }
    }

    static void Call(object target, string method)
    {
        // GetMethod finds a public method by name, and it is called with no arguments. A void
        // method gives null and logs nothing, while a bool one logs, for example, "GroundChecking:
        // True".
        var result = target.GetType().GetMethod(method).Invoke(target, null);
        if (result != null) Debug.Log(method + ": " + result);
    }

    static T Find<T>(string name) where T : Component =>
        Engine.Find(name)?.GetComponent<T>() ?? throw new ArgumentException($"no {typeof(T).Name} named {name} in this scene");

    /// <summary>
    /// Objects made while a scene is being built are not woken here; Engine.Load wakes every active
    /// one after the build action returns.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component, new() => Blank(name, true, parent).AddComponent<T>();

    static GameObject Blank(string name, bool active = true, Transform parent = null)
    {
        var blank = new GameObject(name);
        if (parent != null) blank.transform.SetParent(parent);
        blank.SetActive(active);
        return blank;
    }

    static void Menu()
    {
        var menu = Add<inappurchase>("Menu");
        // Each object, text, image, slider, audio source and button that a field of the menu names.
        foreach (var field in typeof(inappurchase).GetFields().Where(f => f.DeclaringType == typeof(inappurchase)))
            if (field.FieldType == typeof(GameObject)) field.SetValue(menu, Blank(field.Name));
            else if (field.FieldType == typeof(Transform)) field.SetValue(menu, Blank(field.Name).transform);
            else if (field.FieldType.IsSubclassOf(typeof(Component))) field.SetValue(menu, Blank(field.Name).AddComponent(field.FieldType));
        menu.weaponLerpPos.position = new Vector3(0, 1, 2);
        menu.music_sldr.value = menu.soundClick_sldr.value = 1;
        menu._Player = new[] { Weapon("Rifle", 0, 30, 0.5f), Weapon("Sniper", 800, 5, 0.9f), Weapon("Magnum", 1500, 8, 0.3f) };
        menu.volumeSprite = new[] { new Sprite { name = "muted" }, new Sprite { name = "sound on" } };
        menu.watchVideoReward = 500;
        (menu.removeAdsPrice, menu.UnlockGunsPrice, menu.UnlockLevelPrice) = (150, 250, 200);
        Add<AdsSequence>("Ads");
    }

    /// <summary>
    /// Every stat comes from one number. For the Sniper, 0.9 gives Accuracy 0.9, Range about 0.1
    /// and ReloadTime 0.45, and FireRate is 0.5 for every weapon.
    /// </summary>
    static inappurchase.Player Weapon(string name, int price, int bullets, float stat) => new inappurchase.Player
    {
        name = name, playerObject = Blank(name), price = price, NoOfBulletsInMagzine = bullets,
        Accuracy = stat, Range = 1 - stat, ReloadTime = stat / 2, FireRate = 0.5f
    };

    static void MainScene()
    {
        var ground = Add<Collider>("Ground");
        // With a size of 1 on y, a centre 0.5 below the origin puts the ground box between y -1
        // and 0, spanning x and z from -50 to 50.
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(100, 1, 100);
        // The one walkable area is flat at y 0 and covers x and z from -20 to 20;
        // NavMesh.SamplePosition clamps points into it.
        NavMesh.areas.Add(new Bounds(Vector3.zero, new Vector3(40, 0, 40)));
        // The player stays at the origin unless moved. GamePlay.player points at this object.
        var player = Add<SimpleController>("Player");
        Add<GamePlay>("GamePlay").player = player.gameObject;
        Animal("Deer", new Vector3(5, 0, 5)).isWalkAtStart = true;
        Animal("Bear", new Vector3(-8, 0, 0)).isAttacker = true;
        Animal("Rabbit", new Vector3(0, 0, -6)).isAlwayesIdle = true;
        var fox = Animal("Fox", new Vector3(6, 0, -4));
        fox.isHeadAct = fox.isHeartAct = true;
        var ragdoll = Add<RagdollForce>("Ragdoll");
        ragdoll.startingVelocity = new Vector3(0, 2, -3);
        ragdoll.gameObject.AddComponent<Rigidbody>();
        // The ragdoll holds three bodies: one on its own object and one on each of these two
        // children.
        Add<Rigidbody>("RagdollArm", ragdoll.transform);
        Add<Rigidbody>("RagdollLeg", ragdoll.transform);
        var shell = Add<ShellDrop>("Shell");
        shell.Sounds = new[] { new AudioClip { name = "shell hit 1" }, new AudioClip { name = "shell hit 2" } };
        // Made inactive, so it gets no Awake or Update itself; copies made by Instantiate are
        // woken as they are made.
        shell.ParticleHit = Blank("ShellSpark", false);
    }

    static Enemy Animal(string name, Vector3 position)
    {
        var animal = Add<Enemy>(name);
        var body = animal.gameObject;
        body.transform.position = position;
        body.AddComponent<Animator>();
        body.AddComponent<NavMeshAgent>();
        body.AddComponent<AudioSource>();
        body.AddComponent<bl_MiniMapItem>();
        // None of the components added above is a CharacterController, so this relies on one
        // arriving along with them. With none, GetComponent gives null and the next line throws.
        var controller = body.GetComponent<CharacterController>();
        controller.center = new Vector3(0, 0.1f, 0);
        // The controller box spans y 0 to 0.2 above the animal's position, so at y 0 its bottom
        // sits on the ground's top face.
        controller.size = new Vector3(1, 0.2f, 1);
        animal.m_rend = body.AddComponent<Renderer>();
        animal.m_rend.material = new Material { name = name + " skin" };
        animal.XRay_Material = new Material { name = "x-ray" };
        // The organs are children of the animal, so GetComponentsInChildren on it reaches them; in
        // this engine they do not move with it.
        animal.headObjct = Blank(name + "Head", true, body.transform);
        animal.heartObjct = Blank(name + "Heart", true, body.transform);
        animal.lungObjct = Blank(name + "Lung", true, body.transform);
        animal.deathSound = new AudioClip { name = name + " death" };
        animal.attackSound = new AudioClip { name = name + " attack" };
        return animal;
    }
}
