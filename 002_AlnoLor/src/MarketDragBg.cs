/*
 * Pans a target transform when the market background is dragged, in the manner of an NGUI drag
 * handler. A press fixes a drag plane, drags move the target along that plane and build momentum,
 * and LateUpdate keeps the target coasting with that momentum and any scroll-wheel input. After
 * every press, drag and frame step, LocatePanel clamps the target's local position into the box
 * given by left, right, down and up. ComputeBorder recomputes those limits whenever SuperMarket
 * raises CameraPinchEvent, interpolating each border pair by camera size, and Start adjusts the
 * pairs for the device and the market level.
 */
using UnityEngine;

public class MarketDragBg : IgnoreTimeScale {
	/// <summary>
	/// Static handle, set only outside visit mode; MarketFactoryControl forwards its UI events to
	/// this object's gameObject through it.
	/// </summary>
	public static MarketDragBg instance= null;

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}
	public Transform target;
	public float scrollWheelFactor;
	public bool restrictWithinPanel;


	/// <summary>
	/// Current clamp limits read by LocatePanel; ComputeBorder overwrites them from the border
	/// pairs below, so the values set here only hold until Start.
	/// </summary>
	[SerializeField] float left = -130;
	[SerializeField] float right = 130;
	[SerializeField] float up =  130;
	[SerializeField] float down = -130;

	/// <summary>
	/// Each pair holds the limit at the largest camera size in x and the limit at the smallest
	/// camera size in y; ComputeBorder interpolates between the two.
	/// </summary>
	[SerializeField]Vector2 leftBorder = new Vector2(-130, -130);
	[SerializeField]Vector2 rightBorder = new Vector2(130, 130);
	[SerializeField]Vector2 upBorder = new Vector2(130, 130);
	[SerializeField]Vector2 downBorder = new Vector2(-130, -130);

	/// <summary>
	/// Per-axis factor applied to drag offsets in the target's local space; a zero component locks
	/// that axis.
	/// </summary>
	public Vector3 scale = Vector3.one;

	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	/// <summary>
	/// Share of each drag offset that feeds into momentum, as a percentage: 35 means 0.35.
	/// </summary>
	public float momentumAmount = 35f;

	private Plane mPlane;
	private Vector3 mMomentum = Vector3.zero;
	private Vector3 mLastPos;
	private	UIPanel mPanel;
	private bool mPressed;
	private float mScroll;
	private Bounds mBounds;


	// Use this for initialization
	void Start () {
		if(SuperMarket.Instance != null)
		{
			// The pairs are adjusted before the first ComputeBorder, so the initial limits already
			// match the screen shape. On pads only the x ends move, widening the limits at large
			// camera sizes; on wide screens both ends move inward by 200, narrowing the range.
			if(SVUIManager.Instance.isPad())
			{
				leftBorder.x -= 350;
				rightBorder.x += 350;
			}
			else if(SVUIManager.Instance.isWideScreen())
			{
				leftBorder += new Vector2(200, 200);
				rightBorder -= new Vector2(200, 200);
			}
		}

		if(!MarketHud.isVisitMode)
		{
			instance = this;
		}

		// Subscribed here and removed in OnDestroy, so a destroyed handler is not called on later
		// pinches.
		SuperMarket.CameraPinchEvent += ComputeBorder;
		float size = 2f;
		if(SVUIManager.Instance.HudCamera != null)
		{
			size = SVUIManager.Instance.HudCamera.orthographicSize;
		}
		// Starts from the HUD camera's orthographic size, or 2 when there is no HUD camera, over a
		// size range of 1.1 to 2.8.
		ComputeBorder(size, 1.1f, 2.8f);

		if(SVUIManager.Instance.isPad())
		{
			if(SuperMarket.Instance.marketLevel == MarketLevel.Market_LV_2)
			{
				// Each level tweak shifts the current limit and both ends of its pair by the same
				// amount, so the change applies at once and survives later ComputeBorder calls.
				up -= 45f;
				upBorder.x -= 45f;
				upBorder.y -= 45f;
				down += 45f;
				downBorder.x += 45f;
				downBorder.y += 45f;

				left += -125f;
				leftBorder.x += -125f;
				leftBorder.y += -125f;
				right += 100;
				rightBorder.x += 100;
				rightBorder.y += 100;
			}
			else if(SuperMarket.Instance.marketLevel == MarketLevel.Market_LV_3)
			{
				left += -150f;
				leftBorder.x += -150f;
				leftBorder.y += -150f;
				right += 150f;
				rightBorder.x += 150f;
				rightBorder.y += 150f;
			}
		}
	}

	void OnDestroy()
	{
		SuperMarket.CameraPinchEvent -= ComputeBorder;
	}

	/// <summary>
	/// percent is 0 at size min and 1 at size max, so each limit moves from its pair's y value to
	/// its x value. Example after the pad tweak: leftBorder is (-480, -130) and size is 2, so
	/// percent = 0.9 / 1.7 ≈ 0.53 and left = -480 + 350 × 0.47 ≈ -315. Sizes outside the range
	/// extrapolate beyond the pair.
	/// </summary>
	public void ComputeBorder(float size, float min, float max)
	{
		float percent = (size - min) / (max - min);
		left = (leftBorder.x + (leftBorder.y - leftBorder.x) * (1 - percent));
		right = (rightBorder.x + (rightBorder.y - rightBorder.x) *(1 - percent));
		up = (upBorder.x + (upBorder.y - upBorder.x) * (1 - percent));
		down = (downBorder.x + (downBorder.y - downBorder.x) * (1 - percent));
	}

	void FindPanel ()
	{
		// Without a panel above the target, the bounds-based restriction has nothing to work with,
		// so it is switched off.
		mPanel = (target != null) ? UIPanel.Find(target.transform) : null;
		if (mPanel == null) restrictWithinPanel = false;
	}
	void OnClick()
	{
		MarketNotifications.RaiseClickNewOperation();
	}

	void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			// While mPressed is true, LateUpdate applies no momentum and no scrolling.
			mPressed = pressed;

			if (pressed)
			{
				// When the object is pressed, create a plane at the touch's position
				if (restrictWithinPanel && mPanel == null) FindPanel();
				if (restrictWithinPanel) mBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanel.cachedTransform, target);

				// Remove all momentum on press
				mMomentum = Vector3.zero;
				mScroll = 0f;

				// Disable the spring movement
				SpringPosition sp = target.GetComponent<SpringPosition>();
				if (sp != null) sp.enabled = false;

				// Remember the hit position
				mLastPos = UICamera.lastHit.point;

				// Create the plane to drag along
				Transform trans = UICamera.currentCamera.transform;
				// The drag plane faces the panel, or the camera when there is no panel, and passes
				// through the hit point; OnDrag projects touches onto this plane so that offsets
				// are in world units.
				mPlane = new Plane((mPanel != null ? mPanel.cachedTransform.rotation : trans.rotation) * Vector3.back, mLastPos);
			}
			else if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && dragEffect == DragEffect.MomentumAndSpring)
			{
				// On release in spring mode, the target is constrained non-instantly, so it
				// springs back inside the panel's clip area.
				mPanel.ConstrainTargetToBounds(target, ref mBounds, false);
			}
		}

		// The clamp runs even when the press was ignored, so the target never stays outside the
		// box.
		LocatePanel();
	}

	void OnDrag (Vector2 delta)
	{
		// Unless SuperMarket reports that dragging is allowed, nothing moves and no clamp runs.
		if(!SuperMarket.Instance.isDragging)
		{
			return;
		}

		if (enabled && NGUITools.GetActive(gameObject) && target != null)
		{
			// BasedOnDelta lets NGUI still treat a short drag as a click.
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			float dist = 0f;

			if (mPlane.Raycast(ray, out dist))
			{
				Vector3 currentPos = ray.GetPoint(dist);
				Vector3 offset = currentPos - mLastPos;
				mLastPos = currentPos;

				// The offset is turned into the target's local space so that scale acts on local
				// axes, then turned back into world space.
				if (offset.x != 0f || offset.y != 0f)
				{
					offset = target.InverseTransformDirection(offset);
					offset.Scale(scale);
					offset = target.TransformDirection(offset);
				}

				// With momentumAmount at 35, the lerp adds 0.67 × 0.35 ≈ 0.23 of each offset to
				// the running momentum.
				if (dragEffect != DragEffect.None) mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);

				// Adjust the position
				if (restrictWithinPanel)
				{
					Vector3 before = target.localPosition;
					
					target.position += offset;
					// The bounds are shifted by the same local movement, so constraint checks stay
					// in step without recalculating the bounds.
					mBounds.center = mBounds.center + (target.localPosition - before);

					// In the modes without a spring, the clip edge stops the target at once and
					// also clears momentum and scroll.
					if (dragEffect != DragEffect.MomentumAndSpring && mPanel.clipping != UIDrawCall.Clipping.None && mPanel.ConstrainTargetToBounds(target, ref mBounds, true))
					{
						mMomentum = Vector3.zero;
						mScroll = 0f;
					}
				}
				else
				{
					target.position += offset;
				}
			}
		}
		LocatePanel();
	}

	void LateUpdate ()
	{
		// Real-time delta from IgnoreTimeScale, so the target keeps coasting even when the time
		// scale is zero.
		float delta = UpdateRealTimeDelta();

		if (target == null)
		{
			return;
		}

		if (mPressed)
		{
			SpringPosition sp = target.GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
			mScroll = 0f;
		}
		else
		{
			// Scroll input becomes momentum along scale, opposite to the scroll sign, while
			// mScroll itself eases toward zero with strength 20.
			mMomentum += scale * (-mScroll * 0.05f);
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);

			if (mMomentum.magnitude > 0.0001f)
			{
				if (mPanel == null) FindPanel();

				if (mPanel != null)
				{
					// Apply the momentum
					target.position += NGUIMath.SpringDampen(ref mMomentum, 9f, delta);

					if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)//如果是弹簧效果,会到达边界时弹出
					{
						mBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanel.cachedTransform, target);

						if (!mPanel.ConstrainTargetToBounds(target, ref mBounds, dragEffect == DragEffect.None ))
						{
							SpringPosition sp = target.GetComponent<SpringPosition>();
							if (sp != null) sp.enabled = false;
						}
					}
					LocatePanel();
					// Returning here skips the dampening below, which would otherwise slow the
					// momentum twice in one frame.
					return;	
				}
			}
			else mScroll = 0f;
		}
		// Dampen the momentum
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
		// When the target is pressed or idle, or has no panel, the momentum decays above without
		// moving the target; the clamp still runs every frame.
		LocatePanel();
	}

	void OnScroll (float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			// A change of wheel direction drops the built-up scroll instead of having to cancel it
			// first; Mathf.Sign returns 1 for 0, so a zero mScroll counts as positive.
			if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
			mScroll += delta * scrollWheelFactor;
		}
	}
#region social
	/// <summary>
	/// Clamps x to [left, right], then y to [down, up], rereading the position after each write.
	/// For example, with left at -315, a target at x = -400 is set to -315.
	/// </summary>
	void LocatePanel()
	{
		Vector3 tempPos = target.localPosition;
		if(tempPos.x <= left)
		{
			target.localPosition = new Vector3(left, tempPos.y, tempPos.z);
		}
		tempPos = target.localPosition;
		if(tempPos.x >= right)
		{
			target.localPosition = new Vector3(right, tempPos.y, tempPos.z);
		}
		tempPos = target.localPosition;
		if(tempPos.y <= down)
		{
			target.localPosition = new Vector3(tempPos.x, down, tempPos.z);
		}
		tempPos = target.localPosition;
		if(tempPos.y >= up)
		{
			target.localPosition = new Vector3(tempPos.x, up, tempPos.z);
		}
	}
#endregion
}
