// ForwardEventsBinder.cs

using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Binder that binds a target to an UIForwardEvents script
/// </summary>
[RequireComponent(typeof(UIForwardEvents))]
public class ForwardEventsBinder : UIBinderBase
{
    /// <summary>
    /// Name of the bound property whose GameObject value becomes the forwarder's target. Only
    /// change notifications for this exact name trigger a rebind.
    /// </summary>
    [BindableProperty(BindableProperty.PropertyType.Property)]
    public string targetProperty;
    private UIForwardEvents _eventForwarder;

    protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e == null || e.PropertyName != this.targetProperty) return;

        CheckAndBind();
    }

    protected override void OnBind()
    {
        // Binding is skipped while the component is disabled or inactive in the hierarchy, and the
        // forwarder's target is left unchanged.
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (_eventForwarder == null)
        {
            _eventForwarder = GetComponent<UIForwardEvents>();
        }

        GameObject target = this.GetPropertyValue<GameObject>(this.targetProperty);

        // A null property value never clears an existing target; the previous target stays.
        if (target != null && _eventForwarder != null)
        {
            _eventForwarder.target = target;
        }
    }
}
