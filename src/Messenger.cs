using System;
using System.Collections.Generic;

/// <summary>
/// The game's event hub: listeners are kept per event name, with zero to three arguments (see
/// Callback.cs). Every listener of one event shares one callback shape; adding or broadcasting with
/// another shape is an error that names the event. A broadcast with no listener does nothing.
/// </summary>
static public class Messenger
{
	static private Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	// Empties the table; MessengerHelper calls it when it is disabled.
	static public void Cleanup() {
		eventTable.Clear();
	}

	static private void CheckShape(string argEvent, Type argShape, string argAction) {
		Delegate d;
		if (eventTable.TryGetValue(argEvent, out d) && d != null && d.GetType() != argShape) {
			throw new InvalidOperationException("Messenger: " + argAction + " \"" + argEvent + "\" with " + argShape.Name +
				" but its listeners are " + d.GetType().Name);
		}
	}

	static private void Add(string argEvent, Delegate argHandler) {
		CheckShape(argEvent, argHandler.GetType(), "adding a listener to");
		Delegate d;
		eventTable.TryGetValue(argEvent, out d);
		eventTable[argEvent] = Delegate.Combine(d, argHandler);
	}

	static private void Remove(string argEvent, Delegate argHandler) {
		CheckShape(argEvent, argHandler.GetType(), "removing a listener from");
		Delegate d;
		if (eventTable.TryGetValue(argEvent, out d)) {
			d = Delegate.Remove(d, argHandler);
			if (d == null) {
				eventTable.Remove(argEvent);
			} else {
				eventTable[argEvent] = d;
			}
		}
	}

	// Returns the event's listeners as the given shape, or null when it has none.
	static private T Listeners<T>(string argEvent) where T : class {
		CheckShape(argEvent, typeof(T), "broadcasting");
		Delegate d;
		eventTable.TryGetValue(argEvent, out d);
		return d as T;
	}

	static public void AddListener(string argEvent, Callback argHandler) { Add(argEvent, argHandler); }
	static public void AddListener<T>(string argEvent, Callback<T> argHandler) { Add(argEvent, argHandler); }
	static public void AddListener<T, U>(string argEvent, Callback<T, U> argHandler) { Add(argEvent, argHandler); }
	static public void AddListener<T, U, V>(string argEvent, Callback<T, U, V> argHandler) { Add(argEvent, argHandler); }

	static public void RemoveListener(string argEvent, Callback argHandler) { Remove(argEvent, argHandler); }
	static public void RemoveListener<T>(string argEvent, Callback<T> argHandler) { Remove(argEvent, argHandler); }
	static public void RemoveListener<T, U>(string argEvent, Callback<T, U> argHandler) { Remove(argEvent, argHandler); }
	static public void RemoveListener<T, U, V>(string argEvent, Callback<T, U, V> argHandler) { Remove(argEvent, argHandler); }

	static public void Broadcast(string argEvent) {
		Callback c = Listeners<Callback>(argEvent);
		if (c != null) c();
	}

	static public void Broadcast<T>(string argEvent, T arg1) {
		Callback<T> c = Listeners<Callback<T>>(argEvent);
		if (c != null) c(arg1);
	}

	static public void Broadcast<T, U>(string argEvent, T arg1, U arg2) {
		Callback<T, U> c = Listeners<Callback<T, U>>(argEvent);
		if (c != null) c(arg1, arg2);
	}

	static public void Broadcast<T, U, V>(string argEvent, T arg1, U arg2, V arg3) {
		Callback<T, U, V> c = Listeners<Callback<T, U, V>>(argEvent);
		if (c != null) c(arg1, arg2, arg3);
	}
}
