// Stand-in for the NeonPlay framework's game manager and managed behaviours, written from the
// game's calls.
using System.Collections.Generic;
using NeonPlay.AssetManagement;
using UnityEngine;

namespace NeonPlay
{
    public static class Template
    {
        /// <summary>
        /// Drives the game's life: Start sets it up and makes it ready, then the play and continue
        /// buttons start games and StopGame ends them.
        /// </summary>
        public abstract class TemplateGameManager : MonoBehaviour
        {
            public enum State
            {
                Loading,
                Ready,
                Started,
                Stopped
            }

            // Loading until Start has set the scene up.
            public State GameState { get; private set; }

            public int Score { get; set; }

            private void Start()
            {
                var handle = new Handle();

                OnInitialise();
                LoadAssets(handle);

                var scene = new Scene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects());
                LoadAssetsAfterScene(scene, handle);
                SetupScene(scene);

                GameState = State.Ready;
            }

            /// <summary>
            /// Hands this manager to the behaviour through its OnInitialise.
            /// </summary>
            protected void RegisterManagedBehaviour<TManager, TBehaviour>(TBehaviour behaviour)
                where TManager : TemplateGameManager
                where TBehaviour : ManagedBehaviour<TManager>
            {
                behaviour.OnInitialise((TManager)this);
            }

            protected virtual void OnInitialise() { }

            protected virtual void LoadAssets(AssetManager.IHandle parentHandle) { }

            protected virtual void LoadAssetsAfterScene(SceneManager.IScene scene, AssetManager.IHandle parentHandle) { }

            protected virtual void SetupScene(SceneManager.IScene scene) { }

            protected virtual void StartGame(bool continuation) { }

            /// <summary>
            /// Ends the game that is going; the state becomes Stopped.
            /// </summary>
            public virtual void StopGame()
            {
                if (GameState == State.Started)
                {
                    GameState = State.Stopped;
                }
            }

            public virtual void ResetGame() { }

            protected virtual void AddExtraLife() { }

            protected virtual void Pause(bool pause) { }

            protected virtual bool ContinueGameAllowed => false;

            // The stand-in's own: the play button. Starts a new game once the game is ready or
            // after a game stopped; at any other time it does nothing and returns false.
            public bool PressPlay()
            {
                if (GameState != State.Ready && GameState != State.Stopped)
                {
                    return false;
                }

                GameState = State.Started;
                StartGame(false);
                return true;
            }

            // The stand-in's own: the continue button. Goes on with the stopped game while
            // ContinueGameAllowed; at any other time it does nothing and returns false.
            public bool PressContinue()
            {
                if (GameState != State.Stopped || !ContinueGameAllowed)
                {
                    return false;
                }

                GameState = State.Started;
                StartGame(true);
                return true;
            }

            private class Handle : AssetManager.IHandle
            {
            }

            private class Scene : SceneManager.IScene
            {
                public Scene(GameObject[] rootGameObjects)
                {
                    RootGameObjectList = rootGameObjects;
                }

                public IReadOnlyList<GameObject> RootGameObjectList { get; }
            }
        }
    }

    /// <summary>
    /// A behaviour owned by a manager, which hands itself over through OnInitialise.
    /// </summary>
    public class ManagedBehaviour<TManager> : MonoBehaviour
    {
        protected TManager Manager { get; private set; }

        public virtual void OnInitialise(TManager ownerManager)
        {
            Manager = ownerManager;
        }

        /// <summary>
        /// Hands the notification to the managers acquired through Initialiser.
        /// </summary>
        public void Trigger(object notification)
        {
            Initialiser.Notify(notification);
        }
    }
}
