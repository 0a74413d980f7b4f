// A plain stand-in for the Futile 2D renderer, written here from the game's calls; it is not Futile.
// It keeps the node tree with real positions, scales, alpha, visibility and drawing order, measures
// sprites and labels, hands a person's touches to the front-most touchable node, and prints what is
// on the screen, which is how a person running the game here sees it. The art is missing: every
// element is a blank placeholder of a default size, unless a texture of its own size was loaded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class FScreen {
	public float width;
	public float height;
	public float halfWidth;
	public float halfHeight;
}

public class FAtlasElement {
	public string name;
	public float width;
	public float height;
}

public class FAtlasManager {
	const float _PLACEHOLDER_SIZE = 100.0f;

	Dictionary<string, FAtlasElement> _elements = new Dictionary<string, FAtlasElement>();
	Dictionary<string, float> _fontSizes = new Dictionary<string, float>();

	/// <summary>The atlases are missing art: their elements are made as placeholders when asked for.</summary>
	public void LoadAtlas(string atlasPath) {
	}

	public void LoadImage(string imagePath) {
	}

	/// <summary>The font files are missing: a font's size is the number its element name ends in.</summary>
	public void LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY) {
		_fontSizes[name] = float.Parse(elementName.Substring(elementName.LastIndexOf('_') + 1), CultureInfo.InvariantCulture);
	}

	/// <summary>An element of its own name and of the texture's size.</summary>
	public void LoadAtlasFromTexture(string name, Texture2D texture) {
		FAtlasElement element = new FAtlasElement();
		element.name = name;
		element.width = texture.width;
		element.height = texture.height;
		_elements[name] = element;
	}

	public FAtlasElement GetElementWithName(string elementName) {
		FAtlasElement element;
		if (!_elements.TryGetValue(elementName, out element)) {
			element = new FAtlasElement();
			element.name = elementName;
			element.width = _PLACEHOLDER_SIZE;
			element.height = _PLACEHOLDER_SIZE;
			_elements[elementName] = element;
		}
		return element;
	}

	public float GetFontSize(string fontName) {
		if (!_fontSizes.ContainsKey(fontName)) {
			throw new InvalidOperationException("Font " + fontName + " was not loaded");
		}
		return _fontSizes[fontName];
	}
}

public class FNode {
	internal FContainer _container;

	public float x { get; set; }
	public float y { get; set; }
	public float scaleX { get; set; } = 1.0f;
	public float scaleY { get; set; } = 1.0f;
	public float scale { get { return scaleX; } set { scaleX = value; scaleY = value; } }
	public float rotation { get; set; }
	public float alpha { get; set; } = 1.0f;
	public bool isVisible { get; set; } = true;

	public void MoveToFront() {
		if (_container != null) {
			_container.PlaceChild(this, true);
		}
	}

	public void MoveToBack() {
		if (_container != null) {
			_container.PlaceChild(this, false);
		}
	}

	public Vector2 LocalToGlobal(Vector2 localVector) {
		for (FNode node = this; node != null; node = node._container) {
			localVector = new Vector2(node.x + localVector.x * node.scaleX, node.y + localVector.y * node.scaleY);
		}
		return localVector;
	}

	public Vector2 GlobalToLocal(Vector2 globalVector) {
		if (_container != null) {
			globalVector = _container.GlobalToLocal(globalVector);
		}
		return new Vector2((globalVector.x - x) / scaleX, (globalVector.y - y) / scaleY);
	}

	public bool isOnStage {
		get {
			FNode node = this;
			while (node._container != null) {
				node = node._container;
			}
			return node == Futile.stage;
		}
	}

	public void EnableSingleTouch() {
		Futile.touchManager.AddSingleTouchTarget(Touchable());
	}

	public void DisableSingleTouch() {
		Futile.touchManager.RemoveSingleTouchTarget(Touchable());
	}

	FSingleTouchableInterface Touchable() {
		FSingleTouchableInterface touchable = this as FSingleTouchableInterface;
		if (touchable == null) {
			throw new InvalidOperationException(GetType().Name + " must be an FSingleTouchableInterface to take touches");
		}
		return touchable;
	}

	/// <summary>Its size before its own scale, for what is drawn; nothing for a plain node.</summary>
	internal virtual Vector2 drawnSize { get { return new Vector2(0, 0); } }
	internal virtual string drawnKind { get { return null; } }
	internal virtual string drawnName { get { return null; } }
	internal virtual float drawnAlpha { get { return alpha; } }
}

public class FContainer : FNode {
	protected List<FNode> _childNodes = new List<FNode>();

