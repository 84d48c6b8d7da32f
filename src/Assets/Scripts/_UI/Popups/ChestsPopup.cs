/*
 * Runs the chest-opening popup in three steps: choosing a chest type, listing the possible rewards
 * with the price, and a card screen where a chest model animates and the player picks cards. The
 * instance stores itself in a static field, so static helpers such as Show, Hide and PauseCanTake
 * reach it. On Start, and again on every hide, owned chests are looked for, Premium before
 * General. If one exists, it is consumed after other popups close and the card screen opens
 * without charging, so the popup stays open until none remain. Paid openings go through
 * onClick_purchaseChest.
 */
using Stores.DataManagers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChestsPopup : MonoBehaviour
{
    #region params

    /// <summary>
    /// Public static gate. It is false while the opening animation runs and for 1.5 s after
    /// PauseCanTake, and true once cards may be picked.
    /// </summary>
    public static bool CanTakeCards;
    /// <summary>
    /// Set in Awake. The last instance to wake becomes the target of the static members.
    /// </summary>
    static ChestsPopup Instance;
    [SerializeField][Header ("General")] GameObject StepChoseChestType;
	[SerializeField] GameObject StepShowRewards;
	[SerializeField] GameObject StepShowMyRewards;
    [SerializeField] Button backButton;
    [Header ("Step - show rewards")]
	[SerializeField] RectTransform layout;
	[SerializeField] Button goldButton;
	[SerializeField] Button silverButton;
	[SerializeField] GameObject goldBackground;
	[SerializeField] GameObject silverBackground;
	[SerializeField] Text goldPrice;
	[SerializeField] Text silverPrice;
	[SerializeField] Text chestNameField;
	[SerializeField] ChestRewardItemUI itemTemplate;
	[Header ("Step - show my rewards")]
	[SerializeField] ChestRewardItemUI[] myRewards;
	[SerializeField] Button[] OpenCardButtons;
	[SerializeField] Text[] CardsPrices;
	[SerializeField] Text[] YourChose;
	[SerializeField] Button OpenMoreGold;
	[SerializeField] Button OpenMoreSilver;
	[SerializeField] Text OpenMoreGoldPrice;
	[SerializeField] Text OpenMoreSilverPrice;
	[SerializeField] Button skipAnimationButton;
    [SerializeField] RawImage renderTextureImage;
    [SerializeField] Text chooseCard;

    private ChestType chosenChestType;
    [SerializeField] ScrollRect rewardsScrollRect;
    /// <summary>
    /// Cleared while the pointer is over the rewards list. While it is cleared, scrollBlockTimer
    /// does not count down.
    /// </summary>
    private bool autoScrollAllowed = true;
    /// <summary>
    /// Seconds of idle time left before auto-scrolling starts. It is reset to 1 on scroll enter and
    /// on scroll exit.
    /// </summary>
    private float scrollBlockTimer = 1.0f;
    /// <summary>
    /// Auto-scroll direction, +1 or −1, flipped at either end of the scroll range.
    /// </summary>
    private float dir = 1f;

    #endregion

    #region init

    /// <summary>
    /// False when no instance exists. Otherwise, whether the popup is active in the hierarchy,
    /// which also depends on its parents.
    /// </summary>
    public static bool IsShowing 
    { 
        get 
        {
            if (Instance != null)
            {
                return Instance.gameObject.activeInHierarchy;
            }
            return false;
        } 
    }

    private void Awake ()
    {
        Instance = this;
    }

    void Start ()
	{
		// Zeroing both offsets stretches the panel to its anchors. If no chest is owned, hide
		// finds none again and deactivates the popup.
		RectTransform rt = transform as RectTransform;
		rt.offsetMax = rt.offsetMin = Vector3.zero;

        if (checkChests())
        {
            transform.SetAsLastSibling();
        }
        else
        {
            hide();
        }
	}

    public static void SetAsLastSib ()
    {
        if (Instance != null)
        {
            Instance.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Premium is checked first. With one Premium and two General chests, the Premium opens now and
    /// the Generals follow on later hide calls. The count is not lowered here but in waitAndGo,
    /// after its delay. Returns true when a chest flow was started.
    /// </summary>
    bool checkChests ()
    {
        if (ProfileData.Instance.PlayerData.GetChestsNumber(ChestType.Premium) > 0)
        {
            hideAll();
            ChestModelController.Reset();
            ChestModelController.Hide();
            chosenChestType = ChestType.Premium;
            StartCoroutine(waitAndGo());
            return true;
        }
        else if (ProfileData.Instance.PlayerData.GetChestsNumber(ChestType.General) > 0)
        {
            hideAll();
            ChestModelController.Reset();
            ChestModelController.Hide();
            chosenChestType = ChestType.General;
            StartCoroutine(waitAndGo());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits half a second, then polls every three frames until the daily gift, reward and offer
    /// popups are closed, so the flows do not overlap. Only then is one chest removed and the card
    /// screen opened without charging.
    /// </summary>
    private IEnumerator waitAndGo ()
    {
        yield return new WaitForSeconds(0.5f);
        while (DailyGiftController.IsShowing || RewardPanel.IsShowing || OfferPopUpManager.IsShowing)
        {
            yield return null; yield return null; yield return null;
        }
        GarageTournamentManager.SwitchLight(false);
        ProfileData.Instance.PlayerData.AddChests(chosenChestType, -1);
        onClick_purchaseChest(false);
    }

    #endregion

    /// <summary>
    /// Subscribes to the back-button event only when UIPanelController exists. OnDisable
    /// unsubscribes under the same check, so the pair stays balanced.
    /// </summary>
    private void OnEnable ()
    {
        if (UIPanelController.Instance != null)
        {
            UIPanelController.Instance.HideAllTopButtons();
            UIPanelController.OnShowBackButton += onShowBackButton;
            transform.SetAsLastSibling();
        }
        GarageTournamentManager.SwitchLight(false);
    }

    private void OnDisable ()
    {
        // The light is restored only in a tournament context. The shared back button is shown
        // there and hidden otherwise.
        if (UITournament.Instance != null)
        {
            GarageTournamentManager.SwitchLight(true);
        }
        if (UIPanelController.Instance != null)
        {
            UIPanelController.OnShowBackButton -= onShowBackButton;
            ChestModelController.Hide(); 
            if (UITournament.Instance == null)
            {
                UIPanelController.Instance.HideBack();
            }
            else
            {
                UIPanelController.Instance.ShowBack();
            }
        }
    }

    /// <summary>
    /// The popup's own back button is shown when the shared one is hidden, and hidden when the
    /// shared one is shown. Hiding the shared one also hides the top buttons again.
    /// </summary>
    private void onShowBackButton (bool show)
    {
        backButton.gameObject.SetActive(!show);
        if (!show)
        {
            UIPanelController.Instance.HideAllTopButtons();
        }
    }

    /// <summary>
    /// Blocks card picks. After 1.5 s it re-enables them and shows the back button and the
    /// open-more button matching the chosen chest type. It starts the coroutine on Instance.
    /// </summary>
    public static void PauseCanTake ()
    {
        CanTakeCards = false;
        Instance.StartCoroutine(enableCanTake());
    }

    private static IEnumerator enableCanTake ()
    {
        yield return new WaitForSeconds(1.5f);
        CanTakeCards = true;
        if (Instance != null)
        {
            Instance.backButton.gameObject.SetActive(true);	
            switch (Instance.chosenChestType)
            {
                case ChestType.Premium:
                    Instance.OpenMoreGold.gameObject.SetActive(true);
                    break;
                case ChestType.General:
                    Instance.OpenMoreSilver.gameObject.SetActive(true);
                    break;
            }			
        }
    }

	#region UI logic
	/// <summary>
	/// If another chest is owned, the popup stays open and starts that chest's flow instead of
	/// closing.
	/// </summary>
	public void hide ()
    {
        if (!checkChests())
        {
	        gameObject.SetActive(false);	
        }
	}

	public void show ()
    {
		gameObject.SetActive(true);
        transform.SetAsLastSibling();
        showStep(0);
        
	}

	public static void Show ()
    {
		if (Instance != null)
        {
			Instance.show();
		}
	}

	public static void Hide ()
    {
		if (Instance != null)
        {
			Instance.hide();
		}
	}

    public void hideAll ()
    {
        StepChoseChestType.SetActive(false);
        StepShowRewards.SetActive(false);
        StepShowMyRewards.SetActive(false);
    }

	/// <summary>
	/// Step 0 is the chest choice, 1 is the reward list and 2 is the card screen. Any other number
	/// falls back to step 0.
	/// </summary>
	public void showStep (int number)
    {
        hideAll();

        Debug.Log("show step " + number);

        switch (number)
        {	
            case 0:
                StepChoseChestType.SetActive(true);			
                break;
            case 1:
                StepShowRewards.SetActive(true);
                break;
            case 2:
                // Stops this component's running coroutines, such as a pending price update or an
                // earlier animation wait, so they cannot act on the new opening.
                StopAllCoroutines();
                Instance.backButton.gameObject.SetActive(false);	
			    skipAnimationButton.gameObject.SetActive(true);

                // Created once at screen size with a 24-bit depth buffer and reused by later
                // openings.
                if (renderTextureImage.texture == null)
                {
                    renderTextureImage.texture = new RenderTexture(Screen.width, Screen.height, 24);
                }
                ChestModelController.SetTexture((renderTextureImage.texture) as RenderTexture);

			    StepShowMyRewards.SetActive(true);
                CanTakeCards = false;

                StartCoroutine(waitForEndOfAnimation());

                chooseCard.gameObject.SetActive(false);
                chooseCard.color = Color.clear;
                foreach (Text label in YourChose)
                {
                    label.gameObject.SetActive(false);
                }

                OpenMoreGold.gameObject.SetActive(false);
                OpenMoreSilver.gameObject.SetActive(false);
                
                OpenMoreGoldPrice.text = GameData.Instance.GameDataBase.GetChestByType(ChestType.Premium).Price.PriceCount.ToString();
                OpenMoreSilverPrice.text = GameData.Instance.GameDataBase.GetChestByType(ChestType.General).Price.PriceCount.ToString();
			    break;
            default:
                StepChoseChestType.SetActive(true);			
                break;
        }
	}

	/// <summary>
	/// Polls the model every 0.35 s until its animation ends. It then shuffles the cards, allows
	/// picking, hides the skip button and fades the hint in over about ten frames in steps of 0.1
	/// alpha.
	/// </summary>
	private IEnumerator waitForEndOfAnimation ()
    {
		yield return new WaitForSeconds(0.35f); 
		while (!ChestModelController.IsAnimationOver())
		{
			yield return new WaitForSeconds(0.35f); 
		}
        ChestModelController.RandomizeCards();
        CanTakeCards = true;
        if (Instance != null)
        {
            Instance.skipAnimationButton.gameObject.SetActive(false);
        }		
		ChestModelController.ResetAnimationsSpeed();

        chooseCard.gameObject.SetActive(true);
        for (float f = 0.0f; f <= 1.0f; f += 0.1f)
        {    
            chooseCard.color = new Color(1f, 1f, 1f, f);
            yield return null;
        }
	}

    public static void HideChooseCardTip()
    {
        if (Instance != null)
        {
            Instance.chooseCard.gameObject.SetActive(false);
        }
    }

	public void onClick_openChestSimple ()
    {
		chosenChestType = ChestType.General;
		initializeRewardsList();
		showStep(1);
	}

	public void onClick_openChestGold ()
    {
		chosenChestType = ChestType.Premium;
		initializeRewardsList();
		showStep(1);
	}

	/// <summary>
	/// Merges rewards that share Type and SubIndex into one row showing their min–max value. For
	/// example, three rewards of one type with SubIndex 0 and values 50, 200 and 100 give the range
	/// [50, 200] and a single row.
	/// </summary>
	private void initializeRewardsList ()
    {
		ChestData chest = GameData.Instance.GameDataBase.GetChestByType(chosenChestType);

        switch (chest.Type)
        {
            case ChestType.General:
                chestNameField.text = Localizator.Get("chest_classic");
                break;
            case ChestType.Premium:
                chestNameField.text = Localizator.Get("chest_premium");
			    break;
        }

		// Removes rows left from an earlier call. It goes backwards so deleting does not shift
		// unvisited indexes, and keeps child 0 and the template.
		for (int i = layout.childCount - 1; i >= 1; i--)
        {
			Transform child = layout.GetChild(i);
			if (itemTemplate.transform != child)
            {
				Destroy(child.gameObject); 
			}
		}

		Dictionary<string, int[]> valueRanges = new Dictionary<string, int[]>();

		foreach (ChestReward reward in chest.Rewards)
        {
			string compiledKey = reward.Type+"_"+reward.SubIndex;
			if (!valueRanges.ContainsKey(compiledKey))
            {
				valueRanges.Add(compiledKey, new int[]{reward.Value, reward.Value});
			}
            else
            {
				if (valueRanges[compiledKey][0] > reward.Value)
                {
					valueRanges[compiledKey][0] = reward.Value;
				}
				if (valueRanges[compiledKey][1] < reward.Value)
                {
					valueRanges[compiledKey][1] = reward.Value;
				}
			}
		}

		List<string> initializedRewards = new List<string>();	
		int initializedRewardsCount = 0;

        for (int i = 0; i < chest.Rewards.Length; i++)
        {
			string compiledRewardKey = chest.Rewards[i].Type + "_" + chest.Rewards[i].SubIndex;
			int[] values = valueRanges[compiledRewardKey];
			if (!initializedRewards.Contains(compiledRewardKey))
            {
				initializedRewards.Add(compiledRewardKey);
				// The first distinct reward reuses the template itself, and later ones are clones
				// placed in the layout. The last argument is true only for the final distinct key.
				ChestRewardItemUI instantiatedButton = itemTemplate;
				if (initializedRewardsCount > 0)
                {
					instantiatedButton = Instantiate(itemTemplate, layout);
				}
				instantiatedButton.initialize(chest, i, false, this, values, initializedRewardsCount == valueRanges.Count - 1);

				initializedRewardsCount++;
			}
		}

        // Only Gold and InGame are handled. Each shows its own button, background and price.
        switch (chest.Price.MoneyType)
        {
            case MoneyType.Gold:
                goldButton.gameObject.SetActive(true);
                goldBackground.SetActive(true);
                silverButton.gameObject.SetActive(false);
                silverBackground.SetActive(false);
                goldPrice.text = chest.Price.PriceCount.ToString();
                break;
            case MoneyType.InGame:
                goldBackground.SetActive(false);
                goldButton.gameObject.SetActive(false);
                silverButton.gameObject.SetActive(true);
                silverBackground.SetActive(true);
                silverPrice.text = chest.Price.PriceCount.ToString();
                break;
        }

	}

    public void DelayedPriceUpdate (int rewardIndex, int currentCard, ChestData chest)
    {
        StartCoroutine(delayedPriceUpdate(rewardIndex, currentCard, chest));
    }

    /// <summary>
    /// After one second, uses price entry currentCard−1. When currentCard runs past the array it
    /// passes null, and the labels keep their text. For example, currentCard 2 with three prices
    /// uses index 1.
    /// </summary>
    private IEnumerator delayedPriceUpdate (int rewardIndex, int currentCard, ChestData chest)
    {
        yield return new WaitForSeconds(1f);
        updateCardsPrices(currentCard - 1 < chest.CardsPrices.Length ? chest.CardsPrices[currentCard - 1] : null, rewardIndex, currentCard);
        updateYourChose(rewardIndex, currentCard);
    }

    /// <summary>
    /// With spendMoney false (the owned-chest path), nothing is charged. Otherwise SpendMoney must
    /// succeed, or the not-enough-money prompt opens. showStep(2) runs first so the render texture
    /// exists before Show receives it.
    /// </summary>
    public void onClick_purchaseChest (bool spendMoney = true)
    {
		ChestData chest = GameData.Instance.GameDataBase.GetChestByType(chosenChestType);


		if (!spendMoney || ProfileData.Instance.PlayerData.SpendMoney(chest.Price, MoneySource.Unknown))
        {
			showStep(2);

			GameData.Instance.GameDataBase.GenerateChest(chest, 3);

			// One myRewards entry is initialised per taken reward, so myRewards must be at least
			// as long as TakenRewards.
			for (int i = 0; i < chest.TakenRewards.Length; i++)
            {
				myRewards[i].initialize(chest, i, true, this);
			}

            ChestModelController.Show(chest, (renderTextureImage.texture) as RenderTexture);  
            ChestModelController.DisablePrices();

            // Every card price starts hidden. updateCardsPrices reveals them after the first pick.
            foreach (Text cardPrice in CardsPrices)
            {
                cardPrice.transform.parent.gameObject.SetActive(false);
            }
		}
        else
        {
			NotEnoughMoneyUI.Show(chest.Price.MoneyType);
		}
	}

    /// <summary>
    /// Turns on the label for the picked reward and leaves earlier ones on. It moves every label
    /// onto its card by scaling the card's screen position into the parent rect. For example, a
    /// card at x 960 on a 1920-wide screen lands at half the parent's width.
    /// </summary>
    public void updateYourChose(int rewardIndex, int cardIndex)
    {
        for (int i = 0; i < YourChose.Length; i++)
        {
            if (i == rewardIndex)
            {
                YourChose[i].gameObject.SetActive(true);
            }

            RectTransform rect = (YourChose[i].transform as RectTransform);
            Vector2 cardPosition = ChestModelController.GetCardScreenPosition(i);
            rect.anchoredPosition = new Vector2(cardPosition.x / Screen.width * ((rect.parent as RectTransform).rect.width), cardPosition.y / Screen.height * ((rect.parent as RectTransform).rect.height));
        }
    }

    /// <summary>
    /// Hides the picked card's price. Only on the first pick (cardIndex 1) are the other prices
    /// shown. Positions use the same screen-to-parent scaling as updateYourChose.
    /// </summary>
    public void updateCardsPrices(Price price, int rewardIndex, int cardIndex)
    {
        for (int i = 0; i < CardsPrices.Length; i++)
        {
            if (i == rewardIndex)
            {
                CardsPrices[i].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                if (cardIndex == 1)
                {
                    CardsPrices[i].transform.parent.gameObject.SetActive(true);
                }
            }
            
            if (price != null)
            {
                CardsPrices[i].text = price.PriceCount.ToString();
            }
            
            RectTransform rect = (CardsPrices[i].transform.parent as RectTransform);
            Vector2 cardPosition = ChestModelController.GetCardScreenPosition(i);
            rect.anchoredPosition = new Vector2(cardPosition.x / Screen.width * ((rect.parent as RectTransform).rect.width), cardPosition.y / Screen.height * ((rect.parent as RectTransform).rect.height));
        }
    }

    public void onScrollEnter ()
    {
        autoScrollAllowed = false;
        scrollBlockTimer = 1f;
    }

    public void onScrollExit ()
    {
        autoScrollAllowed = true;
        scrollBlockTimer = 1f;
    }

    /// <summary>
    /// Once the pointer has been away for a second, scrolls the rewards at 0.05 of the range per
    /// second, bouncing at 0 and 1. A full sweep therefore takes 20 s.
    /// </summary>
    void Update ()
    {
        if (autoScrollAllowed)
        {
            scrollBlockTimer -= Time.deltaTime;
        }

        if (scrollBlockTimer <= 0f)
        {
            rewardsScrollRect.horizontalNormalizedPosition += dir * Time.deltaTime * 0.05f;
            if (rewardsScrollRect.horizontalNormalizedPosition <= 0f || rewardsScrollRect.horizontalNormalizedPosition >= 1f)
            {
                dir *= -1f;
            }
        }
    }

    public void onClick_skipAnimation ()
    {
        ChestModelController.SkipAnimation();
    }

    /// <summary>
    /// Buys another chest of the chosen type and charges its price.
    /// </summary>
    public void onClick_openMore ()
    {
        onClick_purchaseChest();
    }
	#endregion
}
