using UnityEngine;

/// <summary>
/// First minigame: draws the round's order of clothes and opens the market with it. The market
/// uses up clotheSequence; the table reads clotheSequenceCopy.
/// </summary>
public class GameControllerCashRegister : MinigameBaseController
{
    public static int[] clotheSequence = new int[5];
    public static int[] clotheSequenceCopy = new int[5];

    public override void Init()
    {
        int[] clothesIds = Helpers.Tools.GenerateConsecutiveNumbers(0, transform.parent.GetChild(Game.MINIGAME_MARKET).GetComponent<GameControllerMarket>().clothes.Length);
        Helpers.Tools.ShuffleNumbers(clothesIds);
        int total = Random.Range(1, Mathf.Min(clotheSequence.Length, clothesIds.Length) + 1);

        for (int i = 0; i < clotheSequence.Length; i++)
        {
            clotheSequence[i] = i < total ? clothesIds[i] : -1;
            clotheSequenceCopy[i] = clotheSequence[i];
        }

        transform.parent.GetComponent<Game>().selectGame(Game.MINIGAME_MARKET);
    }

    public override void Exit()
    {
        gameObject.SetActive(false);
    }

    public override void Restart()
    {

    }
}
