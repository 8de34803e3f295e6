// The start: a console program that does the Unity player's part for the game in src/, on the engine
// stand-in in stubs/. It builds the title (scene 0) and the room (scene 1) in code from the game's
// classes, runs the frame loop at 50 frames a second with a small physics step, and takes typed
// commands, one a line (README.md lists them). Art and sound are blank placeholders with names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Components already sent Start, compared by reference, so each gets Start once; an
    /// Instantiate clone is a new object and gets its own. Build empties it.
    /// </summary>
    static readonly HashSet<Component> started = new HashSet<Component>();
    static GameObject feet;
    /// <summary>
    /// Whether Feet was on the floor at the last step, so that OnTriggerExit goes out once, on the
    /// first step off it.
    /// </summary>
    static bool feetOnFloor;

    public static void Main()
    {
        Build(0);
        string line;
        // quitting is checked before each read, so no further line is read after a frame that
        // calls Application.Quit.
        while (!Application.quitting && (line = Console.ReadLine()) != null)
        {
            // The command is the first word, and the rest splits at its last space: "axis Mouse Y
            // 1" gives head "Mouse Y" and last "1". With no space, head and last are both the
            // whole rest.
            string command = line.Trim().Split(' ')[0], rest = line.Trim().Substring(command.Length).Trim();
            int cut = rest.LastIndexOf(' ');
            string head = cut < 0 ? rest : rest.Substring(0, cut), last = rest.Substring(cut + 1);
            // Each command that reaches the loop below runs one frame unless wait sets a count;
            // show, inspect and unknown commands skip the loop and run no frame.
            int frames = 1;
            switch (command)
            {
                // down is cleared after the next frame, so GetButtonDown is true once, while held
                // lasts until release.
                case "press": Input.held.Add(rest); Input.down.Add(rest); break;
                case "release": Input.held.Remove(rest); Input.up.Add(rest); break;
                case "axis": Input.axes[head] = Number(last); break;
                case "click": GUI.pointer = rest; GUI.click = true; break;
                case "point": GUI.pointer = rest; break;
                // "slide 2 90" drags the second slider drawn in the next frame to 90. Sliders
                // count from 1, so the 0 set after each frame matches none.
                case "slide": GUI.sliderToDrag = (int)Number(head); GUI.dragTo = Number(last); break;
                case "collide":
                    GameObject a = Find(head), b = Find(last);
                    // Objects new since the last frame get Start before OnCollisionEnter. A name
                    // Find did not know skips the collision, but a frame still runs.
                    StartNew();
                    if (a && b) Collide(a, b);
                    break;
                // Seconds become frames at 50 a second, rounded: 0.5 gives 25, 0.02 gives 1, 119.8
                // gives 5990.
                case "wait": frames = (int)Math.Round(Number(rest) * 50); break;
                case "show":
                    GUI.shown.ForEach(Console.WriteLine);
                    Console.WriteLine("cursor " + (Screen.lockCursor ? "locked" : "free"));
                    continue;
                case "inspect": Inspect(Find(rest)); continue;
                case "quit": return;
                default: Console.WriteLine("unknown command: " + line); continue;
            }
            for (int i = 0; i < frames && !Application.quitting; i++) Frame();
        }
    }

    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    static GameObject Find(string name)
    {
        var found = GameObject.scene.FirstOrDefault(g => g.name == name);
        if (found == null) Console.WriteLine("no object named " + name);
        return found;
    }

    /// <summary>
    /// Prints world position, Euler angles and any Rigidbody's velocity, then one line per
    /// component with the public fields its own class declares. The Transform is not in components,
    /// so the player's header is followed by Rigidbody, CapsuleCollider, AudioSource and
    /// RigidbodyFPS lines, in the order Build added them.
    /// </summary>
    static void Inspect(GameObject target)
    {
        if (target == null) return;
        var body = (Rigidbody)target.GetComponent(typeof(Rigidbody));
        Console.WriteLine(target.name + " position " + target.transform.position + " rotation " + target.transform.rotation.eulerAngles + (body ? " velocity " + body.velocity : ""));
        foreach (var component in target.components)
        {
            var fields = component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            Console.WriteLine("  " + component.GetType().Name + ":" + string.Concat(fields.Select(f => " " + f.Name + "=" + f.GetValue(component))));
        }
    }

    // One frame: Start for new components; while time runs, FixedUpdate and the physics step; Update;
    // OnGUI; then the frame's destroys and level load.
    static void Frame()
    {
        // The array is fixed here, so components added during this frame get no message until the
        // next, where they start first.
        var components = StartNew();
        // At timeScale 0, physics and FixedUpdate stop while Update and OnGUI still run.
        if (Time.timeScale > 0)
        {
            Broadcast(components, "FixedUpdate");
            Step(components);
        }
        Broadcast(components, "Update");
        GUI.shown.Clear();
        GUI.tooltip = "";
        Broadcast(components, "OnGUI");
        GUI.click = false;
        GUI.sliderToDrag = 0;
        Input.down.Clear();
        Input.up.Clear();
        // deltaTime is 0.02 at timeScale 1 and 0 when paused, so a paused clock stands still.
        Time.time += Time.deltaTime;
        // A destroyed object reads false, and so do a destroyed game object's components. A game
        // object also leaves the scene; a destroyed component stays in its object's list.
        foreach (var obj in UnityEngine.Object.pendingDestroy)
        {
            obj.destroyed = true;
            GameObject.scene.Remove(obj as GameObject);
            Console.WriteLine("destroyed " + obj.name);
        }
        UnityEngine.Object.pendingDestroy.Clear();
        // The new scene replaces the old only after this frame has run through on the old one.
        if (Application.levelToLoad >= 0) Build(Application.levelToLoad);
    }

    static Component[] StartNew()
    {
        var components = GameObject.scene.SelectMany(g => g.components).ToArray();
        foreach (var component in components)
            if (started.Add(component)) Send(component, "Start");
        return components;
    }

    static void Broadcast(IEnumerable<Component> components, string message, params object[] args)
    {
        foreach (var component in components) Send(component, message, args);
    }

    // The engine finds a script's message by name and calls it with or without its parameter.
    static void Send(Component component, string message, params object[] args)
    {
        // Non-public methods count too. A component without the method, or one reading false after
        // a destroy, is skipped.
        var method = component.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (method == null || !component) return;
        try
        {
            method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
        }
        catch (TargetInvocationException e)
        {
            Debug.Log(e.InnerException);
        }
    }

    // The physics: a moving body moves by its velocity and falls if useGravity is set; the floor is at
    // height 0, and a body arriving there collides with the Floor. The feet trigger stays while the
    // player is on the floor and exits when it leaves.
    static void Step(Component[] components)
    {
        var floor = GameObject.FindWithTag("Floor");
        foreach (var body in components.OfType<Rigidbody>())
        {
            var velocity = body.velocity;
            // A body at rest is skipped, gravity included, so the objects placed above the floor
            // stay until something gives them speed.
            if (velocity.x == 0 && velocity.y == 0 && velocity.z == 0) continue;
            // One step takes 9.81 × 0.02 = 0.1962 from the vertical speed, which prints as -0.20
            // after a push from rest.
            if (body.useGravity) velocity.y -= 9.81f * Time.fixedDeltaTime;
            var position = body.transform.position;
            // Taken before the move, so a landing is reported only on the step that reaches 0 from
            // above; horizontal speed is kept on the floor.
            bool above = position.y > 0;
            position = position + velocity * Time.fixedDeltaTime;
            if (position.y <= 0 && velocity.y <= 0) position.y = velocity.y = 0;
            body.velocity = velocity;
            body.transform.position = position;
            if (above && position.y == 0 && floor) Collide(body.gameObject, floor);
        }
        if (!feet) return;
        bool onFloor = feet.transform.position.y <= 0;
        // Stay goes out every step on the floor and Exit once on the first step off it; no Enter
        // is ever sent.
        if (onFloor || feetOnFloor) Broadcast(feet.components, onFloor ? "OnTriggerStay" : "OnTriggerExit");
        feetOnFloor = onFloor;
    }

    static void Collide(GameObject a, GameObject b)
    {
        if (Physics.GetIgnoreLayerCollision(a.layer, b.layer)) return;
        // Each side hears of the other along with that object's Rigidbody, which is null for the
        // Floor. a's components hear first, and the copies let scripts add components meanwhile.
        Broadcast(a.components.ToArray(), "OnCollisionEnter", new Collision { gameObject = b, rigidbody = (Rigidbody)b.GetComponent(typeof(Rigidbody)) });
        Broadcast(b.components.ToArray(), "OnCollisionEnter", new Collision { gameObject = a, rigidbody = (Rigidbody)a.GetComponent(typeof(Rigidbody)) });
    }

    static void Build(int level)
    {
        // Only the scene, started and the feet state are reset; Input, GUI, Time and the ignored
        // layer pairs carry over.
        GameObject.scene.Clear();
        started.Clear();
        feet = null;
        feetOnFloor = false;
        Application.loadedLevel = level;
        Application.levelToLoad = -1;
        Console.WriteLine("loaded level " + level);
        // Level 0 is the title, holding only MainMenu; any other number builds the room.
        if (level == 0)
        {
            new GameObject("MainMenu").AddComponent<MainMenu>().logo = new Texture2D { name = "logo" };
            return;
        }
        new GameObject("RoomManager") { tag = "RoomManager" }.AddComponent<RoomManager>().version = "4.1a";
        new GameObject("Floor") { tag = "Floor" };

        var player = new GameObject("Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<AudioSource>().clip = Clip("jump");
        var controller = player.AddComponent<RigidbodyFPS>();
        player.AddComponent<SmoothMouseLook>();
        var camera = Child("Camera", player, new Vector3(0, 0.6f, 0));
        controller.FPSCamera = camera.AddComponent<Camera>();
        feet = Child("Feet", player, Vector3.zero);
        feet.AddComponent<SetGrounded>().player = player;

        // With the player at the origin and unturned, the paw's world position is (0, 0.6, 0) +
        // (0.3, -0.2, 0.5) = (0.3, 0.4, 0.5), as the tests print it.
        var paw = Child("Paw", camera, new Vector3(0.3f, -0.2f, 0.5f));
        paw.tag = "Paw";
        // "Paw" is entry 8 of LayerMask's table and "PhysObj" is entry 9.
        paw.layer = LayerMask.NameToLayer("Paw");
        paw.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
        paw.AddComponent<Rigidbody>();
        paw.AddComponent<MeshFilter>();
        paw.AddComponent<MeshRenderer>();
        paw.AddComponent<AudioSource>();
        var outline = Child("PawOutline", paw, Vector3.zero);
        outline.AddComponent<MeshFilter>();
        outline.AddComponent<MeshRenderer>();
        var swat = paw.AddComponent<SwatPaw>();
        swat.outlineObj = outline;
        swat.rightPawMesh = new Mesh { name = "rightPaw" };
        swat.leftPawMesh = new Mesh { name = "leftPaw" };
        swat.rightPawOutlineMesh = new Mesh { name = "rightPawOutline" };
        swat.leftPawOutlineMesh = new Mesh { name = "leftPawOutline" };
        swat.swatAudios.swatAudio1 = Clip("swat1");
        swat.swatAudios.swatAudio2 = Clip("swat2");
        swat.swatAudios.swatAudio3 = Clip("swat3");

        var crash = Prefab("CrashParticles", 1);
        var dust = Prefab("DustParticles", 2);
        PhysObj("Mug", objTypeNames.Kitchen, 100, 1, new Vector3(0.5f, 0.8f, 1.5f), crash, dust);
        PhysObj("Television", objTypeNames.Electronics, 60000, 2, new Vector3(-0.5f, 0.8f, 1.5f), crash, dust);
        PhysObj("Vase", objTypeNames.Furniture, 100, 1, new Vector3(0.5f, 1.6f, 2), crash, dust);
        PhysObj("Lamp", objTypeNames.Furniture, 90000, 1, new Vector3(-0.5f, 1.6f, 2), crash, dust);
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    // A prefab is kept out of the scene until Instantiate copies it in.
    static GameObject Prefab(string name, float duration)
    {
        var prefab = new GameObject(name);
        // The constructor puts every new game object in the scene, so the prefab is taken out at
        // once and never gets Start or other messages.
        GameObject.scene.Remove(prefab);
        prefab.AddComponent<ParticleSystem>().duration = duration;
        prefab.AddComponent<DestroyParticleObject>();
        return prefab;
    }

    static void PhysObj(string name, objTypeNames type, int basePointValue, float mass, Vector3 position, GameObject crash, GameObject dust)
    {
        var obj = new GameObject(name) { tag = "PhysObj", layer = LayerMask.NameToLayer("PhysObj") };
        obj.transform.position = position;
        obj.AddComponent<Rigidbody>().mass = mass;
        obj.AddComponent<AudioSource>();
        var properties = obj.AddComponent<PhysObjProperties>();
        properties.objType = type;
        properties.basePointValue = basePointValue;
        properties.audios.audio1 = Clip("crash1");
        properties.audios.audio2 = Clip("crash2");
        properties.audios.audio3 = Clip("crash3");
        properties.audios.hitAudio1 = Clip("hit");
        properties.crashParticles = crash;
        properties.dustParticles = dust;
    }
}
