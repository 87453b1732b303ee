/*
 * Shows an old hero and a new hero by passing each hero's id to its own item cell. A cell that is
 * not assigned is skipped.
 */
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class HeroOverrideDialog : MonoBehaviour
{
    public ItemUICell oldHeroCell;
    public ItemUICell newHeroCell;

    public void Setup(ProtoHero oldHero, ProtoHero newHero)
    {
        if (oldHeroCell != null)
        {
            oldHeroCell.Setup(oldHero.id);
        }

        if (newHeroCell != null)
        {
            newHeroCell.Setup(newHero.id);
        }
    }
}
