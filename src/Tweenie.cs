using UnityEngine;

/// <summary>
/// A tween on its own GameObject: each Update moves from "from" to "to" at speed (in whole tweens
/// per second) and passes the value to the callback; the last step passes exactly "to", then
/// bounceBack is called and the object destroys itself.
/// </summary>
public class Tweenie : MonoBehaviour
{
	public delegate void TweenCallback(float outParam);
	public delegate void BounceBack();

	public BounceBack bounceBack;

	TweenCallback callback;
	float from;
	float to;
	float speed = 4;
	float progress = 0;
	bool ease = true;
	bool destroyWhenDone = true;
	bool running = false;

	public static Tweenie makeTweenie()
	{
		return new GameObject("tweenie").AddComponent<Tweenie>();
	}

	/// <summary>
	/// ease slows the value towards the end; a non-empty tweenName names the GameObject.
	/// </summary>
	public Tweenie tween(float inFrom, float inTo, TweenCallback inCallback, bool inEase, float inSpeed, string tweenName, bool inDestroyWhenDone)
	{
		from = inFrom;
		to = inTo;
		callback = inCallback;
		ease = inEase;
		speed = inSpeed;
		destroyWhenDone = inDestroyWhenDone;
		progress = 0;
		running = true;
		if (tweenName != string.Empty)
			gameObject.name = tweenName;
		return this;
	}

	/// <summary>
	/// With instant set, the callback gets the start value at once instead of on the first step.
	/// </summary>
	public Tweenie setInstant(bool inInstant)
	{
		if (inInstant && running)
			callback(from);
		return this;
	}

	/// <summary>
	/// Moves go's localPosition x (isX) or y from inFrom to inTo.
	/// </summary>
	public Tweenie tweenSprite(float inFrom, float inTo, GameObject go, bool isX, bool inEase, float inSpeed, bool inDestroyWhenDone)
	{
		return tween(inFrom, inTo, delegate(float v) {
			Vector3 p = go.transform.localPosition;
			if (isX) p.x = v; else p.y = v;
			go.transform.localPosition = p;
		}, inEase, inSpeed, string.Empty, inDestroyWhenDone);
	}

	/// <summary>
	/// Scales go uniformly from inFrom to inTo.
	/// </summary>
	public Tweenie scaleTweenSprite(float inFrom, float inTo, GameObject go, bool inEase = true, float inSpeed = 4, bool inDestroyWhenDone = true)
	{
		return tween(inFrom, inTo, delegate(float v) {
			go.transform.localScale = new Vector3(v, v, v);
		}, inEase, inSpeed, string.Empty, inDestroyWhenDone);
	}

	void Update()
	{
		if (!running)
			return;

		progress += speed * Time.deltaTime;
		if (progress < 1)
		{
			float f = ease ? progress * (2 - progress) : progress;
			callback(from + (to - from) * f);
			return;
		}

		running = false;
		callback(to);
		if (bounceBack != null)
			bounceBack();
		if (destroyWhenDone && this != null)
			Destroy(gameObject);
	}
}
