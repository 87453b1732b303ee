/*
 * Ties a UI object to a ViewModelBase found among its ancestors and runs OnBind when a trigger
 * enabled in the bindEvents bit mask fires and the optional requirement check passes. Awake looks
 * up the host, registers UpdateFunction with UpdateDelegate when the Continuous bit is set, and
 * subscribes to the host's PropertyChanged; OnDestroy undoes both. Values are read from the host
 * by name through ViewModelCacheManager and DelegateSupport.FastInvoke. EvaluateOrDefault feeds
 * those values into a BindableExpression's RPN evaluation. Subclasses override OnBind and
 * HandlePropertyChanged.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System;
using System.Linq;

public class UIBinderBase : SVTouchBehavior, IHardwareBackButtonHandler
{
	[HideInInspector]
	public ViewModelBase hostViewModel; // Original ViewModel linked to UIBinder
	public SODictionary<PropertyInfo> propertyDict;
	public SODictionary<MethodInfo> functionDict;
	[HideInInspector]
	public bool isSeparatePrefab; //This is flag is used to identify if the UIbinder is child of a viewModel in a prefab or in separate.

	/// <summary>
	/// Bit mask of BindEvents flags; each trigger below tests its own bit, and 0 turns off every
	/// automatic bind.
	/// </summary>
	[HideInInspector]
	public int bindEvents = 0;

	public BindRequirements bindRequirements;
	/// <summary>
	/// Only affects OnTouch's return value: a successful bind reports the touch as handled only
	/// while this is true.
	/// </summary>
	[HideInInspector]
	public bool shouldSwallowTouches = true;

	private SchedulerProcess _schedulerProcess;

	/// <summary>
	/// Evaluates the or default.
	/// </summary>
	/// <returns>The or default.</returns>
	/// <param name="bindableExp">Bindable exp.</param>
	/// <param name="defaultValue">Default value.</param>
	public object EvaluateOrDefault(BindableExpression bindableExp, object defaultValue)
	{
		// Each variable's named host property value is stored in the expression's cached
		// evalContext under varString, so the context keeps the last values between calls. An
		// expression whose protoExp reports IsNullOrEmpty yields defaultValue without evaluating.
		if (bindableExp == null)
		{
			return defaultValue;
		}

		foreach (BindableVariable variable in bindableExp.variables)
		{
			bindableExp.evalContext.Variables[variable.varString] = GetPropertyValue<object>(variable.property);
		}
		return bindableExp.protoExp.IsNullOrEmpty() ? defaultValue : bindableExp.protoExp.RPNEvaluate(bindableExp.evalContext);
	}

	public object EvaluateOrDefault(BindableExpression bindableExp, ProtoExpressionEvalContext context,   object defaultValue)
	{
		if (bindableExp == null)
		{
			return defaultValue;
		}

		// Variables are written to the supplied context, which the evaluation below also uses.
		foreach (BindableVariable variable in bindableExp.variables)
		{
			context.Variables[variable.varString] = GetPropertyValue<object>(variable.property);
		}
		return bindableExp.protoExp.IsNullOrEmpty() ? defaultValue : bindableExp.protoExp.RPNEvaluate(context);
	}


	/// <summary>
	/// The host is looked up before subscribing so the handlers attach to it; a binder with no
	/// ViewModelBase ancestor still binds, with no readiness check.
	/// </summary>
	protected virtual void Awake()
	{
		if (hostViewModel == null)
		{
			FindHostVM();
		}

		if ((bindEvents & BindEvents.Continuous) != 0)
		{
			StartSchedulerProcess();
		}

		// The same two handlers are removed in OnDestroy, so the host's event stops calling a
		// destroyed binder.
		if (hostViewModel != null)
		{
			hostViewModel.PropertyChanged += HandlePropertyChanged;
			hostViewModel.PropertyChanged += RequirementPropertyChanged;
		}
	}

	protected virtual void OnDestroy()
	{
		if (hostViewModel != null)
		{
			hostViewModel.PropertyChanged -= HandlePropertyChanged;
			hostViewModel.PropertyChanged -= RequirementPropertyChanged;
		}

		KillSchedulerProcess();
	}

	/// <summary>
	/// Runs the bind again whenever the host reports a change to exactly the property the
	/// requirement watches, so a binder that depends on a flag updates when the flag changes.
	/// </summary>
	void RequirementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null && bindRequirements != null && bindRequirements.checkRequirements
			&& bindRequirements.requirementProperty == e.PropertyName)
		{
			CheckAndBind();
		}
	}

	protected virtual void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{

	}

	/// <summary>
	/// With the Enable bit set this binds on every activation, and Start also binds for that bit,
	/// so the first activation can bind twice.
	/// </summary>
	protected virtual void OnEnable()
	{
		if ((bindEvents & BindEvents.Enable) != 0)
		{
			// Binds at once when no host was found; otherwise waits until the host reports
			// IsInitialized.
			if (hostViewModel == null || hostViewModel.IsInitialized)
			{
				CheckAndBind();
			}
		}
	}

	protected virtual void Start()
	{
		if (hostViewModel == null)
		{
			FindHostVM();
		}

		if ((bindEvents & (BindEvents.Start | BindEvents.Enable)) != 0)
		{
			if (hostViewModel == null || hostViewModel.IsInitialized)
			{
				CheckAndBind();
			}
		}
	}

	/// <summary>
	/// Called through UpdateDelegate while registered; clearing the Continuous bit at runtime makes
	/// it deregister itself on its next call.
	/// </summary>
	protected virtual void UpdateFunction()
	{
		if ((bindEvents & BindEvents.Continuous) == 0)
		{
			KillSchedulerProcess();
		}
		else
		{
			if (hostViewModel == null || hostViewModel.IsInitialized)
			{
				CheckAndBind();
			}
		}
	}

	public virtual void OnMouseDown()
	{

	}

	public virtual void OnMouseUp()
	{

	}

	public virtual void OnClick()
	{
		if ((bindEvents & BindEvents.Click) != 0)
		{
			if (hostViewModel == null || hostViewModel.IsInitialized)
			{
				CheckAndBind();
            }
		}
	}



    public virtual void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
    {
        if ((bindEvents & BindEvents.HardwareBackButtonPressed) != 0)
        {
            if (hostViewModel == null || hostViewModel.IsInitialized)
            {
                CheckAndBind();
            }
        }
    }

    /// <summary>
    /// Only taps with the Click bit and holds with the Hold bit bind. The result is true only when
    /// the bind passed its requirements and shouldSwallowTouches is set; inactive objects and
    /// uninitialized hosts return false.
    /// </summary>
    public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gameObject.activeInHierarchy)
		{
			if (hostViewModel == null || (hostViewModel != null && hostViewModel.IsInitialized))
			{
				if (gesture is SVTapEvent && (bindEvents & BindEvents.Click) != 0)
				{
					return CheckAndBind() && shouldSwallowTouches;
				}
				else if (gesture is SVHoldEvent && (bindEvents & BindEvents.Hold) != 0)
				{
					return CheckAndBind() && shouldSwallowTouches;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Searches ancestors starting at the parent, not this object, and stops at the first
	/// ViewModelBase.
	/// </summary>
	private void FindHostVM()
	{
		for (Transform parentT = transform.parent; parentT != null && hostViewModel == null; parentT = parentT.parent)
		{
			hostViewModel = parentT.GetComponent<ViewModelBase>();
		}
	}

	/// <summary>
	/// Returns whether OnBind ran, which OnTouch uses to decide whether to swallow the touch.
	/// </summary>
	protected virtual bool CheckAndBind()
	{
		if (CheckRequirements(bindRequirements))
		{
			OnBind();
			return true;
		}
		return false;
	}

	/// <summary>
	/// A null or disabled requirement always passes. A bool property is compared against
	/// Convert.ToBoolean(requiredValue), so a required 1 matches true and 0 matches false. Other
	/// values use requiredValue.Equals, which must accept the property's runtime type. The final
	/// result is the match XOR negateLogic.
	/// </summary>
	protected bool CheckRequirements(BindRequirements requirements)
	{
		if (null == requirements || !requirements.checkRequirements)
		{
			return true;
		}

		object requirementPropertyValue = (object) GetPropertyValue<object>(requirements.requirementProperty);

		bool isPropertyMatched = false;

		if(requirementPropertyValue is bool)
		{
			// Explicit bool conversion is to support number <-> bool conversion.
			bool requiredBool = System.Convert.ToBoolean(requirements.requiredValue);
			isPropertyMatched = (requiredBool == (bool)requirementPropertyValue);
		}
		else
		{
			isPropertyMatched = requirements.requiredValue.Equals(requirementPropertyValue);
		}

		return (isPropertyMatched && !requirements.negateLogic)
			|| (!isPropertyMatched && requirements.negateLogic);
	}

	void StartSchedulerProcess()
	{
		UpdateDelegate.RegisterForUpdate(gameObject, UpdateFunction);
	}

	void KillSchedulerProcess()
	{
		UpdateDelegate.DeregisterForUpdate(gameObject, UpdateFunction);
	}

	/// <summary>
	/// Skips both the bindEvents check and the requirement check.
	/// </summary>
	public void ForceBind()
	{
		OnBind();
	}

	protected virtual void OnBind() { }

	/// <summary>
	/// Returns null when either argument is null or no member of that name is cached for the host.
	/// Otherwise it invokes the found method on the host passed in, which may differ from the
	/// hostViewModel field.
	/// </summary>
	public object Invoke(ViewModelBase hostViewModel, string stateProperty)
	{
		if (null == hostViewModel || null == stateProperty)
		{
			return null;
		}

		MethodInfo method = ViewModelCacheManager.Instance.GetPropertyInfo(hostViewModel, stateProperty);
		if (null == method)
		{
			return null;
		}
		return DelegateSupport.FastInvoke(method, hostViewModel);
	}

	/// <summary>
	/// Same lookup rules as Invoke, but it uses the function cache and discards any return value.
	/// </summary>
	public void InvokeFunction(ViewModelBase hostViewModel, string functionName)
	{
		if (null == hostViewModel || null == functionName)
		{
			return;
		}

		MethodInfo method = ViewModelCacheManager.Instance.GetFunctionInfo(hostViewModel, functionName);
		if (null == method)
		{
			return;
		}
		DelegateSupport.FastInvoke(method, hostViewModel);
	}

	/// <summary>
	/// For a list value with bindIndex &gt;= 0, returns the element at that index cast directly to
	/// T (a mismatched element throws InvalidCastException), or default(T) when the index is out of
	/// range. Example: List&lt;int&gt; {4, 7} gives 7 for index 1 and 0 for index 2. Any other
	/// value is returned only if it is already a T; otherwise the result is default(T).
	/// </summary>
	public T GetPropertyValue<T>(string bindProperty, int bindIndex = -1)
	{
		object propertyValue = Invoke(hostViewModel, bindProperty);


		T propertyValueAsT = default(T);
		if (null == propertyValue)
		{
			return propertyValueAsT;
		}
		else if (!(propertyValue is string) && propertyValue is IList && bindIndex >= 0)
		{
			object[] collection = (propertyValue as IEnumerable).Cast<object>().ToArray();
			if (bindIndex < collection.Length)
			{
				propertyValueAsT = (T)collection[bindIndex];
			}
		}
		else if (propertyValue is T)
		{
			propertyValueAsT = (T)propertyValue;
		}
		return propertyValueAsT;
	}

	/// <summary>
	/// Unlike GetPropertyValue, no type filter applies, and an out-of-range or negative index
	/// returns the whole value instead of null.
	/// </summary>
	public object GetObjectPropertyValue(string bindProperty, int bindIndex = -1)
	{
		object propertyValue = Invoke(hostViewModel, bindProperty);

		if (null == propertyValue)
		{
			return null;
		}
		else if (!(propertyValue is string) && propertyValue is IList && bindIndex >= 0)
		{
			object[] collection = (propertyValue as IEnumerable).Cast<object>().ToArray();
			if (bindIndex < collection.Length)
			{
				return collection[bindIndex];
			}
		}

		return propertyValue;
	}
}
