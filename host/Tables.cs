// The start: the tables that stand for the scene and prefab data the Unity editor would hold: which root
// objects and components each scene has, and the root component of the prefabs whose name does not give it.
using System;
using UnityEngine;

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
                var walls = new GameObject("Walls");
                for (int i = 0; i < 4; i++)
                    new GameObject("Wall" + i, typeof(Wall)).transform.parent = walls.transform;
                Root<GameManager>("GameManager");
            });
            Scene(SceneMode.GameResult, () => UIRootObject().AddComponent<MVPUIManager>());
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
        };

        private static void Scene(SceneMode mode, Action build)
        {
            EngineHost.RegisterScene((int)mode, mode.ToString(), build);
        }

        private static T Root<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        /// <summary>The NGUI root of a scene: layer 8, a UI camera and the panel the UI is made under.</summary>
        private static GameObject UIRootObject()
        {
            return NGUITools.CreateUI(false, 8).gameObject;
        }
    }
}
