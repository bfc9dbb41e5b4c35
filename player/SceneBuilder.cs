using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds scene 0 as the Unity scene holds it: the GUI with its four screens, the level, the
/// player, the original ragdoll and the touch input.
/// </summary>
public static class SceneBuilder
{
    public static PlayerInput Input { get; private set; }

    public static void Build()
    {
        var gui = new GameObject("GUIController", typeof(RectTransform)).AddComponent<GUIController>();
        var title = AddScreen<ScreenGameStart>(gui);
        Get<TextMeshProUGUI>(title, "txtBestScore").transform.parent = AddChild("bestScorePanel", title.transform).transform;
        var hud = AddScreen<ScreenGameplay>(gui);
        Get<Image>(hud, "fadeImage").gameObject.SetActive(false);
        Get<TextMeshProUGUI>(hud, "newRecord").text = "NEW RECORD";
        Get<TextMeshProUGUI>(hud, "newRecord").gameObject.SetActive(false);
        Get<TextMeshProUGUI>(hud, "checkPoint").text = "CHECKPOINT";
        Get<TextMeshProUGUI>(hud, "checkPoint").gameObject.SetActive(false);
        Get<Image>(hud, "lvlProgress").fillAmount = 0;
        Get<TextMeshProUGUI>(hud, "scoreAdd").gameObject.SetActive(false);
        var lose = AddScreen<ScreenLose>(gui);
        lose.newRecord.SetActive(false);
        // Smaller than its full size, so that it pulses once switched on.
        lose.newRecord.transform.localScale = Vector3.one * 0.8f;
        AddScreen<ScreenSettingsPopup>(gui);

        var level = new GameObject("LevelController").AddComponent<LevelController>();
        var platforms = new GameObject[10];
        for (int i = 0; i < platforms.Length; i++)
        {
            platforms[i] = new GameObject("Platform" + i);
            platforms[i].transform.position = new Vector3(0, -0.1f, i * 1.5f);
            platforms[i].transform.localScale = new Vector3(1, 0.2f, 1);
            platforms[i].AddComponent<Renderer>();
        }
        // The start platform reaches back to the right foot, which steps first.
        platforms[0].transform.position = new Vector3(0, -0.1f, -0.75f);
        platforms[0].transform.localScale = new Vector3(1, 0.2f, 2.5f);
        var moving = platforms[5].AddComponent<MoveOnLine>();
        Set(moving, "offset", new Vector3(0, 0, 0.3f));
        Set(moving, "speed", 0.5f);
        Set(level, "platforms", platforms);
        var ragdoll = AddBody("Ragdoll", true);
        ragdoll.SetActive(false);
        Set(level, "ragdoll", ragdoll);

        var body = AddBody("Player", false);
        var walk = body.AddComponent<WalkController>();
        walk.leftFoot = Get<Rigidbody>(walk, "LeftFoot");
        walk.rightFoot = Get<Rigidbody>(walk, "RightFoot");
        walk.rightFoot.position = new Vector3(0.2f, 0, -1.5f);
        // A press of about a second moves a foot 3, past the other foot's next platform.
        walk.maxFootDistance = 3f;
        walk.moveSpeed = walk.moveSpeedDown = 2.6f;
        Set(walk, "stepClip", new AudioClip { name = "step" });
        Set(walk, "rightFootFX", AddChild("rightFootFX", walk.rightFoot.transform));
        Set(walk, "leftFootFX", AddChild("leftFootFX", walk.leftFoot.transform));
        walk.EffectFXOff();
        Set(walk, "footWidth", 0.2f);
        walk.smokeFX = AddChild("smokeFX", body.transform);
        walk.mat = body.AddComponent<Renderer>();
        walk.matSetting = new[] { new Material { name = "day" } };
        level.CurrentPlayer = walk;

        Input = new GameObject("PlayerInput", typeof(RectTransform)).AddComponent<PlayerInput>();
    }

    /// <summary>
    /// Sets a field, private ones too, as Unity's scene loading sets serialized fields.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static T Get<T>(Component root, string name) where T : Component
    {
        return System.Array.Find(root.GetComponentsInChildren<T>(), c => c.name == name);
    }

    /// <summary>
    /// A hidden screen, with a UI object for each of its serialized references, named after it.
    /// </summary>
    private static T AddScreen<T>(GUIController gui) where T : GUIScreen
    {
        var screen = (T)AddChild(typeof(T).Name, gui.transform).AddComponent(typeof(T));
        screen.gameObject.SetActive(false);
        foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (field.FieldType == typeof(GameObject)) field.SetValue(screen, AddChild(field.Name, screen.transform));
            else if (typeof(Component).IsAssignableFrom(field.FieldType)) field.SetValue(screen, AddChild(field.Name, screen.transform).AddComponent(field.FieldType));
        }
        return screen;
    }

    private static GameObject AddChild(string name, Transform parent)
    {
        var child = new GameObject(name, typeof(RectTransform));
        child.transform.parent = parent;
        return child;
    }

    /// <summary>
    /// A body with the player's bones: a pelvis, and legs with feet under them. The original
    /// ragdoll's bones are free and fall; the player's are kinematic until it becomes a ragdoll.
    /// </summary>
    private static GameObject AddBody(string name, bool isRagdoll)
    {
        var body = new GameObject(name);
        AddBone("Pelvis", body.transform, 0, isRagdoll);
        foreach (var (side, x) in new[] { ("Left", -0.2f), ("Right", 0.2f) })
        {
            var leg = AddBone(side + "Leg", body.transform, x, isRagdoll);
            leg.AddComponent<CharacterJoint>().swing1Limit.limit = isRagdoll ? 40 : 0;
            AddBone(side + "Foot", leg.transform, x, isRagdoll).AddComponent<Collider>();
        }
        return body;
    }

    private static GameObject AddBone(string name, Transform parent, float x, bool isRagdoll)
    {
        var bone = new GameObject(name);
        bone.transform.parent = parent;
        bone.transform.position = new Vector3(x, 0, 0);
        var rigidbody = bone.AddComponent<Rigidbody>();
        rigidbody.isKinematic = !isRagdoll;
        rigidbody.useGravity = isRagdoll;
        rigidbody.constraints = isRagdoll ? RigidbodyConstraints.None : RigidbodyConstraints.FreezeAll;
        return bone;
    }
}
