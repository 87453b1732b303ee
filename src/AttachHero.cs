/*
 * Shows a hero's UI prefab as a child of this object. It looks up the hero's proto by name, loads
 * its visual, and starts HeroAnim through the prefab's HeroUIBehavior.
 */
using UnityEngine;
using Wellezo.Core;

public class AttachHero : MonoBehaviour
{
    public string HeroName = "magnus";
    public string HeroAnim = "idle_01";
    public float SortZ = 100;
    public float Scale = 1;

    private GameObject heroObject = null;

    // Use this for initialization
    void Start()
    {
        ChangeHero(HeroName);
    }

    public void ChangeHero(string heroName)
    {
        // When the same hero is already shown, only the animation is restarted and nothing is
        // reloaded.
        if (heroObject != null && HeroName == heroName)
        {
            HeroUIBehavior hero = heroObject.GetComponent<HeroUIBehavior>();
            hero.Setup(HeroAnim);
        }
        else
        {
            // HeroName is updated before the lookup, so if the lookup or load fails, the old hero
            // stays on screen while HeroName names the new one.
            HeroName = heroName;
            ProtoHero protoHero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(HeroName);
            if (protoHero != null)
            {
                GameObject prefab = SVAssetManager.Load<GameObject>(protoHero.GetVisualUI());
                if (prefab != null)
                {
                    // The old instance is destroyed only after the new prefab has loaded.
                    if (heroObject != null)
                    {
                        GameObject.Destroy(heroObject);
                    }

                    heroObject = GameObject.Instantiate(prefab) as GameObject;
                    heroObject.transform.parent = this.gameObject.transform;
                    heroObject.transform.localPosition = new Vector3(0, 0, 0);
                    heroObject.transform.localRotation = Quaternion.identity;
                    // The hero is placed at the parent's origin with no rotation, keeping the
                    // prefab's own scale.
                    heroObject.transform.localScale = prefab.transform.localScale;

                    HeroUIBehavior hero = heroObject.GetComponent<HeroUIBehavior>();
                    hero.Setup(HeroAnim);
                }
            }
        }
    }
}
