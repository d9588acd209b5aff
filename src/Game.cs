/*
 * Picks which minigame is active: each child object carries one controller, and selecting an index
 * exits the current controller and initialises the one at that child position.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    public const int MINIGAME_MAIN = 0;
    public const int MINIGAME_MARKET = 1;
    public const int MINIGAME_TABLE = 2;

    /// <summary>
    /// Starts at -1 so the first selectGame(MINIGAME_MAIN) call from Start is not dropped as a
    /// repeat selection.
    /// </summary>
    public static int game = -1;

    private MinigameBaseController[] gameControllers;
    private MinigameBaseController actualGameController;

    private void Start()
    {
        gameControllers = new MinigameBaseController[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            // The array index equals sibling order, so the MINIGAME_ constants reach the right
            // controller only while the children are ordered main, market, table.
            gameControllers[i] = transform.GetChild(i).gameObject.GetComponent<MinigameBaseController>();
        }

        selectGame(MINIGAME_MAIN);
    }

    public void selectGame(int game)
    {
        if(Game.game == game)
        {
            return;
        }

        Game.game = game;

        if (actualGameController != null)
        {
            actualGameController.Exit();
        }

        actualGameController = gameControllers[Game.game];
        actualGameController.Init();
    }
}
