/*
 * Provides a Unity base component for view models that raises INotifyPropertyChanged events,
 * either on request or by polling properties that carry the Observe attribute. Initialize scans
 * the public properties once for Observe attributes and notes which frequencies occur. If the
 * component is enabled and active, it then starts observers right away; otherwise OnEnable starts
 * them later. TryStartObservers launches one polling coroutine per frequency in use, and the
 * coroutines share observersActive and a generation counter that tell them when to stop. Each pass
 * reads a property through ViewModelCacheManager, compares the result with the last value it saw,
 * and raises a notification when the value has changed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Interface that allows us to enforce lazy injection of contexts into ViewModel classes
public interface ISubscribe
{
    void SubscribeToEvents();
    void UnsubscribeFromEvents();
}

public abstract class ViewModelBase : MonoBehaviour, INotifyPropertyChanged, ISubscribe
{
    /// <summary>
    /// Raised from OnDestroy after observersActive has been cleared.
    /// </summary>
    public event System.Action OnDestroyed;

    // Index of the first model passed to Initialize.
    protected const int ZERO = 0;

    // Parent view model
    protected ViewModelBase _parent = null;

    // Listed properties that are marked with Observe attribute and need active observing
    protected List<ObservableProperty> observedProperties = null;

    /// <summary>
    /// True while polling coroutines should keep running; OnDisable, OnDestroy and setting
    /// observingEnabled to false all clear it.
    /// </summary>
    protected bool observersActive = false;
    /// <summary>
    /// These three flags are set only during the first property scan and decide which coroutines
    /// TryStartObservers launches.
    /// </summary>
    bool _hasFrameObservers = false;
    bool _hasSecondObservers = false;
    bool _hasMinuteObservers = false;
    /// <summary>
    /// Incremented on every start; each coroutine records it, so an older loop still waiting after
    /// a disable/enable cycle exits instead of running beside the new one.
    /// </summary>
    int _observerGeneration = 0;

    bool _observingEnabled = true;
    protected bool observingEnabled
    {
        get
        {
            return _observingEnabled;
        }
        // Takes effect at once: true tries to restart observers, false stops them.
        set
        {
            _observingEnabled = value;
            UpdateObservingEnabled();
        }
    }

    public bool IsInitialized { get; private set; } = false;
    
    public virtual void Initialize(ViewModelBase parent = null, params object[] models)
    {
        // Unity's overloaded equality makes this true for a destroyed component, so the method
        // returns before touching gameObject.
        if (null == this)
            return;
        _parent = parent;
        // The scan runs only on the first call; later calls keep the list and frequency flags from
        // that scan.
        if (observedProperties == null)
        {
            // Scan for observable properties
            observedProperties = new List<ObservableProperty>();
            var properties = this.GetType().GetProperties();
            foreach (var p in properties)
            {
                foreach (var attr in p.GetCustomAttributes(false))
                {
                    // A property with several Observe attributes gets one entry per attribute.
                    if (attr is Observe)
                    {
                        var observe = attr as Observe;
                        var freq = observe.frequency;
                        switch (freq)
                        {
                            case ObserveFrequency.Frame:
                                _hasFrameObservers = true;
                                break;
                            case ObserveFrequency.Second:
                                _hasSecondObservers = true;
                                break;
                            case ObserveFrequency.Minute:
                                _hasMinuteObservers = true;
                                break;
                        }
                        observedProperties.Add(new ObservableProperty(p, freq, observe.alwaysNew));
                    }
                }
            }
        }

        IsInitialized = true;

        if (enabled && gameObject.activeInHierarchy)
            TryStartObservers();
    }

    // Some view models need an update if the models gameobject get's reused
    public virtual void UpdateModels(params object[] models)
    {
    }

    protected virtual void OnDestroy()
    {
        observersActive = false;

        if (OnDestroyed != null)
        {
            OnDestroyed();
        }
    }

    public virtual void OnDisable()
    {
        // Stop observers
        observersActive = false;
    }

    void OnEnable()
    {
        TryStartObservers();
    }

    void UpdateObservingEnabled()
    {
        if (observingEnabled)
            TryStartObservers();
        else
            observersActive = false;
    }

    void TryStartObservers()
    {
        // Does nothing before Initialize (list is null), when already running, or when no property
        // is observed, so an early OnEnable is harmless.
        if (!observersActive && observingEnabled && observedProperties != null && observedProperties.Count > 0)
        {
            observersActive = true;
            _observerGeneration++;

            // The waits are about 0.1 s, 0.99 s and 60 s, one coroutine per frequency present.
            if (_hasFrameObservers)
                StartCoroutine(Observer(0.1f, ObserveFrequency.Frame));
            if (_hasSecondObservers)
                StartCoroutine(Observer(0.99f, ObserveFrequency.Second));
            if (_hasMinuteObservers)
                StartCoroutine(Observer(60, ObserveFrequency.Minute));
        }
    }

    public virtual void SubscribeToEvents()
    {
    }

    public virtual void UnsubscribeFromEvents()
    {
    }



    public void OnPlayerSupportClick()
    {
        GameSettingsDialog.ShowPlayerSupportPage(false);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Calls subscribers synchronously; does nothing when there are none.
    /// </summary>
    public void NotifyPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Runs on this component's coroutines, so for example a delay of 2 notifies after 2 s of
    /// scaled game time.
    /// </summary>
    public void NotifyPropertyChanged(string propertyName, float delay)
    {
        StartCoroutine(NotifyAfterDelay(propertyName, delay));
    }

    IEnumerator NotifyAfterDelay(string propertyName, float delay)
    {
        yield return new WaitForSeconds(delay);
        NotifyPropertyChanged(propertyName);
    }

    /// <summary>
    /// Notifies every public property by name, observed or not.
    /// </summary>
    public void NotifyAllPropertiesChanged()
    {
        var properties = this.GetType().GetProperties();

        foreach (var p in properties)
        {
            NotifyPropertyChanged(p.Name);
        }
    }

    System.Collections.IEnumerator Observer(float frequencyInSeconds, ObserveFrequency propFreq)
    {
        // The loop ends when observersActive turns false or a newer set of observers has started,
        // and it checks only after the wait, so a coroutine can run one more pass after being
        // stopped.
        int generation = _observerGeneration;
        while (observersActive && generation == _observerGeneration)
        {
            // Wait
            yield return new WaitForSeconds(frequencyInSeconds);

            // Skipping with continue keeps the loop alive, so polling resumes on a later pass.
            if (observedProperties == null)
                continue;

            // When the runtime switch "ObserversEnabled" is false, passes are skipped but the
            // coroutine keeps waiting.
            if (!SVZRuntime.GetOrDefault("ObserversEnabled", true))
                continue;

            for (int i = 0; i < observedProperties.Count; i++)
            {
                ObservableProperty prop = observedProperties[i];

                if (prop.freq == propFreq)
                {
                    var m = ViewModelCacheManager.Instance.GetPropertyInfo(this, prop.propInfo.Name);
                    var newValue = m.FastInvoke(this);

                    // alwaysNew forces a notification on every pass.
                    bool valueChanged = prop.alwaysNew;

                    if (!valueChanged)
                    {
                        // A change between null and non-null counts as a change; null followed by
                        // null does not.
                        if ((prop.lastValue == null && newValue != null) ||
                            (prop.lastValue != null && newValue == null))
                            valueChanged = true;

                        // Arrays are compared as sets: last [a,b] and new [b,a] give an
                        // intersection of 2, equal to the new length, so the order change is
                        // ignored.
                        if (prop.lastValue != null && prop.lastValue is object[] && newValue is object[])
                        {
                            object[] lastValueArray = prop.lastValue as object[];
                            object[] newValueArray = newValue as object[];

                            if (lastValueArray.Length != newValueArray.Length)
                                valueChanged = true;
                            else
                                valueChanged = lastValueArray.Intersect(newValueArray).Count() != newValueArray.Count();
                        }
                        else if (prop.lastValue != null)
                        {
                            // Any other value uses Equals, which for a reference type without an
                            // override means reference identity.
                            valueChanged = !prop.lastValue.Equals(newValue);
                        }
                    }

                    if (valueChanged)
                    {
                        NotifyPropertyChanged(prop.propInfo.Name);
                        // lastValue is updated only on change, and prop is written back so the
                        // next pass compares against this value.
                        prop.lastValue = newValue;
                        observedProperties[i] = prop;
                    }

                    // Yields after each matching property, so reading and notifying are spread out
                    // at one property per frame.
                    yield return null;
                }
            }
        }
    }

    protected void Log(string message)
    {
    }

    protected void LogError(string message)
    {
    }
}
