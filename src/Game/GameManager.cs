/*
 * Connects the template game flow to the scene's GameController. Scene setup finds the controller
 * among root objects, registers it and hides its score. StartGame resets progress only for a fresh
 * game, not a continuation, and then starts the controller. Update drives
 * GameController.UpdateGame while the state is Started.
 */
using NeonPlay;
using NeonPlay.AssetManagement;
using NeonPlay.AudioManagement;
using UnityEngine;

namespace Game
{
    public class GameManager : Template.TemplateGameManager
    {
        private GameController GameController;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            Initialiser.AcquireManager<AudioManager>();
        }

        protected override void LoadAssets(AssetManager.IHandle parentHandle)
        {
            // No assets to load
        }

        protected override void LoadAssetsAfterScene(SceneManager.IScene scene, AssetManager.IHandle parentHandle) { }

        protected override void SetupScene(SceneManager.IScene scene)
        {
            foreach (var obj in scene.RootGameObjectList)
            {
                if (obj.GetComponent<GameController>() != null)
                {
                    GameController = obj.GetComponent<GameController>();
                    RegisterManagedBehaviour<GameManager, GameController>(GameController);
                    // The score stays hidden until GameController.StartGame shows it.
                    GameController.scoreController.Toggle(false);
                }
            }
        }

        protected override void StartGame(bool continuation)
        {
            if (!continuation)
            {
                // A continuation keeps score, multiplier and difficulty, and only moves the car to
                // its spawn.
                GameController.ResetProgress();
            }

            GameController.StartGame();
        }

        public override void StopGame()
        {
            base.StopGame();
        }

        public override void ResetGame() { }

        protected override void AddExtraLife() { }

        protected override void Pause(bool pause) { }

        /// <summary>
        /// Continuing is always allowed, so a crash can resume from the last jump's landing.
        /// </summary>
        protected override bool ContinueGameAllowed => true;

        private void Update()
        {
            if (GameState == State.Started)
            {
                GameController.UpdateGame();
            }
        }
    }
}
