// NGUI replacement (not NGUI): the widgets and tweens the scripts and the host's scenes use, doing
// their work on plain state; nothing is drawn, the host prints the widgets instead.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }
	public string spriteName = "";
	public virtual Type type { get { return Type.Simple; } }
}

public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}

public static class NGUITools
{
	public static void SetActive(GameObject argObject, bool argState) { argObject.SetActive(argState); }
}

/// <summary>
/// Base of the tweens: moves a factor from 0 to 1 (forward) or back over duration seconds, after
/// delay, while enabled; a finished Once play disables the tween and sends callWhenFinished to
/// eventReceiver.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	[SerializeField] private float factor;
	[SerializeField] private float direction = 1f;
	private bool started;
	private float startTime, lastRealTime;

	protected abstract void Sample(float argFactor);

	public void Play(bool argForward) {
		direction = argForward ? 1f : -1f;
		enabled = true;
	}
	public void Reset() {
		started = false;
		factor = direction < 0 ? 1f : 0f;
		Sample(factor);
	}

	void Update() {
		float delta = ignoreTimeScale ? Time.realtimeSinceStartup - lastRealTime : Time.deltaTime;
		lastRealTime = Time.realtimeSinceStartup;
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!started) {
			started = true;
			startTime = now + delay;
			return;
		}
		if (now < startTime) return;
		factor += direction * (duration > 0 ? delta / duration : 1f);
		if (style == Style.Loop && factor > 1f) factor -= 1f;
		if (style == Style.PingPong && (factor > 1f || factor < 0f)) {
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		bool finished = style == Style.Once && (factor >= 1f || factor <= 0f);
		factor = Mathf.Clamp01(factor);
		Sample(factor);
		if (finished) {
			enabled = false;
			started = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) {
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	void OnEnable() { lastRealTime = Time.realtimeSinceStartup; }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float argFactor) { transform.localPosition = Vector3.Lerp(from, to, argFactor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample(float argFactor) { transform.localScale = Vector3.Lerp(from, to, argFactor); }
}

// Tints the widget on the same object, else the renderer's material.
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void Sample(float argFactor) {
		Color c = Color.Lerp(from, to, argFactor);
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = c;
		else if (renderer != null) renderer.material.color = c;
	}
}

/// <summary>
/// A choice among items; a new selection sends functionName to eventReceiver.
/// </summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	[SerializeField] private string mSelection = "";
	public string selection {
		get { return mSelection; }
		set {
			if (mSelection == value) return;
			mSelection = value;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>
/// A check box; a change sends functionName, with the new state, to eventReceiver.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	[SerializeField] private bool mChecked;
	public bool isChecked {
		get { return mChecked; }
		set {
			if (mChecked == value) return;
			mChecked = value;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>
/// Lays out its active children, by name, in rows of maxPerLine (0: one column), cellWidth by
/// cellHeight apart, going down.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f, cellHeight = 200f;
	public int maxPerLine;
	public bool repositionNow;

	public void Reposition() {
		int i = 0;
		foreach (Transform t in transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).OrderBy(c => c.name)) {
			int x = maxPerLine > 0 ? i % maxPerLine : 0, y = maxPerLine > 0 ? i / maxPerLine : i;
			t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
			i++;
		}
	}
	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}
}

// A scrolled panel; ResetPosition scrolls back to where it started.
public class UIDraggablePanel : MonoBehaviour
{
	private Vector3 startPosition;
	private bool known;
	void Awake() { startPosition = transform.localPosition; known = true; }
	public void ResetPosition() { if (known) transform.localPosition = startPosition; }
}

/// <summary>
/// For the host's scenes: a tap (OnClick) sends functionName, with the tapped object, to target
/// (this object when unset).
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	void OnClick() {
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// For the host's scenes: a text input. Selected, its label shows the typed text followed by the
/// caret "|"; Enter sends functionName to eventReceiver, then the input is deselected.
/// </summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	private string mText = "";

	void OnSelect(bool argSelected) {
		mText = "";
		label.text = argSelected ? "|" : mText;
	}
	void OnInput(string argInput) {
		foreach (char c in argInput) {
			if (c == '\n' || c == '\r') {
				(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
				if (label.text.EndsWith("|")) label.text = mText;
				return;
			}
			mText += c;
			label.text = mText + "|";
		}
	}
}