	public void AddChild(FNode node) {
		if (node._container != null) {
			node._container._childNodes.Remove(node);
		}
		_childNodes.Add(node);
		node._container = this;
	}

	public void RemoveChild(FNode node) {
		if (node._container == this) {
			_childNodes.Remove(node);
			node._container = null;
		}
	}

	internal void PlaceChild(FNode node, bool inFront) {
		_childNodes.Remove(node);
		_childNodes.Insert(inFront ? _childNodes.Count : 0, node);
	}

	internal IEnumerable<FNode> childNodes { get { return _childNodes; } }
}

public class FStage : FContainer {
}

public class FSprite : FNode {
	protected FAtlasElement _element;

	public FSprite(string elementName) {
		SetElementByName(elementName);
	}

	public void SetElementByName(string elementName) {
		_element = Futile.atlasManager.GetElementWithName(elementName);
	}

	public virtual Color color { get; set; } = Color.white;

	public virtual float width {
		get { return Math.Abs(scaleX) * drawnSize.x; }
		set { scaleX = value / drawnSize.x; }
	}

	public virtual float height {
		get { return Math.Abs(scaleY) * drawnSize.y; }
		set { scaleY = value / drawnSize.y; }
	}

	internal override Vector2 drawnSize { get { return new Vector2(_element.width, _element.height); } }
	internal override string drawnKind { get { return "sprite"; } }
	internal override string drawnName { get { return _element.name; } }
	internal override float drawnAlpha { get { return alpha * color.a; } }
}

/// <summary>A sprite stretched to a size of its own, its corners kept (the insets).</summary>
public class FSliceSprite : FSprite {
	protected float _width;
	protected float _height;

	public FSliceSprite(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft) : base(elementName) {
		_width = width;
		_height = height;
	}

	public override float width {
		get { return Math.Abs(scaleX) * _width; }
		set { _width = value / Math.Abs(scaleX); }
	}

	public override float height {
		get { return Math.Abs(scaleY) * _height; }
		set { _height = value / Math.Abs(scaleY); }
	}

	internal override Vector2 drawnSize { get { return new Vector2(_width, _height); } }
}

/// <summary>A sprite repeated over a size of its own.</summary>
public class FRepeatSprite : FSliceSprite {
	public FRepeatSprite(string elementName, float width, float height) : base(elementName, width, height, 0, 0, 0, 0) {
	}
}

public class FLabel : FNode {
	const float _CHARACTER_WIDTH = 0.3f;

	string _fontName;

	public FLabel(string fontName, string text) {
		_fontName = fontName;
		this.text = text;
	}

	public string text { get; set; }

	public virtual Color color { get; set; } = Color.white;

	/// <summary>Measured from the lines and characters of the text and the font's size.</summary>
	public virtual Rect textRect {
		get {
			float size = Futile.atlasManager.GetFontSize(_fontName);
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) {
				longest = Math.Max(longest, line.Length);
			}
			float width = longest * size * _CHARACTER_WIDTH;
			float height = lines.Length * size;
			return new Rect(width, height);
		}
	}

	internal override Vector2 drawnSize { get { return new Vector2(textRect.width, textRect.height); } }
	internal override string drawnKind { get { return "label"; } }
	internal override string drawnName { get { return "\"" + text.Replace("\n", "\\n") + "\""; } }
	internal override float drawnAlpha { get { return alpha * color.a; } }
}

public class FTouch {
	public Vector2 position;
}

public interface FSingleTouchableInterface {
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
}

/// <summary>
/// One touch at a time: it goes to the touchables on the stage, front-most first, and the first
/// whose Began returns true gets its Moved and Ended. Points are in stage coordinates.
/// </summary>
public class FTouchManager {
	public static bool isEnabled = true;

	List<FSingleTouchableInterface> _singleTouchables = new List<FSingleTouchableInterface>();
	FSingleTouchableInterface _theSingleTouchable;

	internal void AddSingleTouchTarget(FSingleTouchableInterface touchable) {
		if (!_singleTouchables.Contains(touchable)) {
			_singleTouchables.Add(touchable);
		}
	}

	internal void RemoveSingleTouchTarget(FSingleTouchableInterface touchable) {
		_singleTouchables.Remove(touchable);
		if (_theSingleTouchable == touchable) {
			_theSingleTouchable = null;
		}
	}

