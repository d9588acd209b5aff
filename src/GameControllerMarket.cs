/*
 * Runs the market checkout. Clothes from a shared sequence slide in one at a time, and scanning
 * each one adds its price on a calculator display. Once the sequence is used up, a wallet filled
 * with bills for the total appears. Dropping bills into the cash box subtracts them until the
 * total reaches zero, which fades to the table minigame. Keypad presses, scans and payments all
 * drive the same calculator state (displayValue, lastValue, actualOperation, isOperation,
 * decimalCounter), so each step continues from where the previous one left it. Start wires the
 * touch events, Init resets the round, and Exit removes spawned items.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;
using Garnorex.Ads.GarnorexAds;
using System.Text.RegularExpressions;

public class GameControllerMarket : MinigameBaseController
{
    /// <summary>
    /// Members after None are reached from keypad codes 12 to 15 through pressKey, so the member
    /// order matters.
    /// </summary>
    private enum Operation
    {
        None,
        Addition,
        Subtraction,
        Multiplication,
        Division
    }

    /// <summary>
    /// Local Y of the closed cash drawer; openBox slides the drawer to -2.52 to open it and back to
    /// this value to close it.
    /// </summary>
    public const float BOX_POS_Y = -1.06f;

    public AudioSource audioSourceKey;
    public TextMeshPro textMeshProDisplay;
    public GameObject gameObjectCashBox;
    public GameObject gameObjectCreditCard;
    public Scanner scanner;
    public GameObject[] clothes;
    public float[] pricesClothes;
    public Transform itemsParent;
    public GameObject handTuto;

    public GameObject wallet;
    public GameObject shoppingBag;
    public SpriteRenderer spriteRendererBill;
    public SpriteRenderer spriteRendererCoin;
    public ScaleWidthCamera camera;
    public Sprite[] spritesBills;
    public FadeLocalTransition fadeTransition;

    /// <summary>
    /// Denominations run largest first because fillWallet breaks the total down greedily in this
    /// order; index i pairs with spritesBills[i] and with wallet child i.
    /// </summary>
    private int[] billsValue = new int[] { 200, 100, 50, 20, 10, 5 };

    [Header("AUDIO")]
    public AudioClip audioClipOpenCashRegister;
    public AudioClip audioClipCloseCashRegister;
    public AudioClip audioClipTransition;
    public AudioClip audioClipPickScanner;
    public AudioClip audioClipBackScanner;
    public AudioClip audioClipSlide;
    public AudioClip audioClipTakeBill;
    public AudioClip audioClipDepositBill;
    public AudioClip audioClipDropBill;
    public AudioClip[] clothesPriceSound;
    public AudioSource audioSourceMotorBand;
    public AudioSource audioSourceSecond;
    public AudioSource audioSourceThird;
    public AudioSource audioSourceVoice;

    private TouchHandler touchHandler;

    private Operation actualOperation;

    private RaycastHit2D touchOn;
    private Vector3 scannerOriginPosition;
    private Vector3 creditCardOriginPosition;

    private float displayValue;
    private float lastValue;
    private int decimalCounter;
    private bool isOperation;

    private bool boxIsOpen;
    /// <summary>
    /// True while the drawer tween runs; openBox ignores every call until the tween's OnComplete
    /// clears it.
    /// </summary>
    private bool boxIsOping;

    /// <summary>
    /// Next index into GameControllerCashRegister.clotheSequence to bring in.
    /// </summary>
    private int counterClothes;

    private bool moveScanner;

    /// <summary>
    /// Set once the clothes sequence is used up; switches the touch rules, openBox and showWallet
    /// into the payment phase.
    /// </summary>
    private bool walletIsOpen;

    /// <summary>
    /// Wallet bill being dragged; it stays set until its jump into the cash box completes, which
    /// blocks picking another wallet bill.
    /// </summary>
    private Bills billMoved;
    /// <summary>
    /// Bill inside the open drawer being dragged; it is released in place when the touch ends.
    /// </summary>
    private FixedBills fixedBillMoved;

    private void Start()
    {
        touchHandler = GetComponent<TouchHandler>();
        touchHandler.touchBegan += onTouchBegan;
        touchHandler.touchMoved += onTouchMoved;
        touchHandler.touchEnded += onTouchEnded;
    }

    public override void Init()
    {
        gameObject.SetActive(true);
        minigamePanel.SetActive(true);


        actualOperation = Operation.None;

        displayValue = 0f;
        decimalCounter = 0;
        boxIsOpen = false;
        counterClothes = 0;

        // The scanner callbacks drive the round: a check adds the item's price, and a deposit may
        // open the wallet phase.
        scanner.setOnCheckClothe(scanClothe);
        scanner.setOnDepositClothe(depositClothe);

        // Endless yoyo pulse on the scanner; the touch handlers kill it while the scanner is
        // dragged and restart it on release.
        scanner.transform.parent.DOScale(1.08f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(2f);

        // Brings in the first item; a sequence whose first entry is already -1 brings in nothing.
        enterClothe();

        // Origins captured here are where the scanner snaps back to and where the card returns
        // after a swipe.
        scannerOriginPosition = scanner.transform.position;
        creditCardOriginPosition = gameObjectCreditCard.transform.position;

        lastValue = 0f;
        isOperation = false;
        textMeshProDisplay.text = "$0";
        gameObjectCashBox.transform.localPosition = new Vector2(gameObjectCashBox.transform.localPosition.x, BOX_POS_Y);

        gameObjectCreditCard.SetActive(true);
        gameObjectCreditCard.transform.position = creditCardOriginPosition;

        Model.MusicManager.instance.playTrack(0, 0f);

        GarnorexAds.instance.buttonMoreApps.SetActive(false);
        GarnorexAds.instance.ShowInterstitial();

        handTuto.SetActive(false);

        shoppingBag.SetActive(true);
        wallet.SetActive(false);
        // Parks the wallet off-screen to the left; showWallet slides it in to x = -3.46.
        wallet.transform.position = new Vector2(-8f, wallet.transform.position.y);

        walletIsOpen = false;

        // Restores the camera width and position that showWallet changes during payment.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.targetWidth = 720;

        spriteRendererBill.gameObject.SetActive(false);
        spriteRendererCoin.gameObject.SetActive(false);
    }

    public override void Restart()
    {
        
    }

    public override void Exit()
    {
        gameObject.SetActive(false);
        minigamePanel.SetActive(false);
        camera.transform.position = new Vector3(0, 0, -10);
        camera.targetWidth = 720;
        // Removes every spawned item so the next Init starts with none.
        foreach (Transform t in itemsParent)
        {
            Destroy(t.gameObject);
        }
        // Keeps a pending card reappearance from running after the minigame is left.
        StopCoroutine("resetCreditCard");
    }

    private void onTouchBegan(int touchFingerId, Vector2 touchPosition)
    {
        // A zero direction makes the ray a point test that hits the collider under the finger.
        touchOn = Physics2D.Raycast(touchPosition, Vector2.zero);

        // The tests run in this order, so one touch starts at most one drag; the scanner is locked
        // during the wallet phase.
        if (touchOn.collider != null && touchOn.collider.CompareTag("Scanner") && !walletIsOpen)
        {
            moveScanner = true;
            scanner.transform.parent.position = touchPosition;
            scanner.transform.parent.DOKill();
            scanner.transform.parent.localScale = new Vector3(1f, 1f, 1f);
            playSecondAudioClip(audioClipPickScanner);
            handTuto.SetActive(false);
            handTuto.transform.DOKill();
        }
        else if (touchOn.collider != null && touchOn.collider.CompareTag("Bills") && billMoved == null)
        {
            // Picking a bill needs billMoved to be null, and billMoved is cleared only when the
            // previous bill's jump completes, so a second bill can't be taken while one is in
            // flight.
            billMoved = touchOn.collider.gameObject.GetComponent<Bills>();
            billMoved.transform.position = touchPosition;
            billMoved.touch();
            playSecondAudioClip(audioClipTakeBill);
        }
        else if (touchOn.collider != null && touchOn.collider.CompareTag("FixedBills") && boxIsOpen && !walletIsOpen)
        {
            // Drawer bills can be moved only while the drawer is open and outside the wallet
            // phase.
            fixedBillMoved = touchOn.collider.gameObject.GetComponent<FixedBills>();
            fixedBillMoved.transform.position = touchPosition;
            fixedBillMoved.touch();
            playSecondAudioClip(audioClipTakeBill);
        }
    }

    private void onTouchMoved(int touchFingerId, Vector2 touchPosition)
    {
        if (moveScanner)
        {
            scanner.transform.parent.position = touchPosition;
        }
        if (billMoved != null)
        {
            billMoved.transform.position = touchPosition;
        }
        if (fixedBillMoved != null)
        {
            fixedBillMoved.transform.position = touchPosition;
        }
    }

    private void onTouchEnded(int touchFingerId, Vector2 touchPosition)
    {
        if (moveScanner)
        {
            // Releasing the scanner snaps it back to its origin and restarts the hint pulse, with
            // a shorter delay than in Init.
            scanner.transform.parent.position = scannerOriginPosition;
            moveScanner = false;
            playSecondAudioClip(audioClipBackScanner);
            scanner.transform.parent.DOScale(1.08f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
        }

        if (billMoved != null)
        {
            billMoved.transform.DOKill();
            // A released wallet bill always jumps into the cash box, wherever it was dropped.
            billMoved.transform.DOJump(gameObjectCashBox.transform.position, 1f, 1, 0.5f).OnComplete(() =>
            {
                // Subtract, set the bill value, subtract again: the first call only arms
                // Subtraction, and the second applies lastValue minus the bill. With a total of 35
                // and a 20 bill, lastValue becomes 35, the display 20, and the result 15; a
                // further 20 gives -5, which is clamped to 0.
                pressOperation(Operation.Subtraction);
                // fillWallet names bills "bill-" plus their value, so stripping every non-digit
                // from "bill-50" leaves 50.
                setNumber(int.Parse(Regex.Replace(billMoved.name, "[^0-9]", string.Empty)));
                pressOperation(Operation.Subtraction);
                playThirdAudioClip(audioClipDepositBill);

                // IDs are denomination indices from fillWallet: 0 to 3 (200, 100, 50, 20) show on
                // the bill renderer, and 4 and 5 (10, 5) show on the coin renderer.
                if (billMoved.getID() < 4)
                {
                    spriteRendererBill.sprite = billMoved.getSpriteRenderer().sprite;
                    spriteRendererBill.gameObject.SetActive(true);
                }
                else
                {
                    spriteRendererCoin.sprite = billMoved.getSpriteRenderer().sprite;
                    spriteRendererCoin.gameObject.SetActive(true);
                }

                Destroy(billMoved.gameObject);

                billMoved = null;

                // Once the total has been paid down to zero, the game fades out and switches to
                // the table minigame.
                if(displayValue == 0)
                {
                    fadeTransition.BeginFade();
                    fadeTransition.onFadeOut(() => {
                        transform.parent.GetComponent<Game>().selectGame(Game.MINIGAME_TABLE);
                    });
                }
            });
        }

        if (fixedBillMoved != null)
        {
            // Drawer bills stay where they are released instead of jumping.
            fixedBillMoved.transform.position = touchPosition;
            fixedBillMoved.free();
            fixedBillMoved = null;
            playThirdAudioClip(audioClipDropBill);
        }
    }

    /// <summary>
    /// Keypad codes: 0-9 are digits and 10 is the decimal point. Codes from 11 up map to Operation
    /// through i - 11, so 12 is Addition, 13 Subtraction, 14 Multiplication and 15 Division.
    /// </summary>
    public void pressKey(int i)
    {
        audioSourceKey.Play();

        if (i < 10)
        {
            // The first key after an operation starts a new operand, and the value shown so far
            // becomes lastValue for the pending operation.
            if (isOperation)
            {
                lastValue = displayValue;
                displayValue = 0f;
                decimalCounter = 0;
                isOperation = false;
            }

            pressNumber(i);
        }
        else if (i == 10)
        {
            if (isOperation)
            {
                lastValue = displayValue;
                displayValue = 0f;
                decimalCounter = 0;
                isOperation = false;
            }

            // Only the first point counts; displayValue is still whole here, so the dot is
            // appended to the text by hand.
            if (decimalCounter == 0)
            {
                decimalCounter = 1;
                textMeshProDisplay.text = "$" + displayValue + ".";
            }
        }
        else if (i > 10)
        {
            pressOperation((Operation)(i - 11));
        }
    }

    private void pressNumber(int n)
    {
        // Input stops once the value is above 99, so the integer part has at most three digits (99
        // then 5 gives 995), and no decimals can follow a three-digit number.
        if (displayValue > 99)
        {
            return;
        }

        if (decimalCounter == 0)
        {
            displayValue = displayValue * 10 + n;
            textMeshProDisplay.text = "$" + displayValue;
        } else if (decimalCounter <= 2)
        {
            // The first decimal digit adds n tenths and the second adds n hundredths;
            // decimalCounter then reaches 3, and later digits are ignored.
            displayValue = displayValue + n * (decimalCounter == 1 ? 0.1f : 0.01f);
            decimalCounter++;

            // A float prints without trailing zeros, so typing 5, point, 0 would show $5; the
            // extra ".0" keeps the typed zero visible as $5.0.
            textMeshProDisplay.text = "$" + displayValue + ((n == 0 && decimalCounter == 2) ? ".0" : string.Empty);
        }
    }

    /// <summary>
    /// Replaces the operand directly, as a scan or a bill does, and moves the old value to
    /// lastValue so the next pressOperation combines the two.
    /// </summary>
    private void setNumber(float n)
    {
        lastValue = displayValue;
        decimalCounter = 0;
        isOperation = false;

        displayValue = n;

        textMeshProDisplay.text = "$" + displayValue;
    }

    private void pressOperation(Operation operation)
    {
        // The pending operation is applied only when a left operand exists; with lastValue at 0,
        // the call just arms the new operation.
        if (lastValue > 0)
        {
            displayValue = doOperation(actualOperation);

            // Fractional results are rounded to two places by formatting and parsing back, so 10 /
            // 3 stores 3.33; whole results print without decimals.
            if(Mathf.Repeat(displayValue, 1) > 0.001)
            {
                textMeshProDisplay.text = string.Format("${0:#0.00}", displayValue);
                displayValue = float.Parse(string.Format("{0:#0.00}", displayValue));
            }
            else
            {
                textMeshProDisplay.text = "$" + displayValue;
            }

            lastValue = 0f;
        }

        actualOperation = operation;
        isOperation = true;
    }

    /// <summary>
    /// Returns 0 for None and for a division with a zero operand, and Subtraction never goes below
    /// 0. The result is then capped at 999, and anything under 0.01 becomes 0.
    /// </summary>
    private float doOperation(Operation operation)
    {
        float result = 0f;

        switch (operation)
        {
            case Operation.Addition:
                result = lastValue + displayValue;
                break;
            case Operation.Subtraction:
                result = lastValue - displayValue;
                if(result < 0)
                {
                    result = 0;
                }
                break;
            case Operation.Multiplication:
                result = lastValue * displayValue;
                break;
            case Operation.Division:
                if (lastValue != 0f && displayValue != 0f)
                {
                    result = lastValue / displayValue;
                }
                break;
        }

        if(result > 999f)
        {
            result = 999f;
        }

        if(result < 0.01)
        {
            result = 0;
        }

        return result;
    }

    public void buttonOpenBox()
    {
        openBox();
    }

    /// <summary>
    /// Toggles the drawer: with onlyOpen set, an already open drawer stays open, and any call
    /// during the 0.6 s slide is ignored.
    /// </summary>
    private void openBox(bool onlyOpen = false)
    {
        if(boxIsOping)
        {
            return;
        }

        if (boxIsOpen && onlyOpen)
        {
            return;
        }

        boxIsOping = true;
        if (boxIsOpen)
        {
            playAudioClip(audioClipCloseCashRegister);
            gameObjectCashBox.transform.DOLocalMoveY(BOX_POS_Y, 0.6f).SetEase(Ease.InSine).OnComplete(() => {
                boxIsOpen = false;
                boxIsOping = false;
            });
        }
        else
        {
            // Opening clears the calculator, except in the wallet phase, where the display holds
            // the amount still to pay.
            if(!walletIsOpen)
            {
                resetCashRegister();
            }
            playAudioClip(audioClipOpenCashRegister);
            gameObjectCashBox.transform.DOLocalMoveY(-2.52f, 0.6f).SetEase(Ease.OutBounce).OnComplete(() => {
                boxIsOpen = true;
                boxIsOping = false;
            });
        }
    }

    private void resetCashRegister()
    {
        actualOperation = Operation.None;

        displayValue = 0f;
        decimalCounter = 0;
        lastValue = 0f;
        isOperation = false;
        textMeshProDisplay.text = "$0";
    }

    /// <summary>
    /// Swipe animation: after the slide the drawer is opened (never closed), the card is hidden and
    /// returned to its origin, and resetCreditCard shows it again two seconds later.
    /// </summary>
    public void passCreditCard()
    {
        playThirdAudioClip(audioClipSlide);

        gameObjectCreditCard.transform.DOKill();
        gameObjectCreditCard.transform.localScale = new Vector2(1f, 1f);
        gameObjectCreditCard.transform.DOMove(new Vector3(7.02f, -0.57f), 0.6f).SetEase(Ease.InOutSine).OnComplete(() => {
            openBox(true);
            gameObjectCreditCard.SetActive(false);
            gameObjectCreditCard.transform.position = creditCardOriginPosition;
            // Started by name because StopCoroutine with a string, as Exit uses, only stops
            // coroutines started that way.
            StartCoroutine("resetCreditCard");
        });
    }

    private IEnumerator resetCreditCard()
    {
        yield return new WaitForSeconds(2f);

        gameObjectCreditCard.SetActive(true);
        gameObjectCreditCard.transform.position = creditCardOriginPosition;
        // The card pops back in from a fifth of its size.
        gameObjectCreditCard.transform.localScale = new Vector2(0.2f, 0.2f);
        gameObjectCreditCard.transform.DOScale(new Vector3(1f, 1f), 0.2f);
    }

    /// <summary>
    /// An entry of -1 marks an empty or already used slot. A new item is spawned off-screen at x =
    /// -12 and slides in. When the index passes the end of the sequence or reaches a -1, the wallet
    /// phase begins and the panel is hidden.
    /// </summary>
    public void enterClothe()
    {
        // With nothing to bring in at all, walletIsOpen stays false, so the payment phase never
        // starts.
        if(counterClothes == 0 && GameControllerCashRegister.clotheSequence[0] == -1)
        {
            return;
        }

        if(counterClothes >= GameControllerCashRegister.clotheSequence.Length || GameControllerCashRegister.clotheSequence[counterClothes] == -1)
        {
            walletIsOpen = true;
            minigamePanel.SetActive(false);
        }
        else
        {
            GameObject clothe = Instantiate(clothes[GameControllerCashRegister.clotheSequence[counterClothes]], itemsParent);
            clothe.GetComponent<Clothes>().setClotheID(GameControllerCashRegister.clotheSequence[counterClothes]);
            // The item is solid while it slides in and becomes a trigger only once it reaches x =
            // -4.3.
            clothe.GetComponent<BoxCollider2D>().isTrigger = false;
            clothe.transform.position = new Vector2(-12f, clothe.transform.position.y);
            clothe.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            clothe.gameObject.SetActive(true);
            audioSourceMotorBand.Play();

            clothe.transform.DOMoveX(-4.3f, 1f).OnComplete(() => {
                clothe.GetComponent<BoxCollider2D>().isTrigger = true;

                // The tutorial hand appears only when the scanner isn't held: after 3 s it traces
                // from the scanner to the item three times.
                if(!moveScanner)
                {
                    handTuto.transform.DOKill();
                    handTuto.transform.position = scanner.transform.position;
                    handTuto.transform.DOMove(new Vector2(clothe.transform.position.x, clothe.transform.position.y + 1f), 2.2f).SetLoops(3, LoopType.Restart).SetEase(Ease.InOutSine).SetDelay(3f).OnStart(() => {
                        handTuto.SetActive(true);
                    }).OnComplete(() => {
                        handTuto.SetActive(false);
                    });
                }
            });

            // Each used entry is set to -1 in the shared array, so the sequence can be walked only
            // once; the table minigame reads clotheSequenceCopy instead.
            GameControllerCashRegister.clotheSequence[counterClothes] = -1;
            counterClothes++;
        }
    }

    /// <summary>
    /// The next item is requested first, so scanning the last item is what starts the wallet phase.
    /// The Addition / setNumber / Addition sequence sums prices. Scanning 12 gives a display of 12,
    /// with nothing added because lastValue was 0. Scanning 8 then sets lastValue to 12 and the
    /// display to 8, and the sum is 20. Prices and voice clips are indexed by item ID.
    /// </summary>
    private void scanClothe(Clothes clothe)
    {
        enterClothe();
        playAudioClip(audioClipTransition);
        pressOperation(Operation.Addition);
        setNumber(pricesClothes[clothe.getClotheID()]);
        pressOperation(Operation.Addition);
        playVoiceAudioClip(clothesPriceSound[clothe.getClotheID()]);
    }

    private void depositClothe()
    {
        StartCoroutine("showWallet");
    }

    /// <summary>
    /// Waits 2 s after a deposit, then opens the payment view only if the sequence is finished and
    /// something is owed. The wallet slides in, the camera narrows to width 600 and pans, the hints
    /// stop, bills are generated and the drawer opens.
    /// </summary>
    private IEnumerator showWallet()
    {
        yield return new WaitForSeconds(2f);

        if(walletIsOpen && displayValue > 0)
        {
            shoppingBag.SetActive(false);
            wallet.SetActive(true);

            wallet.transform.DOMoveX(-3.46f, 0.5f);
            camera.setTargetWidth(600, 0.5f);
            camera.transform.DOMove(new Vector3(1.2f, 0.11f, -10f), 0.5f);

            handTuto.transform.DOKill();
            scanner.transform.parent.localScale = new Vector3(1f, 1f, 1f);
            scanner.transform.parent.DOKill();

            fillWallet();
            openBox(true);
        }
    }

    /// <summary>
    /// Clears each denomination slot (wallet children 0 to 5), then adds bills greedily, so a total
    /// of 35 yields one 20, one 10 and one 5. Bills in one slot fan out 0.1 to the right with
    /// decreasing sorting order, so the first one is on top.
    /// </summary>
    private void fillWallet()
    {
        float v = displayValue;

        for (int i = 0; i < billsValue.Length; i++)
        {
            foreach(Transform t in wallet.transform.GetChild(i))
            {
                Destroy(t.gameObject);
            }
        }

        for (int i = 0; i < billsValue.Length; i++)
        {
            int count = 0;
            while (v >= billsValue[i])
            {
                GameObject newBill = new GameObject();
                Bills b = newBill.AddComponent<Bills>();
                b.getSpriteRenderer().sprite = spritesBills[i];
                b.getSpriteRenderer().sortingOrder = 30 - count;
                b.transform.parent = wallet.transform.GetChild(i);
                b.setID(i);
                b.transform.localPosition = new Vector3(0.1f * count, 0f, 0f);
                b.name = "bill-" + billsValue[i];
                b.updateColliderSize();
                v -= billsValue[i];
                count++;
            }
        }
    }

    /// <summary>
    /// Each helper plays on its own source, so a pickup sound, a drop sound and a voice line can
    /// overlap; each returns the clip length in seconds.
    /// </summary>
    public float playSecondAudioClip(AudioClip audioClip)
    {
        audioSourceSecond.clip = audioClip;
        audioSourceSecond.Play();

        return audioSourceSecond.clip.length;
    }

    public float playThirdAudioClip(AudioClip audioClip)
    {
        audioSourceThird.clip = audioClip;
        audioSourceThird.Play();

        return audioSourceThird.clip.length;
    }

    public float playVoiceAudioClip(AudioClip audioClip)
    {
        audioSourceVoice.clip = audioClip;
        audioSourceVoice.Play();

        return audioSourceVoice.clip.length;
    }
}
