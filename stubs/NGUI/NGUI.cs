// Stand-in for NGUI (a UI library, not served by any registry): only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	MonoBehaviour mTarget;
	string mMethod;

	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethod = methodName; }

	// エンジンのメッセージと同じく名前で呼ぶ (引数は既定値)
	public void Execute()
	{
		if (mTarget != null && !StandIn.Call(mTarget, mMethod, null, false))
			Debug.LogError("EventDelegate: no method " + mMethod + " on " + mTarget.GetType().Name);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mEnabled = true;
	Sprite mNormal;

	/// <summary>
	/// Setting isEnabled in this stub only stores a flag that OnClick checks; NGUI's setter also
	/// switches the button's collider and its colour state.
	/// </summary>
	public bool isEnabled { get { return enabled && mEnabled; } set { mEnabled = value; } }

	public Sprite normalSprite2D
	{
		get { return mNormal; }
		set { mNormal = value; UI2DSprite sp = GetComponent<UI2DSprite>(); if (sp != null) sp.sprite2D = value; }
	}

	public void OnClick()
	{
		if (!isEnabled) return;
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); } finally { current = prev; }
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else Set(value); }
	}

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	public void OnClick() { if (enabled) value = !value; }

	// NGUI と同じく、onChange の中で変えた値は呼び返さない
	void Set(bool state)
	{
		if (mIsActive == state) return;
		mIsActive = state;
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); } finally { current = null; }
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mSelected;
	bool mStarted;

	public string value
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			mSelected = value;
			if (mStarted && value != null) Trigger();
		}
	}

	void Start()
	{
		mStarted = true;
		if (string.IsNullOrEmpty(mSelected) && items.Count > 0) mSelected = items[0];
		if (mSelected != null) Trigger();
	}

	void Trigger()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); } finally { current = null; }
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue;

	public string value
	{
		get { if (mValue == null) mValue = label != null ? label.text : ""; return mValue; }
		set
		{
			if (this.value == value) return;
			mValue = value;
			if (label != null) label.text = value;
			if (current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); } finally { current = null; }
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	// パネル (この親) を動かし、target をパネルの親の原点 (画面中央) に置く
	public void CenterOn(Transform target)
	{
		// In this stub the panel jumps straight to the centred position; NGUI's UICenterOnChild
		// springs the panel there over several frames.
		Transform panel = transform.parent;
		if (panel == null || target == null) return;
		Vector3 p = panel.parent != null ? panel.parent.InverseTransformPoint(target.position) : target.position;
		panel.localPosition = panel.localPosition - new Vector3(p.x, p.y, 0f);
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	// 有効な子を順に左から一列に並べる
	public void Reposition()
	{
		int x = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x++, 0f, t.localPosition.z);
		}
	}
}

public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onDrag;
	void OnDrag(Vector2 delta)
	{
		if (onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}
}