	internal void Update() {
		foreach (Touch input in Input.touches) {
			if (!isEnabled) {
				continue;
			}
			FTouch touch = new FTouch();
			touch.position = new Vector2(input.position.x - Futile.screen.halfWidth, input.position.y - Futile.screen.halfHeight);

			if (input.phase == TouchPhase.Began) {
				_theSingleTouchable = null;
				List<FNode> order = Futile.DrawingOrder();
				List<FSingleTouchableInterface> targets = _singleTouchables.FindAll(target => (target as FNode).isOnStage);
				targets.Sort((a, b) => order.IndexOf(b as FNode).CompareTo(order.IndexOf(a as FNode)));
				foreach (FSingleTouchableInterface target in targets) {
					if (target.HandleSingleTouchBegan(touch)) {
						_theSingleTouchable = target;
						break;
					}
				}
			}
			else if (_theSingleTouchable != null) {
				FSingleTouchableInterface target = _theSingleTouchable;
				if (input.phase == TouchPhase.Moved) {
					target.HandleSingleTouchMoved(touch);
				}
				else {
					_theSingleTouchable = null;
					target.HandleSingleTouchEnded(touch);
				}
			}
		}
	}
}

/// <summary>One thing a person can see on the screen, in stage coordinates.</summary>
public struct FSeen {
	public string kind;
	public string name;
	public float x;
	public float y;
	public float width;
	public float height;
}

public class Futile : MonoBehaviour {
	public static FScreen screen;
	public static FAtlasManager atlasManager;
	public static FStage stage;
	public static FTouchManager touchManager;

	public static void Init(float width, float height) {
		screen = new FScreen();
		screen.width = width;
		screen.height = height;
		screen.halfWidth = width / 2.0f;
		screen.halfHeight = height / 2.0f;
		atlasManager = new FAtlasManager();
		stage = new FStage();
		touchManager = new FTouchManager();
		FTouchManager.isEnabled = true;
		Engine.Add(new Futile());
	}

	public void Update() {
		touchManager.Update();
	}

	internal static List<FNode> DrawingOrder() {
		List<FNode> order = new List<FNode>();
		AddInOrder(stage, order);
		return order;
	}

	static void AddInOrder(FNode node, List<FNode> order) {
		order.Add(node);
		FContainer container = node as FContainer;
		if (container != null) {
			foreach (FNode child in container.childNodes) {
				AddInOrder(child, order);
			}
		}
	}

	/// <summary>What can be seen, in drawing order: visible, not transparent, not off the screen.</summary>
	public static List<FSeen> Seen() {
		List<FSeen> seen = new List<FSeen>();
		AddSeen(stage, 1.0f, 1.0f, 1.0f, seen);
		return seen;
	}

	static void AddSeen(FNode node, float alpha, float scaleX, float scaleY, List<FSeen> seen) {
		alpha *= node.alpha;
		scaleX *= node.scaleX;
		scaleY *= node.scaleY;
		if (!node.isVisible || alpha <= 0.0f) {
			return;
		}
		if (node.drawnKind != null && node.drawnAlpha > 0.0f) {
			Vector2 centre = node.LocalToGlobal(new Vector2(0, 0));
			FSeen item = new FSeen();
			item.kind = node.drawnKind;
			item.name = node.drawnName;
			item.x = centre.x;
			item.y = centre.y;
			item.width = Math.Abs(scaleX) * node.drawnSize.x;
			item.height = Math.Abs(scaleY) * node.drawnSize.y;
			if (item.width > 0 && item.height > 0 && Math.Abs(item.x) - item.width / 2 < screen.halfWidth && Math.Abs(item.y) - item.height / 2 < screen.halfHeight) {
				seen.Add(item);
			}
		}
		FContainer container = node as FContainer;
		if (container != null) {
			foreach (FNode child in container.childNodes) {
				AddSeen(child, alpha, scaleX, scaleY, seen);
			}
		}
	}

	/// <summary>The screen as text, back to front; runs of the same thing are one line.</summary>
	public static string Printout() {
		StringBuilder text = new StringBuilder();
		List<FSeen> seen = Seen();
		for (int i = 0; i < seen.Count; ) {
			int run = 1;
			while (i + run < seen.Count && seen[i + run].name == seen[i].name && seen[i + run].kind == seen[i].kind && Math.Round(seen[i + run].width) == Math.Round(seen[i].width)) {
				run++;
			}
			FSeen first = seen[i];
			FSeen last = seen[i + run - 1];
			text.Append(first.kind + " " + first.name + (run > 1 ? " x" + run + " from " : " at ") + Point(first));
			text.Append((run > 1 ? " to " + Point(last) : string.Empty) + " size " + Math.Round(first.width) + "x" + Math.Round(first.height) + "\n");
			i += run;
		}
		return text.ToString();
	}

	static string Point(FSeen item) {
		return "(" + Math.Round(item.x) + ", " + Math.Round(item.y) + ")";
	}
}

public static class FListExtensions {
	public static T GetLastObject<T>(this List<T> list) {
		return list[list.Count - 1];
	}
}
