/*
 * Drives the booster-pack opening screen. A coroutine waits for the client login and finds held
 * packs in BoosterPackManager's collection, asking the manager to refresh its inventory when no
 * pack has an instance ID. It then opens the packs one at a time from the end of the list. Each
 * opening shows the pack button, and the final tap asks the manager to unlock the pack; the cards
 * it returns go into the selector, where the player keeps or sells them. The shared
 * packOpeningInProgress flag ties these steps together: OpenBoosterPack waits on it, and only Keep
 * All, a successful sell-all or a refused open clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoosterOpener : MonoBehaviour
{
    [SerializeField] private TutorialHintUI tapHint;
    [SerializeField] private TutorialHintUI keepAllHint;
    public Button backButton;
    /// <summary>
    /// Taps still needed before the unlock request; Reset sets it to 1, so the first tap on each
    /// pack already reaches zero and opens it.
    /// </summary>
    private int tapsLeftToOpen;
    public Button boosterButton;
    public Sprite basicBoosterSprite;
    public Sprite riderBoosterSprite;
    public Sprite bullBoosterSprite;
    public CardSelector selector;
    public Text tapText;
    public GameObject optionsObject;
    public Button keepButton;
    public Button keepAllButton;
    public Button sellButton;
    public Button sellAllButton;
    /// <summary>
    /// Pack currently on screen; it is handed to the manager on the opening tap and cleared right
    /// after, since the manager keeps its own reference in pendingBoosterPackToUnlock.
    /// </summary>
    private BoosterPack activeBooster;
    public Text confirmText;
    public GameObject confirmObject;
    public Button confirmButton;
    public Button cancelConfirmButton;
    public CanvasGroup loadingOverlay;
    /// <summary>
    /// Guards CheckForBoosterPacks against running twice at once; a start made while one is running
    /// exits on its first step, and both exits of the coroutine clear it.
    /// </summary>
    private bool isCheckingBoosterPacks;

    public bool IsCheckingBoosterPacks { get { return isCheckingBoosterPacks; } }

    /// <summary>
    /// Points at the most recently started opener, as each Start overwrites it.
    /// </summary>
    public static BoosterOpener activeOpener;
    public GameObject boosterOpeningPanelGameObject;
    /// <summary>
    /// OpenBoosterPack loops on this each frame; OnCompletePackOpening is the only place that
    /// clears it.
    /// </summary>
    private bool packOpeningInProgress;
    void Start()
    {
        activeOpener = this;
        boosterOpeningPanelGameObject.SetActive(false);
        Reset();
        boosterButton.onClick.AddListener(OnBoosterbuttonClicked);
        // The booster button is hidden before the check starts, as the check may reach
        // OpenBoosterPack, which activates it for a pack, before StartCoroutine returns.
        boosterButton.gameObject.SetActive(false);
        StartCoroutine(CheckForBoosterPacks());
        backButton.onClick.AddListener(OnBackButton);
        // Each option button runs its handler first, then a bounce of that same button and the
        // generic click sound.
        keepButton.onClick.AddListener(() =>
        {
            OnKeepButton();
            OptionBounce(keepButton.transform);
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        });

        keepAllButton.onClick.AddListener(() =>
        {
            OnKeepAllButton();
            OptionBounce(keepAllButton.transform);
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        });

        sellButton.onClick.AddListener(() =>
        {
            OnSellButton();
            OptionBounce(sellButton.transform);          
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        });

        sellAllButton.onClick.AddListener(() =>
        {
            OnSellAllButton();
            OptionBounce(sellAllButton.transform);       
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        });
    }

    void OnBackButton()
    {
    }

    /// <summary>
    /// Restarts the pack check; while a check is already running, the isCheckingBoosterPacks guard
    /// turns this into a no-op.
    /// </summary>
    public void TryCheckForBoosterpacks()
    {
        StartCoroutine(CheckForBoosterPacks());
    }

    IEnumerator CheckForBoosterPacks()
    {
        if (isCheckingBoosterPacks)
            yield break;

        isCheckingBoosterPacks = true;
        // Polls once per frame until PlayFab reports a logged-in client.
        while (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
            yield return 1;

        // The cached collection is used as it is only if some pack in it has an instance ID.
        // Otherwise the manager's UpdateInventory is started, and the coroutine waits until both
        // WaitingForPlayfab and IsUpdatingInventory are false before reading the collection again.
        bool gotBoosterpacks = false;
        List<BoosterPack> boosterPacks = SingletonBehaviour<BoosterPackManager>.Instance.Collection;
        if (boosterPacks != null)
        {
            for (int i = 0; i < boosterPacks.Count; ++i)
            {
                if (!string.IsNullOrEmpty(boosterPacks[i].instanceID))
                {
                    gotBoosterpacks = true;
                    break;
                }
            }
        }

        if (!gotBoosterpacks)
        {
            SingletonBehaviour<BoosterPackManager>.Instance.UpdateInventory();

            while (SingletonBehaviour<BoosterPackManager>.Instance.WaitingForPlayfab())
                yield return 1;

            while (SingletonBehaviour<BoosterPackManager>.Instance.IsUpdatingInventory())
                yield return 1;

            boosterPacks = SingletonBehaviour<BoosterPackManager>.Instance.Collection;
        }
        

        // A collection that is still null only hides the panel and releases the guard.
        if (boosterPacks == null)
        {
            GoBack();
            isCheckingBoosterPacks = false;
            yield break;
        }

        // Walks backward and steps to the previous pack only when the current one's count reaches
        // 0, so a pack with count 3 is opened three times in a row; the manager lowers count on
        // each successful unlock. Packs with no instance ID are skipped.
        for (int i = boosterPacks.Count - 1; i >= 0;)
        {
            if (!string.IsNullOrEmpty(boosterPacks[i].instanceID))
            {
                yield return OpenBoosterPack(boosterPacks[i]);
                if(boosterPacks[i].count == 0)
                    --i;
            }
            else
            {
                --i;
            }
            // One frame pause before the next pack is looked at.
            yield return 1;
        }

        // Reached after every pack has been skipped or emptied; hides the panel and releases the
        // guard.
        GoBack();
        isCheckingBoosterPacks = false;
    }

    IEnumerator OpenBoosterPack(BoosterPack boosterPack)
    {
        // Reset first clears the previous pack's cards and undoes its scale, position and colour
        // changes.
        Reset();
        packOpeningInProgress = true;
        activeBooster = boosterPack;
        var boosterImage = boosterButton.GetComponent<Image>();
        // booster_basic and booster_rider get their own sprites; any other playfabID shows the
        // bull sprite.
        boosterImage.sprite = boosterPack.playfabID == "booster_basic" ? basicBoosterSprite : boosterPack.playfabID == "booster_rider" ? riderBoosterSprite : bullBoosterSprite;

        // Pops the button in from scale 0 to 1 over 0.7 s, with a back-ease overshoot.
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.7f, (v) =>
        {
            boosterButton.transform.localScale = IxroNix.EasingUtility.Interpolate(0f, 1f, v, IxroNix.Easing.Mode.BackEaseOut) * Vector3.one;
        });
        boosterButton.gameObject.SetActive(true);
        boosterButton.interactable = true;
        tapText.gameObject.SetActive(true);
        tapText.text = "TAP ON THE BOOSTER PACK TO OPEN IT";

        SingletonBehaviour<AudioHandler>.Instance.ShouldPlayNewBoosterSound = true;

        tapHint.SetActive(true);
        boosterOpeningPanelGameObject.SetActive(true);
        while (packOpeningInProgress)
        {
            yield return 1;
        }
    }

    void GoBack()
    {
        boosterOpeningPanelGameObject.SetActive(false);
    }

    void OnKeepButton()
    {
        // Selecting every card counts as Keep All, which also ends the pack. A partial keep leaves
        // the remaining cards in the selector and the pack still open.
        List<CardElementUI> selected = selector.GetAllSelectedElements();
        int allCount = selector.GetAllElements().Count;
        if (selected.Count == allCount)
            OnKeepAllButton();
        else
        {
            Debug.Log("selectedCount = " + selected.Count + " allcardCount " + allCount);
            Keep(selected);
        }

    }

    void OnKeepAllButton()
    {
        List<CardElementUI> selected = selector.GetAllElements();
        Keep(selected);
        OnCompletePackOpening();
        keepAllHint.CompletedTutorial();
    }

    void OnSellButton()
    {
        // Same split as OnKeepButton, except that a partial sale asks for confirmation first and
        // does not end the pack.
        List<CardElementUI> selected = selector.GetAllSelectedElements();
        if (selected.Count == selector.GetAllElements().Count)
        {
            OnSellAllButton();
        }
        else
        {
            Confirm(("Are you sure you want to Sell " + selected.Count + " cards?").ToUpper(), () => {
                Sell(selected);
            });
        }
    }

    void OnSellAllButton()
    {
        List<CardElementUI> selected = selector.GetAllElements();
        // The pack ends only if the confirmed sale succeeds, because OnCompletePackOpening is
        // passed to Sell as its finish callback.
        Confirm(("Are you sure you want to Sell ALL cards?").ToUpper(), () =>
        {
            Sell(selected, OnCompletePackOpening);
        });
    }

    void Confirm(string confirmMessage, System.Action onConfirm)
    {
        confirmObject.SetActive(true);
        confirmText.text = confirmMessage;

        // Replacing the event drops the listeners left by earlier prompts, so confirming runs only
        // this onConfirm and no earlier one.
        confirmButton.onClick = new Button.ButtonClickedEvent();
        confirmButton.onClick.AddListener(() =>
        {
            confirmObject.SetActive(false);
            onConfirm();
        });

        cancelConfirmButton.onClick = new Button.ButtonClickedEvent();
        // Cancel only hides the prompt; nothing is sold.
        cancelConfirmButton.onClick.AddListener(() =>
        {
            confirmObject.SetActive(false);
        });
    }


    /// <summary>
    /// Cards are destroyed and the callback run only inside the sell success callback, so if the
    /// request fails the cards stay and the loading overlay is lifted for another try.
    /// </summary>
    void Sell(List<CardElementUI> selected, System.Action onFinish = null)
    {
        Debug.Log("Selling " + selected.Count);

        var playFabCards = new List<Card>();
        for (int i = 0; i < selected.Count; i++)
        {
            playFabCards.Add(selected[i].activeCard);
        }

        StartLoadingPanel();
        SingletonBehaviour<BoosterPackManager>.Instance.SellBackItems(playFabCards, () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.CardSell);
            // Removing from the end keeps indices valid, and the null checks skip elements that
            // Unity has already destroyed.
            for (int i = selected.Count - 1; i >= 0; i--)
            {
                if (selected[i] != null && selected[i].gameObject != null)
                    Destroy(selected[i].gameObject);
                selected.RemoveAt(i);
            }
            FinishLoadingPanel();
            if(onFinish != null)
                onFinish();
        }, FinishLoadingPanel);
    }

    void Keep(List<CardElementUI> selected)
    {
        List<Card> successfullKeptCards = new List<Card>();
        // Each card goes into the local manager for its type before the statistic report;
        // UpdateManagers runs once, after the whole batch.
        for(int i = 0; i < selected.Count; i++)
        {
            successfullKeptCards.Add(selected[i].activeCard);
            BoosterPackManager.InsertItemIntoManagers(selected[i].activeCard);
        }

        SingletonBehaviour<BoosterPackManager>.Instance.ReportCardStatistic(successfullKeptCards);

        for(int i = selected.Count - 1; i >= 0; i--)
        {
            if (selected[i] != null && selected[i].gameObject != null)
                Destroy(selected[i].gameObject);
            selected.RemoveAt(i);
        }

        BoosterPackManager.UpdateManagers();
    }

    private void OnCompletePackOpening()
    {
        packOpeningInProgress = false;
    }

    void Reset()
    {
        sellAllButton.interactable = true;
        sellButton.interactable = true;
        keepButton.interactable = true;

        selector.Clear();
        selector.Selectable = true;

        // The overlay is hidden at once, without a fade, and lets clicks through again.
        loadingOverlay.alpha = 0f;
        loadingOverlay.blocksRaycasts = false;
        loadingOverlay.interactable = false;

        tapsLeftToOpen = 1;
        // Undoes the shake offset and the 4x growth left by the previous pack.
        boosterButton.transform.localScale = Vector3.one;
        boosterButton.transform.localPosition = Vector3.zero;
        // The disabled colour goes back to white because the open fade leaves it clear. The button
        // is non-interactable while it shakes, so without this it would be invisible during the
        // next pack's shake.
        ColorBlock colors = boosterButton.colors;
        colors.disabledColor = Color.white;
        boosterButton.colors = colors;
        tapText.gameObject.SetActive(false);

        confirmObject.SetActive(false);
        optionsObject.SetActive(false);
    }

    void OnBoosterbuttonClicked()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.BoosterPackTear);

        tapsLeftToOpen--;
        tapText.text = "TAP ON THE BOOSTER PACK " + tapsLeftToOpen + " MORE TIMES TO OPEN IT";

        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.GenericButton);
        SmallBounce();

        if (tapsLeftToOpen <= 0)
        {
            tapHint.CompletedTutorial();
            // Disabling the button at zero stops further taps from sending a second open request
            // for the same pack.
            boosterButton.interactable = false;
            var shake = StartCoroutine(ShakeBoosterCard());
            // The stoppable sound handle is kept so that either callback can end it.
            var boosterUnWrapperSound = SingletonBehaviour<AudioManager>.Instance.PlayStoppable(AudioManager.UI.RideBalanceCounter);

            // The shake and the looping sound keep running until the backend answers. A refused
            // open ends this pack's opening with the pack still held, so the check shows it again.
            System.Action<List<Card>> cardsOpened = (list) => {
                boosterUnWrapperSound.Stop();
                StopCoroutine(shake);
                OnOpenedCards(list);
            };
            System.Action openFailed = () => {
                boosterUnWrapperSound.Stop();
                StopCoroutine(shake);
                OnCompletePackOpening();
            };

            SingletonBehaviour<BoosterPackManager>.Instance.OpenBooster(activeBooster, cardsOpened, openFailed);
            activeBooster = null;
            SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.BoosterPackOpen);
        }
    }

    void OptionBounce(Transform target)
    {
        // Scales the target up to 1.1 over 0.1 s; the completion callback then eases it back to 1
        // over 0.2 s.
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.1f, (v) =>
        {
            target.localScale = IxroNix.EasingUtility.Interpolate(1f, 1.1f, v, IxroNix.Easing.Mode.OutQuad) * Vector3.one;
        }, () =>
        {
            SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.2f, (v) =>
            {
                target.localScale = IxroNix.EasingUtility.Interpolate(1.1f, 1f, v, IxroNix.Easing.Mode.OutQuad) * Vector3.one;
            });
        });
    }

    protected void SmallBounce()
    {
        // Same shape as OptionBounce, applied to the booster button and peaking at 1.05.
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.1f, (v) =>
        {
            boosterButton.transform.localScale = IxroNix.EasingUtility.Interpolate(1f, 1.05f, v, IxroNix.Easing.Mode.OutQuad) * Vector3.one;
        }, () =>
        {
            SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.2f, (v) =>
            {
                boosterButton.transform.localScale = IxroNix.EasingUtility.Interpolate(1.05f, 1f, v, IxroNix.Easing.Mode.OutQuad) * Vector3.one;
            });
        });
    }

    IEnumerator ShakeBoosterCard()
    {
        tapText.gameObject.SetActive(false);
        // Loops forever and is stopped only by StopCoroutine in the open request's callbacks.
        while (true)
        {
            // Perlin noise, mostly in 0..1, gives a scale of about 0.95 to 1.05. The offset is
            // (noise − 0.5) × 50 on all three axes, so noise 0.7 moves the button to (10, 10, 10).
            boosterButton.transform.localScale = Vector3.one * (0.95f + Mathf.PerlinNoise((Time.time * 15f), 0f) * 0.1f);
            boosterButton.transform.localPosition = Vector3.one * (-.5f + Mathf.PerlinNoise(4, Time.time * 10f)) * 50f;
            yield return 1;
      }
    }

    void OnOpenedCards(List<Card> cards)
    {
        Debug.Log("OnOpenedCards");
        keepAllHint.SetActive(true);
        // Until the Keep All hint is completed, selection and the keep, sell and sell-all buttons
        // are disabled; keepAllButton is not touched, so it is the one choice left.
        if (!keepAllHint.IsCompleted())
        {
            selector.Selectable = false;
            sellButton.interactable = false;
            sellAllButton.interactable = false;
            keepButton.interactable = false;
        }

        StartCoroutine(PlayCardLineupSound(cards.Count));

        activeBooster = null;
        // Grows the button to 4x its current scale while fading its disabled colour to clear;
        // since the button is non-interactable, that colour is the one shown. The options appear
        // only when the tween ends.
        var startScale = boosterButton.transform.localScale;
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.7f, (v) =>
        {
            boosterButton.transform.localScale = IxroNix.EasingUtility.Interpolate(startScale, startScale * 4f, v, IxroNix.Easing.Mode.OutQuad);
            ColorBlock colors = boosterButton.colors;
            colors.disabledColor = IxroNix.EasingUtility.Interpolate(Color.white, Color.clear, v, IxroNix.Easing.Mode.EaseInQuadratic);
            boosterButton.colors = colors;
        }, () => {
            boosterButton.gameObject.SetActive(false);
            optionsObject.SetActive(true);
        });
        // The cards fill the selector immediately, while the pack tween is still running.
        selector.SetCardSelection(cards);
    }

    IEnumerator PlayCardLineupSound(int cardCount)
    {
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < cardCount; ++i)
        {
            yield return new WaitForSeconds(0.3f);
        }
    }

    void StartLoadingPanel()
    {
        // Fades the overlay in over 0.2 s but starts blocking raycasts at once, so clicks are
        // stopped from the first frame of the request.
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.2f, (f) =>
        {
            loadingOverlay.alpha = f;
        });
        loadingOverlay.blocksRaycasts = true;
        loadingOverlay.interactable = true;
    }

    void FinishLoadingPanel()
    {
        // Mirrors StartLoadingPanel: input is released at once while alpha fades from 1 to 0.
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.2f, (f) =>
        {
            loadingOverlay.alpha = 1f - f;
        });
        loadingOverlay.blocksRaycasts = false;
        loadingOverlay.interactable = false;
    }
}
