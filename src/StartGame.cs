/*
 * Button handler that hides the tutorial panel and shows its toggle button through the
 * GameController found in Awake.
 */
using UnityEngine;

public class StartGame : MonoBehaviour
{
    private Game.GameController gameController;

    void Awake()
    {
        gameController = FindObjectOfType<Game.GameController>();
    }

    public void gameControllerStart()
    {
        gameController.ShowPanelFTUE(false);
        gameController.FTUEPanelToggleButton.SetActive(true);
    }
}
