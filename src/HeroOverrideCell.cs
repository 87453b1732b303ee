/*
 * Fills a UI cell with a hero prototype's icon, name and description. ItemUICell.Setup always runs
 * with the hero id, and each sprite or label is filled only if it is assigned in the inspector.
 */
using UnityEngine;

public class HeroOverrideCell : MonoBehaviour
{
    public UISprite heroIconSprite;
    public UILabel heroNameLabel;
    public UILabel heroDescriptionLabel;

    private ProtoHero _hero;

    public void Setup(ProtoHero hero)
    {
        _hero = hero;
        ItemUICell.Setup(gameObject, hero.id);

        if (heroIconSprite != null)
        {
            heroIconSprite.SetSprite(_hero.icon);
        }

        if (heroNameLabel != null)
        {
            heroNameLabel.text = _hero.GetItemName();
        }

        if (heroDescriptionLabel != null)
        {
            heroDescriptionLabel.text = _hero.GetItemDescription();
        }
    }
}
