/*
 * Shows the bought clothes on a table: Init spawns them from
 * GameControllerCashRegister.clotheSequenceCopy, and touching one plays a short zoom-and-name
 * sequence. onTouchClothe, animationUp and hideText run in that order and share lastToyID, lastToy
 * and isShowToy. isShowToy blocks new touches until the item has shrunk back.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class GameControllerTable : MinigameBaseController
{
    public GameObject shoppingBag;
    public GameObject parentToys;
    public Transform animationPosition;
    public Transform[] positions;
    public TableClothe[] clothes;
    public TextMeshPro textWord;
    private Vector3 textOriginPosition;
    private bool isShowToy;
    private int lastToyID;
    private TableClothe lastToy;
    public AudioClip audioClipShowClothe;
    private void Start()
    {
        textOriginPosition = textWord.transform.position;
        textWord.gameObject.SetActive(false);
        isShowToy = false;
    }

    private void Update()
    {
        
    }

    public override void Exit()
    {
        gameObject.SetActive(false);
        minigamePanel.SetActive(false);
    }

    public override void Init()
    {
        gameObject.SetActive(true);
        minigamePanel.SetActive(true);

        StartCoroutine("createClothe");
    }

    public override void Restart()
    {

    }

    /// <summary>
    /// Spawns up to five items, one every 0.25 s, and stops at the first -1. Entry i uses
    /// positions[i], so positions needs a slot for every item shown. Each item grows from the bag's
    /// position and jumps to its slot.
    /// </summary>
    private IEnumerator createClothe()
    {
        foreach (Transform t in parentToys.transform)
        {
            Destroy(t.gameObject);
        }

        for (int i = 0; i < 5; i++)
        {
            if (GameControllerCashRegister.clotheSequenceCopy[i] != -1)
            {
                yield return new WaitForSeconds(0.25f);

                TableClothe clothe = Instantiate(clothes[GameControllerCashRegister.clotheSequenceCopy[i]], parentToys.transform);
                clothe.gameObject.SetActive(true);
                clothe.setOnTouchCallback(onTouchClothe);
                clothe.setID(GameControllerCashRegister.clotheSequenceCopy[i]);

                clothe.transform.position = shoppingBag.transform.position;
                clothe.transform.localScale = new Vector3(0.4f, 0.4f, 0f);
                clothe.transform.DOScale(new Vector2(1.2f, 1.2f), 0.5f).SetEase(Ease.OutElastic);

                clothe.setOriginPosition(positions[i].position);
                clothe.transform.DOJump(positions[i].position, 1.5f, 1, 0.75f);
                
                playAudioClip(audioClipShowClothe);
            }
            else
            {
                break;
            }
        }
    }

    private void onTouchClothe(int id, TableClothe tableClothe)
    {
        if (isShowToy)
        {
            return;
        }

        isShowToy = true;
        // Drops any hideText call still scheduled before this sequence schedules its own.
        CancelInvoke("hideText");

        lastToyID = id;
        lastToy = tableClothe;
        tableClothe.transform.DOMove(animationPosition.position, 0.45f).OnComplete(animationUp);
        tableClothe.transform.DOScale(2.2f, 0.45f);

        // Kills running camera tweens without completing them, so the new pan starts from where
        // the camera is.
        Camera.main.transform.DOKill(false);
        Camera.main.transform.DOMoveY(animationPosition.position.y + 1.8f, 0.45f);
    }

    private void animationUp()
    {
        textWord.gameObject.SetActive(true);
        // The name text and sound are looked up by the item ID in the localized tables.
        textWord.text = Model.MultilanguageStrings.instance.getText("clotheNames", lastToyID);
        textWord.transform.position = new Vector2(textOriginPosition.x, textOriginPosition.y - 2f);
        textWord.transform.localScale = new Vector3();
        textWord.transform.DOKill();
        textWord.transform.DOMoveY(textOriginPosition.y, 0.4f).SetEase(Ease.OutSine);
        textWord.transform.DOScale(1f, 0.4f);
        playAudioClip(Model.MultilanguageSounds.instance.getSound("toyNames", lastToyID));

        Camera.main.transform.DOKill(false);
        // The text stays for 1.2 s before hideText pans the camera back to y = 0.
        Invoke("hideText", 1.2f);
    }

    private void hideText()
    {
        Camera.main.transform.DOMoveY(0f, 0.45f);
        // isShowToy is cleared only when the shrink ends, so touches during the 0.45 s return are
        // ignored.
        lastToy.transform.DOScale(1.2f, 0.45f).OnComplete(() => {
            isShowToy = false;
        });
        textWord.gameObject.SetActive(false);
        lastToy.reset();
    }
}
