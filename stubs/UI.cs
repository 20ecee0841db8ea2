// Part of the stand-in of the Unity engine (see README.md): canvases and the UI components. They hold
// their values only: no layout, no drawing, no input.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft }

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;
		public bool overrideSorting;
		public int sortingOrder;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}

	public sealed class CanvasRenderer : Component
	{
	}

	/// <summary>Padding in pixels.</summary>
	[System.Serializable]
	public sealed class RectOffset
	{
		public RectOffset() { }
		/// <summary>
		/// This stub drops all four values and has no left, right, top or bottom fields, where
		/// Unity's RectOffset keeps them.
		/// </summary>
		public RectOffset(int left, int right, int top, int bottom)
		{
		}
	}

	public sealed class Font : Object
	{
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// Empty in this stub, where Unity fades the alpha of the graphic's CanvasRenderer to the
		/// given value over the duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial360 }
		public enum OriginHorizontal { Left, Right }

		float fillAmountField = 1f;

		public Sprite sprite;
		public Type type = Type.Simple;
		public FillMethod fillMethod = FillMethod.Radial360;
		public int fillOrigin;
		public bool fillCenter = true;

		/// <summary>Kept between 0 and 1.</summary>
		public float fillAmount { get { return fillAmountField; } set { fillAmountField = Mathf.Clamp01(value); } }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	/// <summary>Holds its text; typing is not simulated. ActivateInputField only marks it focused.</summary>
	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		public string text = "";
		public SubmitEvent onEndEdit = new SubmitEvent();

		public bool isFocused { get; private set; }

		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}

	public class LayoutElement : MonoBehaviour
	{
		public bool ignoreLayout;
		public float minHeight = -1f;
	}

	public class ContentSizeFitter : MonoBehaviour
	{
		public enum FitMode { PreferredSize }

		public FitMode horizontalFit;
		public FitMode verticalFit;
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		public RectOffset padding = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class ScrollRect : MonoBehaviour
	{
	}
}
