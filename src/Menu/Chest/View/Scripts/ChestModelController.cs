/*
 * Presents a chest opening as a 3D model, with reward cards on it, that its own camera renders
 * into a RenderTexture. All control goes through static methods acting on one Instance. Show
 * destroys any old model, loads a Box01 or Box02 prefab from Resources, and fills the new copy's
 * cards from ChestData. OpenCard, RandomizeCards, the price methods and IsAnimationOver then act
 * on that copy. Reset, Hide and OnDisable tear it down. Instance is assigned in Awake, so every
 * call depends on a copy having woken.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class ChestModelController : MonoBehaviour
{
    /// <summary>
    /// Set by the Awake of whichever copy woke last. Most static methods do nothing while it is
    /// null, but UpdateCardPrice and UpdateCardPriceText need it set.
    /// </summary>
    private static ChestModelController Instance;
    
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Animator lastCardAnimator;
    [SerializeField]
    private Animator[] cardsAnimators;
    
    [SerializeField]
    private Transform[] CardsDummy;
    
    [SerializeField]
    private CardModelController blueCard; 
    
    [SerializeField]
    private CardModelController cyanCard; 
    
    [SerializeField]
    private CardModelController greenCard;
    
    [SerializeField]
    private CardModelController orangeCard; 
    
    [SerializeField]
    private CardModelController redCard; 
    
    [SerializeField]
    private CardModelController violetCard;

    [SerializeField] private Material blueCardFront;
    [SerializeField] private Material cyanCardFront;
    [SerializeField] private Material greenCardFront;
    [SerializeField] private Material orangeCardFront;
    [SerializeField] private Material redCardFront;
    [SerializeField] private Material violetCardFront;
    
    [SerializeField]
    private Camera cam;
    
    private CardModelController[] cardsInstances;
    private ChestData chestData;

    /// <summary>
    /// The permutation last picked by RandomizeCards; entry i is the TakenRewards index shown on
    /// card slot i.
    /// </summary>
    public static int[] cardsIndexes;
    
    private void Awake()
    {
        // Starts this copy's animators at normal speed; SkipAnimation raises them to 5.
        Instance = this;
        Instance.animator.speed = 1f;
        foreach (var animator in Instance.cardsAnimators)
        {
            animator.speed = 1f;
        }
    }

    /// <summary>
    /// Runs the chest and card animators five times faster until ResetAnimationsSpeed, or a new
    /// copy's Awake, sets them back to 1.
    /// </summary>
    public static void SkipAnimation()
    {
        if (Instance != null)
        {
            Instance.animator.speed = 5f;
            foreach (var animator in Instance.cardsAnimators)
            {
                animator.speed = 5f;
            }
        }
    }
    
    public static void ResetAnimationsSpeed()
    {
        if (Instance != null)
        {
            Instance.animator.speed = 1f;
            foreach (var animator in Instance.cardsAnimators)
            {
                animator.speed = 1f;
            }
        }   
    }

    /// <summary>
    /// Picks one of three fixed orders and reassigns the rewards across the spawned cards by it.
    /// For example, {2,0,1} puts reward 2 on card 0, reward 0 on card 1 and reward 1 on card 2.
    /// Needs Show to have run first, and at most three cards.
    /// </summary>
    public static void RandomizeCards()
    {
        List<int[]> cards = new List<int[]>()
        {
            new int[]{2,0,1},
            new int[]{0,2,1},
            new int[]{1,2,0}
        };
        
        cardsIndexes = cards[Random.Range(0, cards.Count)];
        for (int i = 0; i < Instance.cardsInstances.Length; i++)
        {
            ChestReward chestReward = Instance.chestData.TakenRewards[cardsIndexes[i]];
            
            Instance.cardsInstances[i].initialize(chestReward);

            var renderer = Instance.cardsInstances[i].GetComponent<MeshRenderer>();
            // Renderer.materials returns a new array, so it is edited and assigned back; slot 1
            // holds the card front. Types without a case keep the card's current front.
            var materials = renderer.materials;
            
            switch (chestReward.CardType)
            {
                case CardType.Blue:
                    materials[1] = Instance.blueCardFront;
                    break;
                case CardType.Cyan:
                    materials[1] = Instance.cyanCardFront;
                    break;
                case CardType.Green:
                    materials[1] = Instance.greenCardFront;
                    break;
                case CardType.Orange:
                    materials[1] = Instance.orangeCardFront;
                    break;
                case CardType.Violet:
                    materials[1] = Instance.violetCardFront;
                    break;
            }

            Instance.cardsInstances[i].GetComponent<MeshRenderer>().materials = materials;
        }
    }
    
    /// <summary>
    /// Spawns one card per CardsDummy mount, choosing the prefab by the matching reward's CardType,
    /// and fills it with that reward. TakenRewards needs at least as many entries as there are
    /// mounts.
    /// </summary>
    void initialize()
    {
        cardsInstances = new CardModelController[CardsDummy.Length];
        for(int i = 0; i < CardsDummy.Length; i++)
        {
            CardModelController card = null;
            switch (chestData.TakenRewards[i].CardType)
            {
                case CardType.Blue:
                    card = blueCard;
                    break;
                case CardType.Cyan:
                    card = cyanCard;
                    break;
                case CardType.Green:
                    card = greenCard;
                    break;
                case CardType.Orange:
                    card = orangeCard;
                    break;
                case CardType.Violet:
                    card = violetCard;
                    break;
            }
            
            cardsInstances[i] = Instantiate(card, CardsDummy[i]);
            cardsInstances[i].initialize(chestData.TakenRewards[i]);
        }
    }

    /// <summary>
    /// Sends Reset to the chest and card animators, destroys the spawned cards from last to first,
    /// and clears the list. The render camera is switched off only when cards existed.
    /// </summary>
    public static void Reset()
    {
        if (Instance != null)
        {
            Instance.animator.SetTrigger("Reset");
            foreach (var animator in Instance.cardsAnimators)
            {
                animator.SetTrigger("Reset");
            }

            if (Instance.cardsInstances != null)
            {
                for (int i = Instance.cardsInstances.Length - 1; i >= 0; i--)
                {
                    Destroy(Instance.cardsInstances[i].gameObject);
                }
                
                Instance.cardsInstances = null;
                
                Instance.cam.gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        // Only the current Instance resets, so disabling an older copy leaves the active one
        // alone. Hide deactivates the object, so hiding also clears the cards through this path.
        if (Instance == this)
            Reset();
    }

    /// <summary>
    /// cardIndex is a slot in cardsInstances, not a reward index; after RandomizeCards,
    /// cardsIndexes maps slots to rewards.
    /// </summary>
    public static void OpenCard(int cardIndex)
    {
        if (Instance != null)
        {
            Instance.cardsInstances[cardIndex].show();
        }
    }

    public static void Show(ChestData chestData, RenderTexture texture)
    {
        if (Instance != null)
        {
            // Destroy is deferred, so the old copy remains Instance until the new copy's Awake
            // replaces it.
            Destroy(Instance.gameObject);
        }

        // Usual chests load Box01; any other type loads Box02.
        var chestName = chestData.Type == ChestType.Usual ? "Box01" : "Box02";
        var model = Resources.Load<ChestModelController>("Chests/" + chestName);
        // Instantiating runs the new copy's Awake immediately, which reassigns Instance; the block
        // below relies on this to reach the new copy.
        Instantiate(model, null);

         if (Instance != null)
         {
             Instance.gameObject.SetActive(true);
             Instance.chestData = chestData;
             Instance.initialize();
             Instance.cam.gameObject.SetActive(true);
             Instance.cam.targetTexture = texture;
         }
    }

    public static void Hide()
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// No Instance check: needs Show to have run and i to be within the card count.
    /// </summary>
    public static void UpdateCardPrice(int i, bool active)
    {
        Instance.cardsInstances[i].setPriceActive(active);
    }

    public static void UpdateCardPriceText(int i, string text)
    {
        Instance.cardsInstances[i].setPriceText(text);
    }

    public static void DisablePrices()
    {
        if (Instance != null && Instance.cardsInstances != null)
        {
            foreach (var card in Instance.cardsInstances)
            {
                card.setPriceActive(false);
            }
        }
    }

    public static void SetTexture(RenderTexture texture)
    {
        if (Instance != null)
        {
            Instance.cam.targetTexture = texture;
        }
    }

    public static Vector2 GetCardScreenPosition(int index)
    {
        if (Instance != null && Instance.cardsInstances != null)
        {
            // Projects the price block's world position through the chest camera, and the depth
            // component is dropped on conversion to Vector2.
            return Instance.cam.WorldToScreenPoint(Instance.cardsInstances[index].openPrice.transform.parent.position);
        }
        // Returned when there is no chest or no spawned cards.
        return Vector2.zero;
    }

    public static bool IsAnimationOver()
    {
        if (Instance != null)
        {
            // True once the last card's animator base layer is in a state named PushMe; false when
            // no chest exists.
            return Instance.lastCardAnimator.GetCurrentAnimatorStateInfo(0).IsName("PushMe");
            
        }

        return false;
    }
}
