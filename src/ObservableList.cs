/*
 * A List<T> that raises PropertyChanged after each change made through its own methods. These
 * methods hide the List<T> members rather than override them, so calls through a List<T> or
 * interface reference raise no event. Members it does not wrap, such as Sort or RemoveAt, raise
 * none either.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Observable list.
/// </summary>

[System.Serializable]
public class ObservableList<T> : List<T>, INotifyPropertyChanged
{
	public ObservableList()
	{
	}
	
	public void Add(T item)
	{
		base.Add(item);
		NotifyPropertyChanged();
	}
	
	public void Remove(T item)
	{
		// Notifies even when the item was not in the list.
		base.Remove(item);
		NotifyPropertyChanged();
	}
	
	public void AddRange(IEnumerable<T> collection)
	{
		base.AddRange(collection);
		NotifyPropertyChanged();
	}
	
	/// <summary>
	/// Every mutation raises PropertyChanged with a null property name, so binders that check e.PropertyName
	/// will ignore it.
	/// </summary>
	new public void RemoveRange(int index, int count)
	{
		base.RemoveRange(index, count);
		NotifyPropertyChanged();
	}
	
	new public void Clear()
	{
		base.Clear();
		NotifyPropertyChanged();
	}
	
	new public void Insert(int index, T item)
	{
		base.Insert(index, item);
		NotifyPropertyChanged();
	}
	
	new public void InsertRange(int index, IEnumerable<T> collection)
	{
		base.InsertRange(index, collection);
		NotifyPropertyChanged();
	}
	
	new public void RemoveAll(Predicate<T> match)
	{
		// Notifies even when no element matched.
		base.RemoveAll (match);
		NotifyPropertyChanged();
	}
	
	public void Replace(IEnumerable<T> collection)
	{
		// Clear and AddRange go straight to the base list, so a replace raises one notification
		// rather than two.
		base.Clear();
		base.AddRange(collection);
		NotifyPropertyChanged();
	}
	
	public new T this[int index]
	{
		get {return base[index];}
		// Setting an element notifies even when the new value equals the old one.
		set {base[index] = value; NotifyPropertyChanged();}
	}
					
	
	#region INotifyPropertyChanged Members

	public event PropertyChangedEventHandler PropertyChanged;
	
	private void NotifyPropertyChanged()
	{
		var handler = PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(null));
	}
	
	#endregion
}
