/*
 * Lists the heroes a hero house can hold as cards in a grid, ordered by how available each hero
 * is. Start disperses the HUD tween and pushes the mini HUD state on the left, and OnDialogClosing
 * pops that same state and resets the tween, so the two calls come as a pair. Setup keeps each
 * hero prototype whose type the house allows and that passes the visibility rules. It sorts them
 * with CompareHeroes, adds one card per hero under the grid and repositions the grid once at the
 * end.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class HeroHouseDialog : MonoBehaviour
{
    public CastleKeepCard heroCardPrefab;
    public UIGrid heroGrid;
    public UILabel titleLabel;

    void Start()
    {
        HUDTween.RaiseTween(HUDTweenType.disperse);

        MiniHudState miniHudState = MiniHudState.Instance;
        miniHudState.SetPosition(MiniHudState.MiniHudPosition.Left, false);
        SVGameStateManager.Instance.PushGameState(miniHudState);
    }

    void OnDialogClosing()
    {
        SVGameStateManager.Instance.PopGameState(MiniHudState.Instance);
        HUDTween.RaiseReset(HUDTweenType.disperse);
    }

    public void Setup(ProtoHeroHouse protoHouse)
    {
        System.Collections.Generic.List<ProtoHero> heroesToShow = new System.Collections.Generic.List<ProtoHero>(0);
        // A hero prototype is kept only if its heroType matches one of the house's heroTypes, and
        // the inner loop stops at the first match.
        foreach (ProtoHero protoHero in SVProtoDatabase.GetDataByType<ProtoHero>(true).Values)
        {
            bool isAllowedHeroType = false;
            foreach (ProtoHeroHouse.TypeOfHero allowedHeroType in protoHouse.heroTypes)
            {
                if (allowedHeroType.heroType == protoHero.heroType)
                {
                    isAllowedHeroType = true;
                    break;
                }
            }

            if (isAllowedHeroType)
            {
                // A hero that already exists in HeroManager is always shown. Otherwise a non-empty
                // visibleExpression decides, using EvaluateOrDefault with true as its default. A
                // hero with no expression is shown.
                HeroBehavior heroBehavior = HeroManager.Instance.GetHero(protoHero.id);
                if (heroBehavior != null)
                {
                    heroesToShow.Add(protoHero);
                }
                else if (!protoHero.visibleExpression.IsNullOrEmpty())
                {
                    if (protoHero.visibleExpression.EvaluateOrDefault(true))
                    {
                        heroesToShow.Add(protoHero);
                    }
                }
                else
                {
                    heroesToShow.Add(protoHero);
                }
            }
        }

        // Built heroes come first, then ones unlocked and shown in the market, then the rest.
        // List.Sort is not stable, so the order within each group is not fixed.
        heroesToShow.Sort(CompareHeroes);

        foreach (ProtoHero heroProto in heroesToShow)
        {
            GameObject newCard = NGUITools.AddChild(heroGrid.gameObject, heroCardPrefab.gameObject);

            CastleKeepCard card = newCard.GetComponent<CastleKeepCard>();
            if (card != null)
            {
                // The card also gets this dialog's gameObject. A spawned prefab with no
                // CastleKeepCard component stays in the grid without being set up.
                card.Setup(heroProto, gameObject);
            }
        }

        if (titleLabel != null)
        {
            titleLabel.text = protoHouse.GetItemName();
        }

        // Runs after all cards are added so the grid lays them out in one pass.
        heroGrid.Reposition();
    }

    private int CompareHeroes(ProtoHero a, ProtoHero b)
    {
        // Get sorting value for a and b.
        int aSortValue = GetSortValue(a);
        int bSortValue = GetSortValue(b);
        // GetSortValue only returns 0, 1 or 2, so this difference stays between -2 and 2. For
        // example, a built hero (0) against a market hero (1) gives -1, which puts the built hero
        // first.
        return aSortValue - bSortValue;
    }

    // 0 = in scene
    // 1 = in market
    // 2 = not available
    private int GetSortValue(ProtoHero protoHero)
    {
        // if the hero is already built, always return the sorting value as '0'
        if (HeroManager.Instance.GetHero(protoHero.id) != null)
        {
            return 0;
        }

        // A hero that is not built counts as "in market" only when the player's level has reached
        // its unlock level and showInMarket is set. For example, unlock level 10 at player level 9
        // gives 2.
        int levelUnlock = HeroManager.Instance.GetLevelUnlock(protoHero.id);
        if ((SVLevelManager.Instance.Level >= levelUnlock) && protoHero.showInMarket)
        {
            return 1;
        }

        return 2;
    }
}
