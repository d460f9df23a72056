// The two scenes the engine would load, built in code from the game's classes and Prefab/Scene/.
using System;
using System.Reflection;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Scenes
{
    private const string PrefabPath = "Prefab/Scene/";

    public static void Register()
    {
        SceneManager.RegisterScene("LoadScene", () => new GameObject("LoadScene").AddComponent<LoadScene>());
        SceneManager.RegisterScene("GameScene", BuildGameScene);
    }

    // Objects are made in Awake order: TimerController first (Player.Awake adds a timer), then
    // AssetController (tables, saves, pools), then what uses them. Start runs in the same order.
    private static void BuildGameScene()
    {
        Camera mainCamera = Make<Camera>("Main Camera", c => c.fieldOfView = 57);
        mainCamera.tag = "MainCamera";
        Place(mainCamera, new Vector3(0, 7.6f, -6.35f), 50);

        Light sun = Make<Light>("Directional Light", null);
        sun.transform.rotation = Quaternion.Euler(50, -30, 0);

        Make<TimerController>("TimerController", null);

        Make<AssetController>("AssetController", a =>
        {
            foreach (FieldInfo f in typeof(AssetController).GetFields())
            {
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(a, Resources.Load<GameObject>(PrefabPath + f.Name));
                }
            }
            a.Roads = new[] { Resources.Load<GameObject>(PrefabPath + "Scene0Road"), Resources.Load<GameObject>(PrefabPath + "Scene1Road") };
        });

        GameObject roadGroup = new GameObject("RoadGroup");
        for (int i = 0; i < 4; i++)
        {
            Spawn("Road", roadGroup.transform);
        }
        GameObject[] backs = { new GameObject("SceneBack0"), new GameObject("SceneBack1") };
        backs[1].SetActive(false);
        GameObject playerCar = Spawn("PlayerCar", null);

        Make<GameController>("GameController", g =>
        {
            g.RoadGroup = roadGroup;
            g.PlayerCar = playerCar;
            g.SceneBacks = backs;
        });

        // The game UI panel: one full-screen "touch" loader that the finger lands on.
        UIPanel gameUi = Make<UIPanel>("GameUi", p =>
        {
            p.ui = new GComponent { name = "GameUi" };
            p.ui.SetSize(Screen.width, Screen.height);
            GLoader touch = new GLoader { name = "touch" };
            touch.SetSize(Screen.width, Screen.height);
            p.ui.AddChild(touch);
        });
        Camera posCamera = Make<Camera>("PosCamera", c => c.fieldOfView = 57);
        Place(posCamera, new Vector3(0, 7.6f, -6.35f), 50);
        Make<InputController>("InputController", c =>
        {
            c.GameUi = gameUi;
            c.PosCamera = posCamera;
            c.SunLight = sun;
        });

        // Garage show models, away from the road: three car slots and the funnel stand.
        Make<ShowModel>("showpos01", s =>
        {
            s.transform.position = new Vector3(100, 0, 0);
            s.pos = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                Transform slot = new GameObject("pos" + i).transform;
                slot.SetParent(s.transform, false);
                slot.localPosition = new Vector3((i - 1) * 3, 0, 0);
                s.pos[i] = slot;
            }
        });
        Make<FunnelShow>("FunnelPos", f => f.transform.position = new Vector3(100, 0, 10));
    }

    // A new root object with one component whose fields are set before its Awake, as a scene's are.
    private static T Make<T>(string name, Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    private static GameObject Spawn(string prefab, Transform parent)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(PrefabPath + prefab), parent);
        go.name = prefab;
        return go;
    }

    private static void Place(Component c, Vector3 position, float pitch)
    {
        c.transform.SetPositionAndRotation(position, Quaternion.Euler(pitch, 0, 0));
    }
}
