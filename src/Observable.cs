using System.Collections.Generic;

/// <summary>
/// Observable.
/// </summary>
public class Observable {
	
	/// <summary>
	/// The observers.
	/// </summary>
	private List<Observer> observers;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="Observable"/> class.
	/// </summary>
	public Observable() {
		observers = new List<Observer>();
	}
	
	/// <summary>
	/// Adds an observer if it is not registered yet.
	/// </summary>
	/// <param name="o">The observer object.</param>
	public void AddObserver(Observer o) {
		// Null is rejected and duplicates are ignored, so each observer gets one OnUpdate per
		// notification.
		if (o == null) {
			throw new System.NullReferenceException();
		}
		if (!observers.Contains(o)) {
			observers.Add(o);
		}
	}

	public void DeleteObserver(Observer o) {
		observers.Remove(o);
	}

	public void NotifyObservers(object arg) {
		// Observers run in registration order. Adding or removing an observer inside OnUpdate
		// changes the list mid-enumeration and throws InvalidOperationException.
		foreach(Observer o in observers) {
			o.OnUpdate(this, arg);
		}
	}

	/// <summary>
	/// Notifies the observers.
	/// </summary>
	public void NotifyObservers() {
		NotifyObservers(null);
	}

	public int GetObserversCount() {
		return observers.Count;	
	}
}
