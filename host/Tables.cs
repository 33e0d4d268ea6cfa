// The start: the tables that stand for the scene and prefab data the Unity editor would hold: which root
// objects and components each scene has, and the root component of the prefabs whose name does not give it.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Tables
    {
        public static void Register()
        {
            Scene(SceneMode.Logo, () => Root<LogoScene>("LogoScene"));
            Scene(SceneMode.Intro, () =>
            {
                UIRootObject();
                Root<IntroScene>("IntroScene");
            });
            Scene(SceneMode.MainGNB, () => Root<MainGNBScene>("MainGNBScene"));
            Scene(SceneMode.LoadingUI, () =>
            {
                UIRootObject();
                Root<LoadingManager>("LoadingManager");
            });
            Scene(SceneMode.Game, () =>
            {
                UIRootObject();
                new GameObject("Entities");
                var walls = new GameObject("Walls").transform;
                View("Scenes/Game/GameManager").GetComponent<GameManager>().walls = new[]
                {
                    MakeWall(walls, Wall.Type.Left, -3.1f, 0.5f),
                    MakeWall(walls, Wall.Type.Right, 3.1f, 0.5f),
                    MakeWall(walls, Wall.Type.Top, 0f, 4f),
                    MakeWall(walls, Wall.Type.Bottom, 0f, -3f),
                };
            });
            Scene(SceneMode.GameResult, () =>
            {
                var root = UIRootObject();
                // The party's four slots on the result's title screen.
                root.AddComponent<MVPUIManager>().playUnitSlots = new[] { 0, 1, 2, 3 }
                    .Select(i => root.transform.Find("ui_game_result/ui_unit_group/ui_unit_slot_0" + i).GetComponent<UIUnitSlot>()).ToArray();
            });
            Scene(SceneMode.Prologue, () =>
            {
                UIRootObject();
                Root<PrologueScene>("PrologueScene");
            });
            foreach (var prefab in Prefabs)
                EngineHost.RegisterPrefab(prefab.Item1, prefab.Item2);
        }

        /// <summary>Prefabs whose root class is not the prefab name without underscores.</summary>
        public static readonly Tuple<string, Type>[] Prefabs =
        {
            Tuple.Create("ui_popup_common_ok", typeof(UIPopupOk)),
            Tuple.Create("ui_popup_loading", typeof(UIPopupGameLoad)),
            Tuple.Create("ui_popup_game_revive", typeof(UIPopupExitGameConfirm)),
            Tuple.Create("ui_popup_game_revive_waiting", typeof(UIPopupExitGameConfirm)),
            Tuple.Create("ui_popup_next_outcell", typeof(UIPopupNextTowerInfo)),
            Tuple.Create("ui_popup_restore_id", typeof(UIPopupCommonTitle)),
            Tuple.Create("ui_popup_episode_point", typeof(UIPopupEpisodeClearPoint)),
            Tuple.Create("ui_popup_unit_book_sort", typeof(UIPopupUnitSort)),
            Tuple.Create("ui_popup_unit_friend_sort", typeof(UIPopupUnitSort)),
            Tuple.Create("ui_popup_unit_detail_small", typeof(UIPopupUnitDetail)),
            Tuple.Create("ui_popup_unit_detail_friend", typeof(UIPopupUnitDetail)),
            Tuple.Create("FX@GameLootNormalCard", typeof(GameUnitCard)),
            Tuple.Create("FX@GameLootSpecialCard", typeof(GameUnitCard)),
            // Screens shared by several layer modes: no root class, each mode adds its own (UIGNBLayer.LayerLoad).
            Tuple.Create("ui_unit_list", (Type)null),
            Tuple.Create("ui_unit_list_category", (Type)null),
        };

        private static void Scene(SceneMode mode, Action build)
        {
            EngineHost.RegisterScene((int)mode, mode.ToString(), build);
        }

        private static T Root<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        /// <summary>A scene root whose structure the code needs (cameras, arrays, references left empty) from a JSON
        /// view under src/Resources/Scenes, named after the view.</summary>
        private static GameObject View(string path)
        {
            var go = (GameObject)Object.Instantiate(Resources.Load(path));
            go.name = path.Substring(path.LastIndexOf('/') + 1);
            return go;
        }

        /// <summary>A side of the 6.2 x 7 m arena (GameMeterData), centred on the units' spawn offset (0, 0.5).</summary>
        private static Wall MakeWall(Transform parent, Wall.Type type, float x, float y)
        {
            var wall = new GameObject(type.ToString(), typeof(Wall)).GetComponent<Wall>();
            wall.type = type;
            wall.transform.parent = parent;
            wall.transform.position = new Vector3(x, y, 0f);
            return wall;
        }

        /// <summary>The NGUI root of a scene: layer 8, a UI camera and the panel the UI is made under.</summary>
        private static GameObject UIRootObject()
        {
            return NGUITools.CreateUI(false, 8).gameObject;
        }
    }
}
