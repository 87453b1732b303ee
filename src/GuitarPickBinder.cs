/*
 * Spawns a guitar pick through SVGuitarPickManager while a bound bool is true, labelled with a
 * bound icon string. Each bind, triggered by a change to bindProperty, destroys the current pick
 * before deciding whether to spawn a new one, so a binder holds at most one pick. When
 * bindFunction is set, clicking the pick invokes that view model function.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public class GuitarPickBinder : ViewModelBinder
{
    [BindableProperty(BindableProperty.PropertyType.Property)]
    public string bindProperty;

    [BindableProperty(BindableProperty.PropertyType.Property)]
    public string iconProperty;

    [BindableProperty(BindableProperty.PropertyType.Function)]
    public string bindFunction;

    public SVUIFollowTarget PickPrefab;
    public float PickXOffset;
    public float PickYOffset;
    private SVGuitarPick _pick;

    protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e != null && e.PropertyName == bindProperty)
        {
            CheckAndBind();
        }
    }

    protected override void OnBind()
    {
        base.OnBind();
        SpawnPick();
    }

    void SpawnPick()
    {
        bool show = GetPropertyValue<bool>(bindProperty, -1);
        string iconBinderText = GetPropertyValue<string>(iconProperty, -1);

        // Removal happens before the show check, so a false value clears any existing pick.
        DestroyPick();
        if (!show)
        {
            return;
        }

        _pick = SVGuitarPickManager.Instance.SpawnPick(
            0,
            0,
            gameObject.transform,
            PickYOffset,
            iconBinderText,
            PickPrefab.gameObject);

        //Setup the Following UI
        SVUIFollowTarget target = _pick.GetComponent<SVUIFollowTarget>();
        if (target != null)
        {
            // Only the X offset is applied to the follow component; the Y offset was already
            // passed to SpawnPick.
            target.UIOffsetX = PickXOffset;
        }

        // Hook the Button Up
        if (!string.IsNullOrEmpty(bindFunction))
        {
            // Normal onButtonClick
            _pick.ClickHandler += Pick_ClickHandler;
        }
    }

    void Pick_ClickHandler()
    {
        InvokeFunction(hostViewModel, bindFunction);
    }
    
    void DestroyPick()
    {
        if (_pick != null && SVGuitarPickManager.Instance != null)
        {
            // Normal onButtonClick
            _pick.ClickHandler -= Pick_ClickHandler;

            SVGuitarPickManager.Instance.Remove(_pick);
            Destroy(_pick.gameObject);
            _pick = null;
        }
    }
}
